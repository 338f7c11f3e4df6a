using System;
using Lib;

namespace Ornek
{
    /// <summary>
    /// The library's example: stores the SQL settings, adds a waiter, a hall with two tables and a
    /// category of products with stock, sells on a table, takes the payment, closes the receipt and
    /// prints the Z report. The data stays for the web app. Argument: the SQL server (127.0.0.1,1433).
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Reg.SqlKaydet("SQLServer", args.Length > 0 ? args[0] : "127.0.0.1,1433");
            Reg.SqlKaydet("SQLData", "ZalsaTix");
            Reg.SqlKaydet("SQLUser", "sa");
            Reg.SqlKaydet("SQLPass", "standin");
            Reg.KaydetAyar("RestoranModu", true);
            Reg.TopluOku();
            var con = new dbHelper().con();

            int garson = Ekle.Kullanici(con, 0, "Garson", "1234", true, 0, "", 3);
            Global.AktifKullaniciId = garson;
            Global.AktifKullanici = Bilgi.Kullanici(con, garson);
            int salon = Ekle.Salon(con, 0, "Salon", 1);
            int masa1 = Ekle.Masa(con, 0, "Masa 1", 1, salon);
            Ekle.Masa(con, 0, "Masa 2", 2, salon);
            int kategori = Ekle.Kategori(con, 0, "İçecekler", 1);
            int cay = Ekle.Urun(con, new frUrun { Ad = "Çay", Aktif = true, Dokunmatik = true, KategoriId = kategori, AlisFiyat = 2, SatisFiyat = 10, KdvOrani = 10, Barkod = Bilgi.MaxBarkod(con, false) });
            int kahve = Ekle.Urun(con, new frUrun { Ad = "Türk Kahvesi", Aktif = true, Dokunmatik = true, KategoriId = kategori, AlisFiyat = 8, SatisFiyat = 40, KdvOrani = 10, Barkod = Bilgi.MaxBarkod(con, false) });

            // Stock comes in on a purchase invoice (type 3) into the till depot.
            var giris = new frFis { Aktif = true, Tip = (int)fisTipi.FaturaGiris, KullaniciId = garson, KaynakId = (int)Enums.Depo.Kasa, Tarih = DateTime.Now, AcilisTarih = DateTime.Now };
            giris.Id = Ekle.Fis(con, giris);
            Ekle.FisDetay(con, new frFisDetay { Aktif = true, FisId = giris.Id, UrunId = cay, Miktar = 100, Fiyat = 2 }, giris);
            Ekle.FisDetay(con, new frFisDetay { Aktif = true, FisId = giris.Id, UrunId = kahve, Miktar = 50, Fiyat = 8 }, giris);

            // A table receipt with two lines, paid in cash and closed.
            var fis = new frFis { Aktif = true, Tip = (int)fisTipi.MasaSatis, KullaniciId = garson, KaynakId = (int)Enums.Depo.Kasa, MasaId = masa1, AcilisTarih = DateTime.Now };
            fis.Id = Ekle.Fis(con, fis);
            Ekle.FisDetay(con, new frFisDetay { Aktif = true, FisId = fis.Id, UrunId = cay, Miktar = 2, Fiyat = 10, KullaniciId = garson }, fis);
            Ekle.FisDetay(con, new frFisDetay { Aktif = true, FisId = fis.Id, UrunId = kahve, Miktar = 1, Fiyat = 40, KullaniciId = garson }, fis);
            var acik = Bilgi.Fis(con, fis.Id, true, true);
            Ekle.Odeme(con, new frOdeme { FisId = fis.Id, Tutar = acik.KalanTutar, OdemeTipiId = (int)Enums.OdemeTipi.Nakit });
            Ekle.FisKapat(con, fis);

            var z = Bilgi.ZRapor(con, true, DateTime.Today, DateTime.Today, garson);
            Console.WriteLine($"Garson {garson} (şifre 1234), salon {salon}, masa {masa1}, ürünler {cay} ve {kahve}, fiş {fis.Id}");
            Console.WriteLine($"Stok: Çay {Bilgi.UrunStoklu(con, cay).Stok:0.##}, Türk Kahvesi {Bilgi.UrunStoklu(con, kahve).Stok:0.##}");
            Console.WriteLine($"Z raporu: masa kapalı {z.MasaAdetKapali} adet {z.MasaTutarKapali:n2}, masa nakit {z.MasaNakit:n2}, nakit toplam {z.NakitToplam:n2}, kasa {z.Kasa:n2}");
        }
    }
}
