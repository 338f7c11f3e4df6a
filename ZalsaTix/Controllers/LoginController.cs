/*
 * Signs users in against the user list read from the database, counting only users whose Tip is 3.
 * Index skips the login page when exactly one such user exists, and LoginOnay checks a password
 * against each of them. Both store the chosen Id in Session under "AktifKullaniciId".
 */
using Lib;
using System;
using System.Linq;
using System.Web.Mvc;

namespace ZalsaTix.Controllers
{
    public class LoginController : Controller
    {

        dbHelper db = new dbHelper();
        // GET: Login
        public ActionResult Index()
        {
            var kul = Liste.Kullanici(db.con());
            if (kul != null)
            {
                kul = kul.Where(u => u.Tip == 3).ToList();
            }
            // With zero or several Tip 3 users, the login view is shown instead.
            if (kul != null && kul.Count == 1)
            {
               
                Session["AktifKullaniciId"] = kul.FirstOrDefault().Id;
                return RedirectToAction("Index", "Bs", new { t = kul.FirstOrDefault().Id });
            }


            return View();
        }


        public JsonResult LoginOnay(string Sifre)
        {
            try
            {
                var kul = Liste.Kullanici(db.con());

                kul = kul.Where(u => u.Tip == 3).ToList();

                // Takes the first Tip 3 user whose stored Parola passes Genel.ParolaDogru for
                // Sifre.
                frKullanici temp = kul.Find(u => Genel.ParolaDogru(Sifre, u.Parola));
                // An Id of 0 also counts as a failed login.
                if (temp == null || temp.Id == 0)
                {
                    return Json(false);
                }
                Session["AktifKullaniciId"] = temp.Id;
                // Success returns a pair of true and the Id, while failure returns plain false, so
                // the client receives two different JSON shapes.
                return Json(new Tuple<bool, Int32>(true, temp.Id));
            }
            catch (Exception)
            {
                throw;
            }
        }

    }

}
