/*
 * Integration tests for logging, backups, formatting and date helpers, the licence cache, combo
 * filling and the payment-terminal calls. They run against a live connection and the real file
 * system. Each test writes under a fresh random marker or folder so it can find its own output
 * among leftovers from earlier runs. Settings held in static classes (Ayar, Global) are changed in
 * place and then put back, by a later assignment or by Reg.TopluOku() in a finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lib;
using Xunit;

namespace ZalsaTix.Tests
{
    /// <summary>Logs, backups, helpers, the licence cache, the WinForms combo filler and the Pavo terminal.</summary>
    public class AracTests
    {
        /// <summary>
        /// xUnit creates a new class instance per test, so each test gets its own connection from
        /// Ortam.Con().
        /// </summary>
        readonly System.Data.SqlClient.SqlConnection con = Ortam.Con();

        [Fact]
        public void Loglar_DosyalaraVeFrLogaYazilir()
        {
            // The marker makes the Single and EndsWith lookups below match only this run's log
            // entries.
            string iz = Guid.NewGuid().ToString("N");
            Assert.True(Log.YazTxt("txt " + iz));
            Assert.Contains("txt " + iz, File.ReadAllText("C:\\VelroZoLog.txt", System.Text.Encoding.GetEncoding("windows-1254")));
            Assert.True(Log.YazHg("hg ğüşİ " + iz));
            // The file is read as windows-1254, so the Turkish letters compare equal only if the
            // logger writes that code page.
            Assert.Contains("hg ğüşİ " + iz, File.ReadAllText("C:\\HuginLog.txt", System.Text.Encoding.GetEncoding("windows-1254")));

            Assert.True(Log.Yzdb(con, new Exception("Hata 'x' " + iz), "Form1", "Kaydet", "detay " + iz));
            var satir = Liste.LogListe(con).Single(l => l.Exc.EndsWith(iz));
            // The quotes in "Hata 'x'" are expected to be stripped before the message is stored.
            Assert.Equal("Hata x " + iz, satir.Exc);
            Assert.Equal("Form1", satir.Form);
            Assert.Equal(Global.AktifKullaniciId, satir.Kullanici);
            Assert.Equal(Genel.GetLocalIp(), satir.LocalIp);
            Assert.Contains("Exc: Hata x " + iz, File.ReadAllText("C:\\TalvaDexLog.txt", System.Text.Encoding.GetEncoding("windows-1254")));
            // A null exception is expected to log nothing and return false.
            Assert.False(Log.Yzdb(con, null, "Form1", "Kaydet"));
        }

        [Fact]
        public void Yedekler_SunucuDiskineVeritabaniKopyasiYazar()
        {
            string klasor = "zt-yedek-" + Guid.NewGuid().ToString("N");
            // The backup is requested under a C:\tmp path but looked for under /tmp, so the test
            // relies on that path mapping.
            Assert.Equal("Yedek alındı", Genel.Yedekle("C:\\tmp\\" + klasor, con));
            string dosya = Directory.GetFiles("/tmp/" + klasor).Single();
            Assert.StartsWith("ZalsaTix_", Path.GetFileName(dosya));
            // The first 15 bytes are the SQLite header text, so the copy is expected to be an
            // SQLite database file.
            Assert.Equal("SQLite format 3", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(dosya), 0, 15));
            Directory.Delete("/tmp/" + klasor, true);

            Global.IntegratedSecurity = true;
            // The finally clears Global.DataSource even if the assert fails, and the next call is
            // expected to produce a zip.
            try { Assert.Equal("", AutoYedek.Baslat()); }
            finally { Global.DataSource = null; }
            string zip = AutoYedek.Baslat();
            Assert.EndsWith(".zip", zip);
            Assert.True(File.Exists(zip));
            // For example, "C:\VelroZoYedek\abc.zip" minus the 16-character prefix and the
            // 4-character ".zip" gives "abc".
            string klasorAdi = zip.Substring("C:\\VelroZoYedek\\".Length, zip.Length - "C:\\VelroZoYedek\\".Length - 4);
            Assert.Single(Directory.GetFiles("/VelroZoYedek/" + klasorAdi, "ZalsaTix_*.bak"));
            // The working folder is expected to be deleted once zipped.
            Assert.False(Directory.Exists(zip.Substring(0, zip.Length - 4)));
            Assert.Equal(1, Genel.TabloOnar(con));
        }

        [Fact]
        public void Yardimcilar_FormatTarihGenel()
        {
            // The bool selects whether the time part is included; DateTime.MinValue becomes the
            // SQL literal NULL.
            Assert.Equal("NULL", Format.Trh(DateTime.MinValue, true));
            Assert.Equal("'2026.03.05 09:07:00'", Format.Trh(new DateTime(2026, 3, 5, 9, 7, 0), true));
            Assert.Equal("'2026.03.05'", Format.Trh(new DateTime(2026, 3, 5, 9, 7, 0), false));
            Assert.Equal("12.5", Format.Dec(12.50m));
            // Spaces are trimmed and the apostrophe is dropped rather than doubled.
            Assert.Equal("N'ONeil'", Format.Str(" O'Neil "));
            Assert.Equal("N''", Format.Str(null));
            Assert.Equal(0, Format.Int("x"));
            // 8 March 2026 is a Sunday, and the expected result is Monday 2 March, so weeks start
            // on Monday.
            Assert.Equal(new DateTime(2026, 3, 2), Tarih.HaftaBasi(new DateTime(2026, 3, 8)));
            Assert.Equal(new DateTime(2026, 3, 5, 23, 59, 59), Tarih.GunSonu(new DateTime(2026, 3, 5, 10, 0, 0)));
            Assert.Equal(new DateTime(2026, 12, 13), Tarih.TarihToparla("13/12/2026"));
            // An unparseable text gives today here, but 1992-08-07 from StringToTarih.
            Assert.Equal(DateTime.Today, Tarih.TarihToparla("bozuk"));
            Assert.Equal(new DateTime(1992, 8, 7), Tarih.StringToTarih("bozuk"));

            // An EAN-13 check digit is appended. For 200000000001, the odd positions sum to 2 and
            // the even positions give 1×3 = 3, so the total is 5 and the check digit is (10−5)%10
            // = 5.
            Assert.Equal("2000000000015", Genel.BarkodOlustur("200000000001"));
            Assert.Equal("8690000000012", Genel.BarkodOlustur("869000000001"));
            Assert.Equal("0123456789012", Genel.BarkodOlustur("012345678901"));
            Assert.False(Genel.DecimalKontrol("0"));
            Assert.True(Genel.DecimalKontrol("5"));
            Assert.False(Genel.DecimalKontrol("10000000"));
            Assert.True(Genel.DecimalKontrolSifirli("0"));
            Assert.Equal(0m, Genel.Decimalle("-3"));
            Assert.False(Genel.IntKontrol("-1"));
            // This is a static setting, so it is reset right after use so later tests see title
            // case.
            Ayar.IsimlerBuyuk = true;
            Assert.Equal("ALI VELI", Genel.KelimeDuzelt("ali veli"));
            Ayar.IsimlerBuyuk = false;
            Assert.Equal("Ali Veli", Genel.KelimeDuzelt("aLI veLI"));
        }

        [Fact]
        public void Lisans_DonanimKimligiVeSifreliFirmaOnbellegi()
        {
            string kimlik = Lisans.DonanimKimligiAl();
            // The identifier is 32 uppercase hex characters, cached in Global.Md5 and stable
            // across calls.
            Assert.Matches("^[0-9A-F]{32}$", kimlik);
            Assert.Equal(kimlik, Global.Md5);
            Assert.Equal(kimlik, Lisans.DonanimKimligiAl());

            Lisans.LokalFirmaKaydet(new frTalvaDex { Id = 42, Anahtar = "3300012345", FirmaAdi = "Deniz Lokanta", Aktarim = true });
            string dosya = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Velrozo", "firma_cache.dat");
            // The cache file must not hold the firm name as plain text, yet reading it back
            // restores the fields.
            Assert.DoesNotContain("Deniz", File.ReadAllText(dosya));
            var okunan = Lisans.LokalFirmaOku();
            Assert.Equal(42, okunan.Id);
            Assert.Equal("3300012345", okunan.Anahtar);
            Assert.True(okunan.Aktarim);
            Assert.Null(Lisans.DecryptString("bozuk"));
        }

        [Fact]
        public void DoldurCombo_ComboBoxuVeritabanindanDoldurur()
        {
            using (var form = new Form())
            {
                var cbb = new ComboBox();
                form.Controls.Add(cbb);
                // Assigning a BindingContext lets the data binding fill Items without showing the
                // form.
                cbb.BindingContext = form.BindingContext;
                Assert.True(DoldurCombo.Combo(con, cbb, DoldurTipi.Masa, Ortam.Salon));
                Assert.Contains(cbb.Items.Cast<frSalon>(), m => m.Id == Ortam.Masa1 && m.Ad == "B1");
                Assert.True(DoldurCombo.Combo(con, cbb, DoldurTipi.Kategori));
                // The category fill is expected to add a "Hepsi" entry with value 0 and select it.
                Assert.Equal("Hepsi", cbb.Text);
                Assert.Equal(0, cbb.SelectedValue);
                Assert.Contains(cbb.Items.Cast<frKategori>(), k => k.Id == Ortam.Kategori);
            }
        }

        [Fact]
        public void Pavo_MasaFisiSatilirFaturaNoDoner()
        {
            // Re-reading the settings undoes changes that other tests made to them.
            Reg.TopluOku();
            var fis = Ortam.YeniFis(con, (int)fisTipi.MasaSatis, Ekle.Masa(con, 0, "Pavo Masasi", 0, Ortam.Salon), DateTime.MinValue);
            Ortam.Satir(con, fis, Ortam.Cay, 2, 10m);
            Ortam.Satir(con, fis, Ekle.Urun(con, new frUrun { Ad = "Kola", Aktif = true, KategoriId = Ortam.Kategori, SatisFiyat = 40m, KdvOrani = 20 }), 1, 40m);
            // The line with UrunId −1 and price −5 acts as a discount: 2×10 + 40 = 60 gross, minus
            // 5 gives 55, which is covered by the 25 + 30 payments.
            Ekle.FisDetay(con, new frFisDetay { Aktif = true, FisId = fis.Id, UrunId = -1, Miktar = 1, Fiyat = -5 }, fis);
            Ekle.Odeme(con, new frOdeme { FisId = fis.Id, Tutar = 25, OdemeTipiId = 1 });
            Ekle.Odeme(con, new frOdeme { FisId = fis.Id, Tutar = 30, OdemeTipiId = 2 });

            string cevap = Pavo.Sat(con, fis.Id, "", "", "", "");
            var json = Newtonsoft.Json.Linq.JObject.Parse(cevap);
            Assert.False((bool)json["HasError"]);
            Assert.StartsWith("PVS", (string)json["Data"]["FinancialDocuments"][0]["InvoiceNo"]);
            Assert.Equal(55m, (decimal)json["Data"]["TotalPrice"]);
            Assert.Equal(60m, (decimal)json["Data"]["GrossPrice"]);
            Assert.Equal(new[] { "KDV10", "KDV20" }, json["Data"]["AddedSaleItems"].Select(i => (string)i["TaxGroupCode"]));
            // An id of 0 returns an error text instead of JSON.
            Assert.Equal("Fis Id Hatalı", Pavo.Sat(con, 0, "", "", "", ""));
        }

        [Fact]
        public void Pavo_BaskaSeriNoIleEslesmeReddedilir()
        {
            Reg.TopluOku();
            Ayar.PavoSeriNo = "BASKA123";
            // A mismatched serial number makes pairing fail. The finally reloads settings so
            // PavoSeriNo is restored before the successful pairing.
            try { Assert.StartsWith("Hata : ", Pavo.Pair()); }
            finally { Reg.TopluOku(); }
            Assert.Equal("OK", Pavo.Pair());
        }
    }
}
