/*
 * Writes the connection and device settings the library reads into the registry and reloads them.
 * On the first call it also seeds one waiter, a hall with two tables, a drinks category and two
 * products, and buys in opening stock. The new ids go into static fields that every test class
 * reads. Con is the entry point: each call returns a new connection, and only the first one seeds.
 * Urun, YeniFis and Satir wrap Ekle calls with the defaults the tests share, and Stok reads a
 * product's current stock.
 */
using System;
using System.Data.SqlClient;
using Lib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalsaTix.Tests
{
    /// <summary>
    /// The settings and the sample data the tests share: the library is pointed at the SQL Server
    /// stand-in through the registry, as its callers set it up.
    /// </summary>
    public static class Ortam
    {
        /// <summary>
        /// Set only after every seeding step has returned, so if a step throws, the next Con call
        /// seeds again from the start.
        /// </summary>
        static bool hazir;
        /// <summary>
        /// These stay zero until the first Con call fills them, so Urun, YeniFis and Satir are only
        /// meaningful after Con has run.
        /// </summary>
        public static int Garson, Salon, Masa1, Masa2, Kategori, Cay, Kahve;

        public static SqlConnection Con()
        {
            if (!hazir)
            {
                Reg.SqlKaydet("SQLServer", "127.0.0.1,1433");
                Reg.SqlKaydet("SQLData", "ZalsaTix");
                Reg.SqlKaydet("SQLUser", "sa");
                Reg.SqlKaydet("SQLPass", "standin");
                Reg.Kaydet("PavoIp", "127.0.0.1");
                Reg.Kaydet("PavoSeriNo", "PAV00000001");
                Reg.KaydetAyar("RestoranModu", true);
                // Reloads the values just written, so the settings object sees them before any
                // connection is built.
                Reg.TopluOku();
                // With DataSource cleared, dbHelper rebuilds its connection string from the
                // registry values above, as the settings test checks.
                Global.DataSource = null;
                var con = new dbHelper().con();
                Garson = Ekle.Kullanici(con, 0, "Garson", "1234", true, 0, "", 3);
                Global.AktifKullaniciId = Garson;
                Global.AktifKullanici = Bilgi.Kullanici(con, Garson);
                Salon = Ekle.Salon(con, 0, "Bahçe", 1);
                Masa1 = Ekle.Masa(con, 0, "B1", 1, Salon);
                Masa2 = Ekle.Masa(con, 0, "B2", 2, Salon);
                Kategori = Ekle.Kategori(con, 0, "İçecek", 1);
                Cay = Urun(con, "Çay", 10m, 2m);
                Kahve = Urun(con, "Türk Kahvesi", 40m, 8m);
                // This purchase entry gives 100 tea and 50 coffee at cost price, so the sale tests
                // have stock to reduce.
                var giris = YeniFis(con, (int)fisTipi.FaturaGiris, 0, DateTime.Now);
                Satir(con, giris, Cay, 100, 2m);
                Satir(con, giris, Kahve, 50, 8m);
                hazir = true;
            }
            return new dbHelper().con();
        }

        /// <summary>
        /// Each product takes the next free barcode from MaxBarkod, which moves on by 10 once the
        /// product exists. Every product gets a 10 percent tax rate.
        /// </summary>
        public static int Urun(SqlConnection con, string ad, decimal satis, decimal alis) =>
            Ekle.Urun(con, new frUrun { Ad = ad, Aktif = true, Dokunmatik = true, KategoriId = Kategori, SatisFiyat = satis, AlisFiyat = alis, KdvOrani = 10, Barkod = Bilgi.MaxBarkod(con, false) });

        public static frFis YeniFis(SqlConnection con, int tip, int masaId, DateTime tarih)
        {
            // The caller picks the date: table receipts pass DateTime.MinValue, while AcilisTarih
            // is always the current time.
            var f = new frFis { Aktif = true, Tip = tip, MasaId = masaId, KullaniciId = Garson, KaynakId = (int)Enums.Depo.Kasa, Tarih = tarih, AcilisTarih = DateTime.Now };
            f.Id = Ekle.Fis(con, f);
            return f;
        }

        /// <summary>
        /// Passes the whole receipt as well as its id, and returns the new line's id.
        /// </summary>
        public static int Satir(SqlConnection con, frFis fis, int urunId, decimal miktar, decimal fiyat) =>
            Ekle.FisDetay(con, new frFisDetay { Aktif = true, FisId = fis.Id, UrunId = urunId, Miktar = miktar, Fiyat = fiyat, KullaniciId = Garson, YazdirmaServisi = true }, fis);

        public static decimal Stok(SqlConnection con, int urunId) => Bilgi.UrunStoklu(con, urunId).Stok;
    }
}
