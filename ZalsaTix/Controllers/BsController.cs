/*
 * Serves the table-service screen's AJAX calls: it renders partial views for halls, tables, a
 * table's contents and the product picker, and keeps a cart as a List<Lib.Sepet> under
 * Session["SepetListe"]. Session also carries the logged-in user, the active hall and the active
 * table. GetirMasaIcerik must run first, because SepetEkle refuses to add while no table is
 * active. SepetEkle builds the cart, SepetGetir numbers its lines and SepetGuncelle edits lines by
 * that number. SepetGonder then writes every line as a detail on the table's open receipt,
 * creating that receipt first when needed, and empties the cart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data.SqlClient;
using Lib;

namespace ZalsaTix.Controllers
{
    public class BsController : Controller
    {
        /// <summary>
        /// MVC builds a new controller for each request, so vm lives for one request; each action
        /// fills only what its partial view reads, and the catch blocks render vm with whatever was
        /// filled before the failure.
        /// </summary>
        ViewModel vm = new ViewModel();
        dbHelper db = new dbHelper();
        // GET: Bs

        // Every action needs the user that LoginController put in the session.
        protected override void OnAuthorization(AuthorizationContext filterContext)
        {
            // 0 means there is no user id in session or the stored value fails to convert; setting
            // Result stops the action from running.
            if (OgrenAktifKullanici() == 0)
            {
                filterContext.Result = RedirectToAction("Index", "Login");
            }
        }

        public ActionResult Index(int t)
        {
            // The t route value must equal the session's user id, so a link carrying another
            // user's id goes back to login.
            if (t != OgrenAktifKullanici())
            {
                return RedirectToAction("Index", "Login");
            }

            return View();
        }

        public ActionResult GetirSalon()
        {
            try
            {
                vm.ListSalon = Lib.Liste.Salon(db.con());
                
                // The hall with the lowest SiraNo is marked active; with no halls AktifSalonId
                // stays unset.
                Lib.frSalon KayitSalon = vm.ListSalon.OrderBy(x => x.SiraNo).FirstOrDefault();
                if (KayitSalon != null)
                {
                    ViewBag.AktifSalonId = KayitSalon.Id;
                }


                return PartialView("_Salonlar", vm);
            }
            catch (Exception ex)
            {

                return PartialView("_Salonlar", vm);
            }

        }

        public ActionResult GetirMasa(int SalonId)
        {
            try
            {
                // -1 asks for the default hall, the one with the lowest SiraNo; with no halls
                // SalonId stays -1, and that value is stored and queried.
                if (SalonId == -1)
                {
                    vm.ListSalon = Lib.Liste.Salon(db.con());
                    Lib.frSalon KayitSalon = vm.ListSalon.OrderBy(x => x.SiraNo).FirstOrDefault();
                    if (KayitSalon != null)
                    {
                        SalonId = KayitSalon.Id;
                    }

                }

                Session["AktifSalonId"] = SalonId;

                vm.ListMasa = Lib.Liste.Masa(db.con(),SalonId);

                Lib.frSalon Salon = Lib.Bilgi.Salon(db.con(), SalonId);
                if (Salon != null)
                {
                    ViewBag.SalonAdi = Salon.Ad;
                }

                ViewBag.AktifSalonId = SalonId;




                return PartialView("_Masalar", vm);
            }
            catch (Exception ex)
            { 
                return PartialView("_Masalar", vm);
            }
        }

        public ActionResult GetirMasaIcerik(int MasaId)
        {
            try
            {
                vm.KayitMasa = Lib.Bilgi.Masa(db.con(),MasaId);

                // The id is stored before Ad is read, so if Lib.Bilgi.Masa returns null the active
                // table is still set while AktifMasaAdi is not, and the view renders with a null
                // KayitMasa.
                Session["AktifMasaId"] = MasaId;
                Session["AktifMasaAdi"] = vm.KayitMasa.Ad;





                return PartialView("_Masa", vm);
            }
            catch (Exception ex)
            {
                return PartialView("_Masa", vm); 
            }
           
        }

        /// <summary>
        /// Id is the 1-based line number that SepetGetir assigned, not a product id. Miktar
        /// replaces the quantity: Miktar 3 at Fiyat 10 gives Tutar 30. A value of 0 or less removes
        /// the line and returns true. A missing cart or line makes the lookup throw, and the
        /// exception message is returned as JSON.
        /// </summary>
        public JsonResult SepetGuncelle(int Id, int Miktar)
        {
            try
            {
                List<Lib.Sepet> Liste = (List<Lib.Sepet>)Session["SepetListe"];

                Lib.Sepet KayitSepet = Liste.Where(u => u.Id == Id).FirstOrDefault();
                KayitSepet.Miktar = Miktar ;
                KayitSepet.Tutar = KayitSepet.Miktar * KayitSepet.Fiyat;
                if (KayitSepet.Miktar <= 0)
                {
                    Liste.Remove(KayitSepet);
                    return Json(true);
                }

                return Json(false);
            }
            catch (Exception ex)
            {
                return Json(ex.Message);
            }
        }

        public ActionResult GetirUrunler(int KategoriId)
        {
            try
            {
                if (KategoriId == -1)
                {
                    List<frKategori> KategoriListem = Lib.Liste.Kategori(db.con(), true);
                    if (KategoriListem != null && KategoriListem.Count > 0)
                    {
                        // -1 means the first category in the order Lib.Liste.Kategori returns
                        // them; with none, -1 is passed on to the product query.
                        KategoriId = KategoriListem.FirstOrDefault().Id;
                    }
                }

                vm.ListUrun = Lib.Liste.Urunler(db.con(), KategoriId, true);

                return PartialView("_UrunEkleUrunler", vm);
            }
            catch (Exception ex)
            {

                return PartialView("_UrunEkleUrunler", vm);
            }

        }

        public ActionResult GetirUrunAra(string Text)
        {
            try
            {
                vm.ListUrun = Lib.Liste.UrunAra(db.con(), Text);

                return PartialView("_UrunEkleUrunler", vm);
            }
            catch (Exception ex)
            {

                return PartialView("_UrunEkleUrunler", vm);
            }

        }

        public ActionResult UrunEkle(int MasaId)
        {          
            vm.ListKategori = Lib.Liste.Kategori(db.con(),true);

            return PartialView("_UrunEkle", vm);
        }

        public ActionResult UrunSec(int UrunId)
        {
            vm.KayitUrun = Lib.Bilgi.Urun(db.con(), UrunId);
            return PartialView("_UrunSec", vm);
        }

        /// <summary>
        /// Returns 0 when no user is logged in or the stored value can't be converted;
        /// OnAuthorization treats 0 as logged out.
        /// </summary>
        public int OgrenAktifKullanici()
        {
            try
            {
                if (Session["AktifKullaniciId"] != null)
                {
                    return Convert.ToInt32(Session["AktifKullaniciId"]);
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                return 0;
            }
        }



        /// <summary>
        /// Inserts an open table receipt stamped with the current time, the user and the Kasa
        /// store, then reloads it into Masa.MasaFisi. If the insert yields no id, the table's
        /// previous MasaFisi is returned unchanged; any exception yields a fresh frFis.
        /// </summary>
        private Lib.frFis MasaFisiOlustur(frMasa Masa)
        {
            try
            {
                Lib.frFis KayitFis = new Lib.frFis
                {
                    Aktif = true,
                    AcilisTarih = DateTime.Now,
                    MasaId = Masa.Id,
                    Tip = (int)Enums.FisHareketTipi.Masa,
                    KullaniciId = OgrenAktifKullanici(),
                    KaynakId = (int)Enums.Depo.Kasa,

                };

                int frFisId = Lib.Ekle.Fis(db.con(), KayitFis);
                if (frFisId > 0)
                {
                    Masa.MasaFisi = Lib.Bilgi.Fis(db.con(), frFisId, true, true);
                }

                return Masa.MasaFisi;
            }
            catch (Exception ex)
            {
                return new Lib.frFis();
            }
        }

        /// <summary>
        /// Returns 0 for a missing cart, a table id of 0, an unknown table or an exception; returns
        /// false when there is no receipt id; returns true once the lines are sent.
        /// </summary>
        public JsonResult SepetGonder(int MasaId)
        {   
            try
            {
                int MasaFisId = 0;
                List<Lib.Sepet> Liste = (List<Lib.Sepet>)Session["SepetListe"];
                if (Liste == null)
                {
                    return Json(0);
                }

                if (MasaId == 0)
                {
                    return Json(0);
                }

                Lib.frMasa Masa = Lib.Bilgi.Masa(db.con(),MasaId);
                if (Masa == null)
                {
                    return Json(0);
                }

                // A table with no receipt, or one with Id 0, gets a new one. If creating it fails,
                // the Id check below returns false, or a null receipt throws on Detaylar and
                // returns 0.
                if (Masa.MasaFisi == null || Masa.MasaFisi.Id == 0)
                {
                    Masa.MasaFisi = MasaFisiOlustur(Masa);
                }

                // Makes sure Detaylar is not null before the receipt is handed to
                // Lib.Ekle.FisDetay.
                if (Masa.MasaFisi.Detaylar == null)
                {
                    Masa.MasaFisi.Detaylar = new List<Lib.frFisDetay>();
                }


                MasaFisId = Masa.MasaFisi.Id;
                if (MasaFisId == 0)
                {
                    return Json(false);
                }

                // Every cart line becomes an unpaid detail flagged for the print service, whatever
                // MasaId the line carries; the price stored is the one captured when the product
                // entered the cart.
                foreach (Lib.Sepet item in Liste)
                {
                    Lib.frFisDetay YeniFisDetay = new Lib.frFisDetay();
                    YeniFisDetay.Aktif = true;
                    YeniFisDetay.FisId = Masa.MasaFisi.Id;
                    YeniFisDetay.UrunId = item.UrunId;
                    YeniFisDetay.Miktar = item.Miktar;
                    YeniFisDetay.Fiyat = item.Fiyat;
                    YeniFisDetay.Odendi = false;
                    YeniFisDetay.KullaniciId = OgrenAktifKullanici();
                    YeniFisDetay.YazdirmaServisi = true;

                    Lib.Ekle.FisDetay(db.con(), YeniFisDetay, Masa.MasaFisi);
                }

                if (MasaFisId > 0)
                {
                    // Clear empties the list object read from session rather than storing a new
                    // one, so later cart reads find it empty.
                    Liste.Clear();
                    return Json(true);
                }

                return Json(false);
            }
            catch (Exception ex) {
                return Json(0);
            }
        }


        public JsonResult MasaAdisyonYazdir(int MasaId)
        {
            try
            {
                if (MasaId == 0)
                {
                    return Json(false);
                }

                // Inserts a receipt of type 18 for the table, without a KaynakId, and reports only
                // whether the insert returned a positive id.
                Lib.frFis KayitFis = new Lib.frFis
                {
                    Aktif = true,
                    AcilisTarih = DateTime.Now,
                    MasaId = MasaId,
                    Tip = 18,
                    KullaniciId = OgrenAktifKullanici(),

                };

                int frAdisyonFisId = Lib.Ekle.Fis(db.con(), KayitFis);


                return Json(frAdisyonFisId > 0);
            }

            catch (Exception ex)
            {
                return Json(false);
            }
        }


        /// <summary>
        /// Like the other JsonResult actions, this calls Json without JsonRequestBehavior.AllowGet,
        /// so MVC rejects GET requests and callers must POST.
        /// </summary>
        public JsonResult SepetAdetOgren()
        {
            try
            {
                List<Lib.Sepet> Liste = (List<Lib.Sepet>)Session["SepetListe"];

                if (Liste == null)
                {
                    Liste = new List<Lib.Sepet>();
                }

                // Counts lines, not units: SepetEkle merges repeats of a product, so 2 of one
                // product and 3 of another give 2.
                return Json(Liste.Count);
            }
            catch (Exception ex) { return Json(0); }
        }


        public ActionResult SepetGetir()
        {
            List<Lib.Sepet> Liste = (List<Lib.Sepet>)Session["SepetListe"];
            if (Liste == null)
            {
                // A new empty list isn't stored back to session; it only lets the view render an
                // empty cart.
                Liste = new List<Lib.Sepet>();
            }

            int SiraNo = 1;
            foreach (Lib.Sepet item in Liste)
            {
                // Lines are renumbered from 1 on each render, and SepetGuncelle finds lines by
                // this number, so its ids match the order of the last render.
                item.Id = SiraNo;
                SiraNo = SiraNo + 1;

                // The product is reloaded for every line, one database call per line.
                item.Urun = Lib.Bilgi.Urun(db.con(),item.UrunId);
            }


            vm.ListeSepet = Liste;
            return PartialView("_Sepet", vm);
        }

        public int OgrenAktifMasa()
        {
            try
            {
                // Convert.ToInt32 turns a missing session value into 0, which SepetEkle reads as
                // no active table; other conversion failures are rethrown.
                return Convert.ToInt32(Session["AktifMasaId"]);
            }

            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds Miktar of a product to the active table's cart. A product already in the cart keeps
        /// its first price and gains quantity: 2 at 10 plus 3 gives Miktar 5 and Tutar 50. A new
        /// product needs Lib.Bilgi.Urun to find it, or the exception path returns 0. Json(null)
        /// means no active table.
        /// </summary>
        public JsonResult SepetEkle(int UrunId, int Miktar)
        {
            try
            {
                if (OgrenAktifMasa() == 0)
                {
                    return Json(null);
                }
                List<Lib.Sepet> Liste = (List<Lib.Sepet>)Session["SepetListe"];
                if (Liste == null)
                {
                    Liste = new List<Lib.Sepet>();

                }

                Lib.Sepet KayitSepet = Liste.Where(u => u.UrunId == UrunId).FirstOrDefault();


                Lib.frUrun KayitUrun = Lib.Bilgi.Urun(db.con(),UrunId);

                if (KayitSepet == null)
                {
                    Lib.Sepet YeniSepetUrun = new Lib.Sepet
                    {
                        UrunId = UrunId,
                        MasaId = OgrenAktifMasa(),
                        Miktar = Miktar,
                        Fiyat = KayitUrun.SatisFiyat,
                        Tutar = Miktar * KayitUrun.SatisFiyat,
                        Urun = KayitUrun
                    };
                    Liste.Add(YeniSepetUrun);
                }
                else
                {
                    KayitSepet.Miktar = KayitSepet.Miktar + Miktar;
                    KayitSepet.Tutar = KayitSepet.Miktar * KayitSepet.Fiyat;
                }

                // ToList stores a copy, so the session holds a new list object each time an item
                // is added.
                Session["SepetListe"] = Liste.ToList();

                return Json(Liste.Count);
            }
            catch (Exception ex) { return Json(0); }

        }



    }
}
