/*
 * Collects the tables and the QR-flagged products, grouped by category, from the database, tags
 * them with a firm id from the registry and a data name, and posts them as JSON to a remote menu
 * API. MenuGuncelle builds the MenuGuncelleModel and hands it to Gonder, which returns the
 * response body or an error text. Both methods turn exceptions into their message, so every
 * outcome is a string.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Lib
{
    public class Menugez
    {

        /// <summary>
        /// A missing or non-numeric value yields 0, which MenuGuncelle treats as no firm
        /// configured.
        /// </summary>
        static int QrMenuIdOgren()
        {
            try
            {
                return Convert.ToInt32(Reg.Oku("QrMenuId"));
            }
            catch (Exception)
            { return 0; }
        }

        public static string MenuGuncelle()
        {
            try
            {
                dbHelper db = new dbHelper();

                MenuGuncelleModel model = new MenuGuncelleModel();
                model.ListeKategori = new List<mnKategori>();
                model.FirmaId = QrMenuIdOgren();
                model.EpDataAdi = Reg.OkuSQL("SQLData");

                if (model.FirmaId == 0)
                    return "Lütfen ayarlardan menü firma bilgisi girin";

                if (model.EpDataAdi == "")
                    return "Data adı hatalı";

                // Each returned table is copied with its active flag; the list is created on the
                // first table, so with no tables ListeMasa stays null.
                foreach (frMasa item in Liste.Masa(db.con(90), 0))
                {
                    mnMasa eskiMasa = new mnMasa()
                    {
                        Aktif = item.Aktif,
                        EpId = item.Id,
                        Masa = item.Ad
                    };
                    if (model.ListeMasa == null)
                        model.ListeMasa = new List<mnMasa>();

                    model.ListeMasa.Add(eskiMasa);
                }


                foreach (frKategori kategori in Liste.Kategori(db.con(90), true))
                {
                    mnKategori kt = new mnKategori()
                    {
                          Ad=kategori.Ad,
                          AdTr = kategori.Ad,
                          EpId = kategori.Id,
                          SiraNo = kategori.SiraNo
                    };
                    kt.ListeUrun = new List<mnUrun>();

                    // A null product list counts as empty, and only products whose Qr flag is true
                    // are kept.
                    List<frUrun> urunler=Liste.Urunler(db.con(90), kategori.Id, true);
                    if (urunler == null)
                        urunler = new List<frUrun>();
                    urunler = urunler.Where(u => u.Qr == true).ToList();
                    foreach (frUrun urun in urunler)
                    {
                        mnUrun ur = new mnUrun()
                        {
                            Ad=urun.Ad, 
                            SiraNo=urun.SiraNo,
                            EpId=urun.Id, 
                            Fiyat= urun.SatisFiyat, 
                            AdTr=urun.Ad,
                            AciklamaTr=urun.Aciklama
                        };
                        if (model.ListeKategori == null)
                            model.ListeKategori = new List<mnKategori>();

                        kt.ListeUrun.Add(ur);
                    }
                    // A category with no QR products is left out; e.g. a category of three
                    // products, none flagged, is not sent.
                    if (kt.ListeUrun != null && kt.ListeUrun.Count>0)
                    {
                        model.ListeKategori.Add(kt);
                    }
                }

                return Gonder(model);

            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        static string Gonder(MenuGuncelleModel model)
        {
            try
            {
 
                // This setting is process-wide, so it also affects other connections made later in
                // the same process.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                RestClient client = new RestClient("https://api.menugez.com/Bey/");
  
                var request = new RestRequest("MenuGuncelle", Method.POST);
                request.RequestFormat = DataFormat.Json;
                request.AddBody(model);
                // int.MaxValue milliseconds is about 24.8 days, so the request effectively waits
                // without limit.
                request.Timeout = int.MaxValue;
                IRestResponse response = client.Execute(request);


                // ErrorMessage is set only for transport failures such as a lost connection; an
                // HTTP error status still falls through and returns its body.
                if (response.ErrorMessage != null)
                {
                    return "Error: " + response.ErrorMessage; 
                }
                else
                {
                    return response.Content;
                }
            }
            catch (Exception e)
            {
                return e.Message.ToString();
            }
        }
    }
}
