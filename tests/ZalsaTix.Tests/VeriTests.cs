/*
 * Calls the library's settings, lookup, list, write, delete and permission classes directly
 * against the seeded database. Each test adds its own tables, products and receipts, so exact
 * totals are only checked on rows that test created. Stock checks are taken relative to a reading
 * made first, except after a stock count resets the value. Some checks read columns straight from
 * the tables through Dapper, to see what was actually stored.
 */
using System;
using System.Linq;
using Dapper;
using Lib;
using Xunit;

namespace ZalsaTix.Tests
{
    /// <summary>The library's data access on the SQL Server stand-in: lookups, lists, writes and deletes.</summary>
    public class VeriTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own connection, and the
        /// first one also triggers Ortam's seeding.
        /// </summary>
        readonly System.Data.SqlClient.SqlConnection con = Ortam.Con();

        /// <summary>
        /// Opens a table receipt with 2 tea at 10 and 1 coffee at 40, so its total is 2×10 + 40 =
        /// 60. Returns the tea line's id through satir. The DateTime.MinValue date is kept as
        /// given: the lookup test reads it back, and the Z report check leaves such receipts out of
        /// the closed count.
        /// </summary>
        frFis MasaFisi(int masaId, out int satir)
        {
            var fis = Ortam.YeniFis(con, (int)fisTipi.MasaSatis, masaId, DateTime.MinValue);
            satir = Ortam.Satir(con, fis, Ortam.Cay, 2, 10m);
            Ortam.Satir(con, fis, Ortam.Kahve, 1, 40m);
            return fis;
        }

        [Fact]
        public void Ayarlar_RegistrydenOkunurAyaraVeBaglantiyaGecer()
        {
            // Writes one plain setting and one flag, then reloads everything so the settings
            // object reflects both.
            Assert.True(Reg.Kaydet("FirmaAdi", "Deniz Lokanta"));
            Assert.True(Reg.KaydetAyar("IsimlerBuyuk", false));
            Assert.True(Reg.TopluOku());
            Assert.Equal("Deniz Lokanta", Ayar.FirmaAdi);
            Assert.True(Ayar.RestoranModu);
            Assert.False(Ayar.IsimlerBuyuk);
            Assert.Equal("127.0.0.1", Ayar.PavoIp);
            // A port that was never written reads back as YOK.
            Assert.Equal("YOK", Ayar.CekmecePort);

            // Clearing DataSource forces con(30) to rebuild the connection from the registry,
            // which fills both DataSource and DataConnection.
            Global.DataSource = null;
            var yeni = new dbHelper().con(30);
            Assert.Equal("127.0.0.1,1433", Global.DataSource);
            Assert.Equal(Global.DataConnection, yeni.ConnectionString);
            Assert.Contains("Initial Catalog=ZalsaTix", yeni.ConnectionString);
            // With an empty user name, the built string still carries User ID=sa. The finally
            // block puts the registry value back and clears DataSource, so later connections are
            // built normally.
            Reg.SqlKaydet("SQLUser", "");
            Global.DataSource = null;
            try { Assert.Contains("User ID=sa", new dbHelper().con().ConnectionString); }
            finally { Reg.SqlKaydet("SQLUser", "sa"); Global.DataSource = null; }
            Assert.True(Genel.SqlBaglantiKontrol(yeni));
            // Port 1 with a one-second timeout makes the check fail quickly and return false.
            Assert.False(Genel.SqlBaglantiKontrol(new System.Data.SqlClient.SqlConnection("Data Source=127.0.0.1,1;Connect Timeout=1;User ID=sa;Password=x")));
        }

        [Fact]
        public void Bilgi_KullaniciUrunMasaVeFisToplamlari()
        {
            // A user can be found by password alone, and an unknown password gives null rather
            // than an exception.
            Assert.Equal(Ortam.Garson, Bilgi.Kullanici(con, "1234").Id);
            Assert.Null(Bilgi.Kullanici(con, "yok"));
            var cay = Bilgi.UrunBulId(con, Ortam.Cay);
            Assert.Equal(Ortam.Cay, Bilgi.UrunBulBarkod(con, cay.Barkod).Id);
            Assert.Equal(Ortam.Kahve, Bilgi.UrunBulAd(con, "Türk Kahvesi").Id);
            // MaxBarkod(false) returns the barcode the next product will take. Once a product
            // holds it, the next value is 10 higher: for example 1000 becomes 1010.
            string barkod = Bilgi.MaxBarkod(con, false);
            Assert.Equal(barkod, Bilgi.UrunBulId(con, Ortam.Urun(con, "Ayran", 15m, 5m)).Barkod);
            Assert.Equal((decimal.Parse(barkod) + 10).ToString(), Bilgi.MaxBarkod(con, false));
            // Scale barcodes also step by 10 once one is used, going from 270000000011 to
            // 270000000021.
            Assert.Equal("270000000011", Bilgi.MaxBarkod(con, true));
            Ekle.Urun(con, new frUrun { Ad = "Peynir", Aktif = true, KategoriId = Ortam.Kategori, Tartim = true, Barkod = "270000000011" });
            Assert.Equal("270000000021", Bilgi.MaxBarkod(con, true));
            // PluGetir returns the next free PLU number, so using it moves the next value up by
            // one.
            int plu = Bilgi.PluGetir(con);
            int pluUrun = Ekle.Urun(con, new frUrun { Ad = "Simit", Aktif = true, KategoriId = Ortam.Kategori, SatisFiyat = 15, PluNo = plu });
            Assert.Equal(pluUrun, Bilgi.UrunPlu(con, plu).Id);
            Assert.Equal(plu + 1, Bilgi.PluGetir(con));

            int masa = Ekle.Masa(con, 0, "Fis Masasi", 0, Ortam.Salon);
            // A table with no receipt yet returns an empty MasaFisi with Id 0, not null.
            Assert.Equal(0, Bilgi.Masa(con, masa).MasaFisi.Id);
            var fis = MasaFisi(masa, out int satir);
            // Adds a 3.00 extra on the tea line, a discount line (product -1, price -5) and a card
            // payment of 20 of type 2.
            int ilave = Ekle.Ilave(con, new frIlave { UrunId = Ortam.Cay, Ad = "Limon", Fiyat = 3 });
            Ekle.FisDetayIlave(con, new frFisDetayIlave { FisId = fis.Id, FisDetayId = satir, IlaveId = ilave, Fiyat = 3 });
            Ekle.FisDetay(con, new frFisDetay { Aktif = true, FisId = fis.Id, UrunId = -1, Miktar = 1, Fiyat = -5 }, fis);
            int odeme = Ekle.Odeme(con, new frOdeme { FisId = fis.Id, Tutar = 20, OdemeTipiId = 2 });

            var m = Bilgi.Masa(con, masa);
            Assert.Equal(fis.Id, m.MasaFisi.Id);
            // Totals: 60 for the lines, plus 3 in extras = 63. The discount line is reported as a
            // positive 5, and 20 is paid, so 63 - 5 - 20 = 38 remains.
            Assert.Equal(60m, m.MasaFisi.Tutar);
            Assert.Equal(3m, m.MasaFisi.IlavelerTutar);
            Assert.Equal(63m, m.MasaFisi.IlaveliTutar);
            Assert.Equal(5m, m.MasaFisi.IskontoTutar);
            Assert.Equal(20m, m.MasaFisi.OdenenTutar);
            Assert.Equal(38m, m.MasaFisi.KalanTutar);
            Assert.Equal("Limon", m.MasaFisi.Detaylar.Single(d => d.Id == satir).Ilaveler.Single().Ad);
            Assert.Equal("Iskonto", m.MasaFisi.Detaylar.Single(d => d.UrunId == -1).UrunAd);
            Assert.Equal(DateTime.MinValue, m.MasaFisi.Tarih);
            Assert.Equal(2, Bilgi.OdemeTipi(con, fis.Id));
            Assert.Equal(20m, Bilgi.Odeme(con, odeme).Tutar);
            var detay = Bilgi.FisDetay(con, satir);
            Assert.Equal("Çay", detay.UrunAd);
            // The tea line with its extra comes to 2×10 + 3 = 23.
            Assert.Equal(23m, detay.IlaveliTutar);
            Assert.Equal(16, detay.Tip);

            int cari = Ekle.Cari(con, 0, "Ali Veli", 1, "555", "", "Konak", "", "", "", "İzmir", "Konak", "");
            Assert.Equal("Ali Veli", Bilgi.Cari(con, cari).Ad);
            int depo = Ekle.Depo(con, 0, "Mutfak", true);
            Assert.Equal(depo, Bilgi.Depo(con, "Mutfak").Id);
            Assert.Equal("Mutfak", Bilgi.Depo(con, depo).Ad);
            int yazici = Ekle.Yazici(con, 0, "Bar", true, "");
            // Calling Yazici again with the existing id updates the printer's path in place. In
            // the C# literal the path is the network path \\pc\bar.
            Ekle.Yazici(con, yazici, "Bar", true, "\\\\pc\\bar");
            Assert.Equal("\\\\pc\\bar", Bilgi.Yazici(con, "Bar").Yol);
            Assert.Equal(yazici, Bilgi.Yazici(con, yazici).Id);
        }

        [Fact]
        public void Stok_SatisDuserFncAyniSilmeGeriAlir()
        {
            // Stock is read first, because earlier tests may already have sold tea.
            decimal once = Ortam.Stok(con, Ortam.Cay);
            int masa = Ekle.Masa(con, 0, "Stok Masasi", 0, Ortam.Salon);
            var fis = MasaFisi(masa, out _);
            // Adding the line to the table receipt lowers stock at once, by the 2 tea sold.
            Assert.Equal(once - 2, Ortam.Stok(con, Ortam.Cay));
            // The function-based lookups for depot 1 must give the same figure as UrunStoklu.
            Assert.Equal(Ortam.Stok(con, Ortam.Cay), Liste.UrunlerStokFnc(con, 1, Ortam.Cay).Single().Stok);
            Assert.Equal(Ortam.Stok(con, Ortam.Kahve), Bilgi.UrunStokfnc(con, Ortam.Kahve, 1).Stok);

            int depo = Ekle.Depo(con, 0, "Depo B", true);
            // This transfer moves 5 tea from depot 1 into the new depot, so the source drops to
            // once - 7 and the target holds exactly 5.
            var transfer = new frFis { Aktif = true, Tip = (int)fisTipi.DepoTransfer, KullaniciId = Ortam.Garson, KaynakId = 1, HedefId = depo, Tarih = DateTime.Now };
            transfer.Id = Ekle.Fis(con, transfer);
            Ortam.Satir(con, transfer, Ortam.Cay, 5, 0);
            Assert.Equal(once - 7, Ortam.Stok(con, Ortam.Cay));
            Assert.Equal(5m, Liste.UrunlerStok(con, depo).Single(u => u.Id == Ortam.Cay).Stok);
            Assert.Equal(5m, Liste.UrunlerStokFnc(con, depo, Ortam.Cay).Single().Stok);
            // A stock count line of 90 sets the stock to exactly 90, whatever earlier movements
            // gave.
            var sayim = Ortam.YeniFis(con, (int)fisTipi.Sayim, 0, DateTime.Now);
            Ortam.Satir(con, sayim, Ortam.Cay, 90, 0);
            Assert.Equal(90m, Ortam.Stok(con, Ortam.Cay));
            Assert.Equal(90m, Liste.UrunlerStokFnc(con, 1, Ortam.Cay).Single().Stok);
            // The movement list keeps a running stock, so its last row shows 90. The outgoing
            // transfer row is marked with SafDeger -1.
            var hareket = Liste.UrunHareket(con, Ortam.Cay, 1);
            Assert.Equal(90m, hareket.Last().Stok);
            Assert.Contains(hareket, h => h.IslemTipi.StartsWith("Depo Transfer Giden") && h.SafDeger == -1);

            // Selling 4 tea drops stock to 86. Deleting the receipt with Sil.Fis restores 90 and
            // removes the receipt and its lines.
            var satis = Ortam.YeniFis(con, (int)fisTipi.MasaSatis, masa, DateTime.MinValue);
            Ortam.Satir(con, satis, Ortam.Cay, 4, 10m);
            Assert.Equal(86m, Ortam.Stok(con, Ortam.Cay));
            Sil.Fis(con, satis.Id);
            Assert.Equal(90m, Ortam.Stok(con, Ortam.Cay));
            Assert.Null(Bilgi.Fis(con, satis.Id, false, false));
            Assert.Empty(Liste.FisDetay(con, satis.Id, 0, 0, false, false, DateTime.Today, DateTime.Today));
        }

        [Fact]
        public void Listeler_MasalarUrunlerCarilerFislerVeZRaporu()
        {
            var salonlar = Liste.Salon(con);
            Assert.Contains(salonlar, s => s.Id == Ortam.Salon);
            int masa = Ekle.Masa(con, 0, "Liste Masasi", 0, Ortam.Salon);
            var fis = MasaFisi(masa, out _);
            // The table list row carries the open receipt's id in _FisId, along with its waiter
            // and its total of 60.
            var liste = Liste.Masa(con, Ortam.Salon).Single(x => x.Id == masa);
            Assert.Equal(fis.Id, liste._FisId);
            Assert.Equal(Ortam.Garson, liste.KullaniciId);
            Assert.Equal(60m, liste.MasaFisi.Tutar);
            Assert.Contains(Liste.Masa(con, 0), x => x.Id == Ortam.Masa1);

            Assert.Contains(Liste.Kategori(con, true), k => k.Ad == "İçecek");
            Assert.Contains(Liste.Kategori(con), k => k.Id == Ortam.Kategori);
            // Only the two seeded drinks are counted, because other tests add more products to
            // this category.
            Assert.Equal(2, Liste.Urunler(con, Ortam.Kategori, true).Count(u => (u.Id == Ortam.Cay || u.Id == Ortam.Kahve) && u.Kategori == "İçecek"));
            // The inactive product's barcode also contains kahve, yet only one row comes back, so
            // inactive products are left out of the search.
            Ekle.Urun(con, new frUrun { Ad = "Eski", Aktif = false, KategoriId = Ortam.Kategori, Barkod = "kahve-eski" });
            Assert.Equal("İçecek", Liste.UrunAra(con, "kahve").Single().Kategori);
            Assert.Contains(Liste.UrunlerButon(con, Ortam.Kategori), u => u.Id == Ortam.Cay);
            // A product with a minimum of 10 and no stock appears in the low-stock list.
            int azalan = Ekle.Urun(con, new frUrun { Ad = "Su", Aktif = true, KategoriId = Ortam.Kategori, SatisFiyat = 5, Minimal = 10 });
            Assert.Contains(Liste.UrunlerMinimal(con), u => u.Id == azalan);

            int cari = Ekle.Cari(con, 0, "Cari Borçlu", 1, "", "", "", "", "", "", "", "", "");
            // The account is charged 2×40 = 80 on a sale, then credited 30 by a type-6 receipt,
            // leaving a balance of 80 - 30 = 50.
            var cariFis = new frFis { Aktif = true, Tip = (int)fisTipi.UrunSatisi, CariId = cari, KullaniciId = Ortam.Garson, KaynakId = 1, Tarih = DateTime.Now };
            cariFis.Id = Ekle.Fis(con, cariFis);
            Ekle.FisDetay(con, new frFisDetay { Aktif = true, FisId = cariFis.Id, CariId = cari, UrunId = Ortam.Kahve, Miktar = 2, Fiyat = 40m }, cariFis);
            var tahsilat = new frFis { Aktif = true, Tip = 6, CariId = cari, KullaniciId = Ortam.Garson, Tarih = DateTime.Now };
            tahsilat.Id = Ekle.Fis(con, tahsilat);
            Ekle.FisDetay(con, new frFisDetay { Aktif = true, FisId = tahsilat.Id, Miktar = 1, Fiyat = 30 }, tahsilat);
            var c = Liste.Cari(con, cari).Single();
            Assert.Equal(80m, c.Borc);
            Assert.Equal(30m, c.Alacak);
            Assert.Equal(50m, c.Hesap);
            Assert.Equal(2, Liste.EkstreCariFis(con, cari).Count);
            Assert.Equal("Cari Borçlu", Liste.CariAra(con, "Cari Borçlu").Single().Ad);

            // The discount line is added and then made passive, so it does not lower the remaining
            // 80 on the sale.
            Sil.FisDetayPasif(con, Ekle.FisDetay(con, new frFisDetay { Aktif = true, FisId = cariFis.Id, UrunId = -1, Miktar = 1, Fiyat = -5 }, cariFis));
            var bugun = Liste.Fis(con, true, DateTime.Today, DateTime.Today, 0, false, true, 0);
            Assert.Equal(80m, bugun.Single(f => f.Id == cariFis.Id).KalanTutar);
            Assert.Equal("Cari Borçlu", bugun.Single(f => f.Id == cariFis.Id).Cari);
            Assert.Contains(Liste.Fis(con, true, DateTime.Today, DateTime.Today, 116, false, false, 0), f => f.Id == cariFis.Id);
            Assert.Contains(Liste.Fis(con, true, DateTime.Today, DateTime.Today, 16, false, false, 0), f => f.Id == fis.Id);
            // The toast is linked to a printer, so both toasts on this table receipt show up as
            // waiting to print, with quantity 2.
            int tost = Ekle.Urun(con, new frUrun { Ad = "Tost", Aktif = true, KategoriId = Ortam.Kategori, SatisFiyat = 30m, YaziciId = Ekle.Yazici(con, 0, "Mutfak", true, "") });
            var mutfak = Ortam.YeniFis(con, (int)fisTipi.MasaSatis, Ekle.Masa(con, 0, "Mutfak Masasi", 0, Ortam.Salon), DateTime.MinValue);
            Ortam.Satir(con, mutfak, tost, 2, 30m);
            Assert.Equal(2m, Liste.Yazdirilmayanlar(con).Single(d => d.FisId == mutfak.Id).YazdirilacakMiktar);
            Assert.Contains(Liste.UrunSatisMobil(con, DateTime.Today, Tarih.GunSonu(DateTime.Today)), u => u.UrunAd == "Türk Kahvesi" && u.SatisTarihi == DateTime.Today);
            // Coffee is grouped by product and price. Its profit per unit is the 40 sale price
            // minus the 8 purchase price, that is 32.
            var grup = Liste.UrunSatisGroup(con, DateTime.Today, DateTime.Today, 0).Where(u => u.UrunId == Ortam.Kahve && u.SatisFiyat == 40m).Single();
            Assert.Equal(grup.Miktar * 40m, grup.ToplamTutar);
            Assert.Equal(grup.Miktar * 32m, grup.Kar);
            // A user id that matches no one leaves the coffee out of the grouped sales.
            Assert.DoesNotContain(Liste.UrunSatisGroup(con, DateTime.Today, DateTime.Today, 99999), u => u.UrunId == Ortam.Kahve);
            // Pays the full 60 in cash (type 1), then saves the lines and closes the receipt. The
            // cash list then shows two cash rows for it.
            Ekle.Odeme(con, new frOdeme { FisId = fis.Id, Tutar = 60, OdemeTipiId = 1 });
            Ekle.FisDetayKaydet(con, fis);
            Ekle.FisKapat(con, fis);
            var kasa = Liste.Kasa(con, DateTime.Today, Tarih.GunSonu(DateTime.Today)).Where(k => k.FisId == fis.Id).ToList();
            Assert.Equal(2, kasa.Count);
            Assert.All(kasa, k => Assert.Equal(1, k.OdemeTipi));
            // After saving, each line's stored KaydedildiMiktar equals its quantity, read straight
            // from the table.
            Assert.All(Liste.FisDetay(con, fis.Id, 0, 0, true, false, DateTime.Today, DateTime.Today), d => Assert.Equal(d.Miktar, con.QueryFirst<decimal>("select KaydedildiMiktar from frFisDetay where Id=@Id", new { d.Id })));

            var z = Bilgi.ZRapor(con, true, DateTime.Today, DateTime.Today, 0);
            // The closed-table count and total in the Z report must match today's closed table
            // receipts, leaving out those still dated DateTime.MinValue.
            var kapali = Liste.Fis(con, true, DateTime.Today, DateTime.Today, 16, true, true, 0).Where(f => f.Tarih != DateTime.MinValue).ToList();
            Assert.Equal(kapali.Count, z.MasaAdetKapali);
            Assert.Equal(kapali.Sum(f => f.IlaveliTutar), z.MasaTutarKapali);
            Assert.True(z.MasaNakit >= 60m);
            // The cash figure is built as cash + card - expenses - refunds - account payments.
            Assert.Equal(z.NakitToplam + z.KKToplam - z.Masraf - z.IadeToplam - z.CariOdeme, z.Kasa);
            Assert.Equal(1, z.ToplamCariSatisAdet);
            Assert.Equal(80m, z.ToplamCariSatisTutar);
        }

        [Fact]
        public void YazmaVeSilme_KategoriSalonUrunLogGorevFirmaOdeme()
        {
            int k = Ekle.Kategori(con, 0, "Tatlı", 3);
            // A passive category drops out of the active list and comes back once made active
            // again. Saving with its id renames and reorders it.
            Ekle.KategoriPasif(con, k);
            Assert.DoesNotContain(Liste.Kategori(con, true), x => x.Id == k);
            Ekle.KategoriAktif(con, k);
            Ekle.Kategori(con, k, "Tatlılar", 4);
            Assert.Equal(4, Bilgi.Kategori(con, k).SiraNo);
            Assert.Equal(k, Bilgi.KategoriBul(con, "Tatlılar").Id);
            int s = Ekle.Salon(con, 0, "Teras", 2);
            Ekle.SalonPasif(con, s);
            Assert.DoesNotContain(Liste.Salon(con), x => x.Id == s);
            Ekle.SalonAktif(con, s);
            Assert.Equal(s, Bilgi.SalonBul(con, "Teras").Id);

            int u = Ortam.Urun(con, "Baklava", 60m, 30m);
            var urun = Bilgi.Urun(con, u);
            urun.Ad = "Fıstıklı Baklava"; urun.SatisFiyat = 70m;
            // Saving a product loaded with Bilgi.Urun keeps its id. One frTabloLog row is written
            // per changed column, in order, with the old and new values. Prices are stored in n2
            // format.
            Assert.Equal(u, Ekle.Urun(con, urun));
            var log = con.Query<(string Sutun, string EskiDeger, string YeniDeger)>("select Sutun, EskiDeger, YeniDeger from frTabloLog where BirimId=@u order by Id", new { u }).ToList();
            Assert.Equal(new[] { ("Ad", "Baklava", "Fıstıklı Baklava"), ("SatisFiyat", 60m.ToString("n2"), 70m.ToString("n2")) }, log);
            // A passive product is no longer found by UrunBulId. Sil.Urun then deletes the row and
            // returns 1.
            Sil.UrunPasif(con, u);
            Assert.Null(Bilgi.UrunBulId(con, u));
            Assert.Equal(1, Sil.Urun(con, u));
            Assert.Null(Bilgi.Urun(con, u));

            int gorev = Ekle.Gorev(con, 7, "Yedek al", true);
            Assert.Equal(gorev, Liste.Gorev(con, 7).Single().Id);
            int firma = Ekle.LisansOlustur(con, "3312345");
            Assert.Equal(firma, Bilgi.Lisans(con, "3312345").Id);
            Assert.Contains(Liste.Firma(con, "Tr", 1), f => f.Id == firma);
            Assert.Equal(0, Bilgi.Firma(con, firma).AktarimGun);
            Ekle.SonVtIslem(con);
            // SonVtIslem stamps the current time, which VtSonIslem reads back.
            Assert.True((DateTime.Now - Bilgi.VtSonIslem(con)).TotalMinutes < 1);

            var fis = MasaFisi(Ekle.Masa(con, 0, "Sil Masasi", 0, Ortam.Salon), out int satir);
            // A card payment is tied to the tea line, and the line is marked paid directly in SQL.
            // Deleting the payment clears both the link and the paid flag.
            int kart = Ekle.Odeme(con, new frOdeme { FisId = fis.Id, FisDetayId = satir, Tutar = 20, OdemeTipiId = 2 });
            con.Execute("update frFisDetay set Odendi=1 where Id=@satir", new { satir });
            Sil.Odeme(con, kart);
            Assert.Null(Bilgi.OdemeFisDetayId(con, satir));
            Assert.False(Bilgi.FisDetay(con, satir).Odendi);
            // The quantity change record is read back joined with the product name, receipt id and
            // table name.
            int hareket = Ekle.frFisDetayHareket(con, new frFisDetayHareket { FisDetayId = satir, EskiMiktar = 2, YeniMiktar = 1 });
            var h = Liste.FisDetayHareket(con, DateTime.Today).Single(x => x.Id == hareket);
            Assert.Equal(("Çay", fis.Id, "Sil Masasi", 1m), (h.UrunAd, h.FisId, h.MasaNo, h.YeniMiktar));
            // The log row is inserted by SQL, and SatisLog must return it first, with the product
            // and user names filled in.
            con.Execute("insert into frSatisLog (UrunId, KullaniciId, Tarih, Aciklama, EskiMiktar, YeniMiktar) values (@Cay, @Garson, @Now, N'Miktar düştü', 2, 1)", new { Ortam.Cay, Ortam.Garson, DateTime.Now });
            Assert.Equal(("Çay", "Garson", 1m), Liste.SatisLog(con).Select(l => (l.Urun, l.Kullanici, l.YeniMiktar)).First());
            // After the tea line is made passive, only the coffee line remains. A hard delete then
            // removes the tea line, and the passive receipt appears in both deleted lists.
            Sil.FisDetayPasif(con, satir);
            Assert.Single(Liste.FisDetay(con, fis.Id, 0, 0, true, false, DateTime.Today, DateTime.Today));
            Sil.FisDetay(con, satir, fis);
            Assert.Null(Bilgi.FisDetay(con, satir));
            Sil.FisPasif(con, fis.Id);
            Assert.Contains(Liste.Silinen(con), f => f.Id == fis.Id);
            Assert.Contains(Liste.SilinenFis(con, DateTime.Today, Tarih.GunSonu(DateTime.Today), 0), f => f.Id == fis.Id);
        }

        [Fact]
        public void Yetkiler_ToparlaSonraYetkiCekBayraklariKoyar()
        {
            int k = Ekle.Kullanici(con, 0, "Kasiyer", "k1", true, 0, "", 1);
            // For a new user, YetkiCek returns false before Toparla has run.
            Assert.False(Yetki.YetkiCek(con, k));
            Yetki.Toparla(con, k);
            // A second Toparla returns as many rows as are stored, so running it again adds no
            // duplicates.
            Assert.Equal(Yetki.Toparla(con, k).Count, Liste.Yetki(con, k).Count);
            // The two deleted permissions are recreated by the next Toparla, turned off.
            con.Execute("delete from frYetki where KullaniciId=@k and Ad in (N'Satış Fişleri Giriş', N'Satış Ekranı Miktar Düşür')", new { k });
            Yetki.Toparla(con, k);
            Assert.False(Bilgi.Yetki(con, k).Single(y => y.Ad == "Satış Ekranı Miktar Düşür").Durum);
            var fiyat = Bilgi.Yetki(con, k).Single(y => y.Ad == "Fiyat Değiştirme");
            fiyat.Durum = true;
            Ekle.Yetki(con, fiyat);
            // YetkiCek loads the stored flags into Yetki's static properties. Price change is on
            // because it was just set, and cash payment is on though this test never set it.
            Assert.True(Yetki.YetkiCek(con, k));
            Assert.True(Yetki.FiyatDegistirme);
            Assert.True(Yetki.OdemeAlNakit);
            Assert.False(Yetki.FisSil);
        }
    }
}
