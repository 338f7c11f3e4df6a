/*
 * Drives the waiter web app on port 8080 through a client with its own cookie container. A login
 * made in one test carries over only to that test's later requests, since each test instance
 * builds a new client. Redirects are not followed, so the tests can read the status code and
 * Location header of pages the app refuses without a session. Results are also checked against the
 * database through the seeded ids and the library's lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Lib;
using Xunit;

namespace ZalsaTix.Tests
{
    /// <summary>The waiter app over HTTP, started by scripts/start.sh, with a cookie session.</summary>
    public class WebTests
    {
        const string Kok = "http://127.0.0.1:8080/";
        /// <summary>
        /// Turning off automatic redirects keeps the 302 and its Location visible to the tests.
        /// </summary>
        readonly HttpClient web = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { Timeout = TimeSpan.FromMinutes(3) };
        /// <summary>
        /// Building this connection also seeds the data, so Ortam's ids are set before any request
        /// is made.
        /// </summary>
        readonly System.Data.SqlClient.SqlConnection con = Ortam.Con();

        /// <summary>
        /// Entities are decoded, so Turkish text and quotes can be matched as plain strings.
        /// </summary>
        string Get(string yol) => WebUtility.HtmlDecode(web.GetStringAsync(Kok + yol).Result);
        string Post(string yol, params (string, object)[] veri) =>
            web.PostAsync(Kok + yol, new FormUrlEncodedContent(veri.Select(v => new KeyValuePair<string, string>(v.Item1, v.Item2.ToString())))).Result.Content.ReadAsStringAsync().Result;
        string Giris() => Post("Login/LoginOnay", ("Sifre", "1234"));
        /// <summary>
        /// Returns null when the response is not a redirect.
        /// </summary>
        string Yonlenir(string yol) => web.GetAsync(Kok + yol).Result.Headers.Location?.OriginalString;

        [Fact]
        public void TekGarsonVarkenOtomatikGirer_IkiGarsondaGirisSayfasi()
        {
            // With only one active waiter, the root page logs that waiter in and redirects to
            // /Bs?t= followed by the waiter's id.
            var cevap = web.GetAsync(Kok).Result;
            Assert.Equal(HttpStatusCode.Redirect, cevap.StatusCode);
            Assert.Equal("/Bs?t=" + Ortam.Garson, cevap.Headers.Location.OriginalString);

            // A second active waiter turns the root page into the password form. The finally block
            // saves that waiter as inactive, so other tests again see a single waiter.
            int ikinci = Ekle.Kullanici(con, 0, "Garson 2", "5678", true, 0, "", 3);
            try
            {
                Assert.Contains("Sifre", Get(""));
                Assert.Equal("{\"Item1\":true,\"Item2\":" + ikinci + "}", Post("Login/LoginOnay", ("Sifre", "5678")));
            }
            finally { Ekle.Kullanici(con, ikinci, "Garson 2", "5678", false, 0, "", 3); }
        }

        [Fact]
        public void SifreIleGiris_YanlisSifreFalse()
        {
            // A correct password returns a JSON tuple of true and the user's id, and a wrong one
            // returns false. The stored password differs from the one typed.
            Assert.Equal("{\"Item1\":true,\"Item2\":" + Ortam.Garson + "}", Post("Login/LoginOnay", ("Sifre", "1234")));
            Assert.Equal("false", Post("Login/LoginOnay", ("Sifre", "yanlis")));
            Assert.NotEqual("1234", Bilgi.Kullanici(con, Ortam.Garson).Parola);
        }

        [Fact]
        public void GarsonEkrani_SalonlarMasalarVeUrunler()
        {
            // Without a session, the app redirects to the root. After login, a t value for a
            // different user is also redirected.
            Assert.Equal("/", Yonlenir("Bs/Index?t=" + Ortam.Garson));
            Assert.Equal("/", Yonlenir("Bs/GetirSalon"));
            Giris();
            Assert.Equal("/", Yonlenir("Bs/Index?t=" + (Ortam.Garson + 1)));
            Assert.Contains("id=\"salonlar\"", Get("Bs/Index?t=" + Ortam.Garson));
            Assert.Contains("Bahçe", Get("Bs/GetirSalon"));
            string masalar = Get("Bs/GetirMasa?SalonId=-1");
            Assert.Contains("<h3>Bahçe</h3>", masalar);
            Assert.Contains("masa(" + Ortam.Masa1 + ")", masalar);
            Assert.Contains("masa(" + Ortam.Masa2 + ")", masalar);
            Assert.Contains("İçecek", Get("Bs/UrunEkle?MasaId=" + Ortam.Masa1));
            // Category -1 returns the same HTML as the seeded category.
            string urunler = Get("Bs/GetirUrunler?KategoriId=-1");
            Assert.Contains("Çay 10.00", urunler);
            Assert.Contains("Türk Kahvesi 40.00", urunler);
            Assert.Equal(urunler, Get("Bs/GetirUrunler?KategoriId=" + Ortam.Kategori));
            string ara = Get("Bs/GetirUrunAra?Text=kahve");
            Assert.Contains("Türk Kahvesi", ara);
            Assert.DoesNotContain("Çay", ara);
            string sec = Get("Bs/UrunSec?UrunId=" + Ortam.Cay);
            Assert.Contains("<b>Çay</b> 10.00", sec);
            Assert.Contains("sepeteEkle(" + Ortam.Cay + ")", sec);
        }

        [Fact]
        public void SepetMasaSecilmedenReddedilir_SonraEklenirGuncellenirGosterilir()
        {
            Giris();
            // An empty reply means the cart refused the item because no table had been chosen.
            // Opening a table's contents selects it for the session.
            Assert.Equal("", Post("Bs/SepetEkle", ("UrunId", Ortam.Cay), ("Miktar", 1)));
            Get("Bs/GetirMasaIcerik?MasaId=" + Ortam.Masa2);
            // SepetEkle returns the number of cart lines. A second coffee is merged into the
            // existing line, so the count stays 2.
            Assert.Equal("1", Post("Bs/SepetEkle", ("UrunId", Ortam.Cay), ("Miktar", 2)));
            Assert.Equal("2", Post("Bs/SepetEkle", ("UrunId", Ortam.Kahve), ("Miktar", 1)));
            Assert.Equal("2", Post("Bs/SepetEkle", ("UrunId", Ortam.Kahve), ("Miktar", 1)));
            Assert.Equal("2", Post("Bs/SepetAdetOgren"));
            string sepet = Get("Bs/SepetGetir");
            // The coffee line has id 2 and quantity 2, and its plus button would raise it to 3.
            // Its total is 2×40 = 80.
            Assert.Contains("-</button> 2 <button onclick=\"guncelle(2, 3)\">", sepet);
            Assert.Contains("80.00", sepet);
            Assert.Equal("false", Post("Bs/SepetGuncelle", ("Id", 2), ("Miktar", 3)));
            // Quantity 0 removes the tea line. The cart then shows coffee at 3×40 = 120.
            Assert.Equal("true", Post("Bs/SepetGuncelle", ("Id", 1), ("Miktar", 0)));
            Assert.Equal("1", Post("Bs/SepetAdetOgren"));
            sepet = Get("Bs/SepetGetir");
            Assert.DoesNotContain("Çay", sepet);
            Assert.Contains("120.00", sepet);
        }

        [Fact]
        public void SepetMasayaGonderilir_FisAcilirStokDuserSepetBosalir()
        {
            Giris();
            // SepetGonder returns 0 when the cart is empty or the table id is 0.
            Assert.Equal("0", Post("Bs/SepetGonder", ("MasaId", Ortam.Masa1)));
            Get("Bs/GetirMasaIcerik?MasaId=" + Ortam.Masa1);
            Post("Bs/SepetEkle", ("UrunId", Ortam.Kahve), ("Miktar", 3));
            Assert.Equal("0", Post("Bs/SepetGonder", ("MasaId", 0)));
            decimal stok = Ortam.Stok(con, Ortam.Kahve);

            // Sending opens a type-16 receipt for the waiter, empties the cart and lowers coffee
            // stock by 3. The receipt totals 3×40 = 120.
            Assert.Equal("true", Post("Bs/SepetGonder", ("MasaId", Ortam.Masa1)));
            Assert.Equal("0", Post("Bs/SepetAdetOgren"));
            Assert.Equal(stok - 3, Ortam.Stok(con, Ortam.Kahve));
            var masa = Bilgi.Masa(con, Ortam.Masa1);
            Assert.Equal(16, masa.MasaFisi.Tip);
            Assert.Equal(Ortam.Garson, masa.MasaFisi.KullaniciId);
            Assert.Equal(120m, masa.MasaFisi.Tutar);
            Assert.Contains("<td>Türk Kahvesi</td><td>3</td><td>40.00</td><td>120.00</td>", Get("Bs/GetirMasaIcerik?MasaId=" + Ortam.Masa1));
            Assert.Contains("(Fiş " + masa.MasaFisi.Id + ": 120.00)", Get("Bs/GetirMasa?SalonId=" + Ortam.Salon));

            // A second send to the same table adds to the open receipt instead of opening a new
            // one, so the receipt now has two lines.
            Post("Bs/SepetEkle", ("UrunId", Ortam.Cay), ("Miktar", 1));
            Assert.Equal("true", Post("Bs/SepetGonder", ("MasaId", Ortam.Masa1)));
            var ayniFis = Bilgi.Masa(con, Ortam.Masa1).MasaFisi;
            Assert.Equal(masa.MasaFisi.Id, ayniFis.Id);
            Assert.Equal(2, ayniFis.Detaylar.Count);
        }

        [Fact]
        public void HesapIstenir_Tip18FisYazdirilacaklardaGorunur()
        {
            Giris();
            // A bill request for table 0 is refused. For a real table it queues a type-18 receipt,
            // read as the last entry of the print list.
            Assert.Equal("false", Post("Bs/MasaAdisyonYazdir", ("MasaId", 0)));
            Assert.Equal("true", Post("Bs/MasaAdisyonYazdir", ("MasaId", Ortam.Masa2)));
            var adisyon = Liste.YazdirMasaAdisyon(con).Last();
            Assert.Equal(18, adisyon.Tip);
            Assert.Equal(Ortam.Masa2, adisyon.MasaId);
            Assert.Equal(Ortam.Garson, adisyon.KullaniciId);
        }
    }
}
