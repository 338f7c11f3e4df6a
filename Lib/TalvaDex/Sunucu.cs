/*
 * Gathers a snapshot of the local store's data and posts it as JSON to a remote service.
 * AktarimBaslat reads the company's server record and sets a look-back window of AktarimGun days,
 * using 2 when that is 0. It fills a SunucuGonderModel from many Lib.Liste queries plus one Z
 * report per day from AlZRapor, and hands the model to Gonder. Only when Gonder's reply lacks the
 * "Error: " prefix are the read frLog rows flagged as sent. Each query obtains its connection by
 * calling dbHelper.con(90).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using RestSharp;
using Dapper;
using Lib;

namespace TalvaDex
{
    public class Sunucu
    {
        /// <summary>
        /// Uploads the store's data to the central service when the company's server record has
        /// transfer enabled. Returns true also when nothing was sent, because the record is missing
        /// or transfer is off; false when the upload failed or an exception was caught and logged.
        /// </summary>
        public static bool AktarimBaslat(int FirmaId)
        {
            try
            {
                dbHelper dbHelper = new dbHelper();

                frTalvaDex dReader = Lib.SunucuBilgi.SerBilgiFirmaId(FirmaId);
                if (dReader != null)
                {
                    if (dReader.Aktarim == true)
                    {
                        int sunucugun = 0;
                        sunucugun = dReader.AktarimGun;
                        // Example: AktarimGun 0 becomes 2, so baslamaTarih is midnight two days
                        // ago and AlZRapor is asked for 3 days.
                        if (sunucugun == 0)
                            sunucugun = 2;

                        // DateTime.Today carries no time part, so the window starts at midnight.
                        DateTime baslamaTarih = DateTime.Today.AddDays(-sunucugun);


                        SunucuGonderModel model = new SunucuGonderModel();
                        model.FirmaId = FirmaId;
                        model.ListeCari = Lib.Liste.Cari(dbHelper.con(90), 0);
                        foreach (var item in model.ListeCari)
                        {
                            // Runs one detail query per account, so the time taken grows with the
                            // number of accounts; both dates are today.
                            item.Ekstre = Lib.Liste.FisDetay(dbHelper.con(90), 0, item.Id, 0,true,false,DateTime.Today,DateTime.Today);
                        }
                        model.ListeKategori = Lib.Liste.KategoriTumu(dbHelper.con(90),true);
                        model.ListeKasa = Lib.Liste.Kasa(dbHelper.con(90), baslamaTarih, Tarih.GunSonu(DateTime.Today));
                        model.ListeFis = Lib.Liste.SunucuFis(dbHelper.con(90), baslamaTarih).ToList();

                        model.ListeUrunSatis = Lib.Liste.UrunSatisMobil(dbHelper.con(90), baslamaTarih, Tarih.GunSonu(DateTime.Today));
                        model.ListeFisDetayHareket = Lib.Liste.FisDetayHareket(dbHelper.con(90), baslamaTarih);
                        if (Lib.Ayar.RestoranModu == false)
                        {
                            model.ListeUrun = Lib.Liste.UrunlerStok(dbHelper.con(90), 1);
                            model.ListeUrun = model.ListeUrun.Where(u => u.SatisFiyat > 0 && u.Stok > 0).ToList();
                            // Counts above 750 are cut to the first 300, so exactly 750 products
                            // go whole while 751 become 300.
                            if (model.ListeUrun.Count() > 750)
                                model.ListeUrun = model.ListeUrun.GetRange(0, 300);
                        }
                        else
                        {
                            // With RestoranModu true, this list is sent without the price, stock
                            // and size filters.
                            model.ListeUrun = Lib.Liste.UrunlerStokFnc(dbHelper.con(90), 1, 0);
                        }

                        model.ListeMinimal = Lib.Liste.UrunlerMinimal(dbHelper.con(90));
                        model.ListeLog = Lib.Liste.LogListe(dbHelper.con(90));
                        // One report per day in the window: the sunucugun previous days and today.
                        model.ListeZRapor = AlZRapor(sunucugun + 1);
                        model.LocalVersiyon = Lib.Reg.VersiyonOgren();
                        model.DataAdi = Lib.Reg.OkuSQL("SQLServer") + " -- " + Lib.Reg.OkuSQL("SQLData");

                        // A failed upload leaves the log rows unsent for the next transfer.
                        string cevap = Gonder("", model);
                        if (cevap.StartsWith("Error: "))
                        {
                            Lib.Log.YazTxt("Sunucu Yedeklenemedi - " + cevap);
                            return false;
                        }

                        // The cut-off is the highest Id read, for example 12 from Ids 5, 9, 12; a
                        // null or empty list gives 0, so no real row is flagged.
                        Lib.Log.YazTxt("Sunucu Yedeklendi");
                        // Marks as sent only the log rows that LogListe read above.
                        dbHelper.con(90).Execute("Update frLog Set Gon=" + Lib.Format.Bit(true) + " Where Id <= @SonId", new { SonId = model.ListeLog?.Select(l => l.Id).DefaultIfEmpty().Max() ?? 0 });

                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                dbHelper dbHelper = new dbHelper();
                // A new dbHelper is needed because the one made in try is out of scope here.
                Lib.Log.Yzdb(dbHelper.con(90), ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "");
                return false;
            }
        }

        /// <summary>
        /// Posts the model as JSON and returns the response body, or an error text starting with
        /// "Error: "; it never throws. The json parameter is not used.
        /// </summary>
        private static string Gonder(string json, SunucuGonderModel model)
        {
            try
            {
                // ServicePointManager is process-wide, so forcing TLS 1.2 affects every later
                // connection in the process.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var client = new RestClient("https://api.posvendor.example/Api/");

                var postTaskRequest = new RestRequest("Aktarim", Method.POST);
                postTaskRequest.RequestFormat = DataFormat.Json;
                postTaskRequest.AddBody(model);

                // int.MaxValue milliseconds is about 24.8 days, so the client effectively never
                // times out a slow upload.
                postTaskRequest.Timeout = int.MaxValue;
                IRestResponse postTaskResponse =
                                client.Execute(postTaskRequest);
                // Transport failures set ErrorMessage; a non-success status leaves it null, so the
                // status name is used, for example "Error: InternalServerError".
                if (postTaskResponse.ErrorMessage != null || !postTaskResponse.IsSuccessful)
                {
                    return "Error: " + (postTaskResponse.ErrorMessage ?? postTaskResponse.StatusCode.ToString());
                }
                // The body text is passed back unparsed; AktarimBaslat only checks its prefix.
                return postTaskResponse.Content;
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message.ToString();
            }
        }

        /// <summary>
        /// Builds SunucuGun daily reports, newest first, as g runs 0, -1, … down to 1 - SunucuGun;
        /// with 3 that is today, yesterday and the day before. Each day's bounds are today's start
        /// and end shifted by g, then normalized again. Any exception discards the partial set and
        /// returns an empty list.
        /// </summary>
        private static List<ZRapor> AlZRapor(int SunucuGun)
        {
            try
            {
                dbHelper dbHelper = new dbHelper();
                DateTime basFrom = Tarih.GunBasi(DateTime.Today);
                DateTime tarihTo = Tarih.GunSonu(DateTime.Today);
                int sGun = SunucuGun * -1;
                List<ZRapor> raporGunluk = new List<ZRapor>();
                for (int g = 0; g > sGun; g--)
                {
                    DateTime txtTarih1 = DateTime.Today;
                    DateTime txtTarih2 = DateTime.Today;
                    txtTarih1 = basFrom.AddDays(g);
                    txtTarih2 = tarihTo.AddDays(g);
                    txtTarih1 = Tarih.GunBasi(txtTarih1);
                    txtTarih2 = Tarih.GunSonu(txtTarih2);
                    ZRapor raporAra = Bilgi.ZRapor(dbHelper.con(90), true, txtTarih1, txtTarih2, 0);
                    // Dates are stored as text in the current culture's default format.
                    raporAra.strBasTarih = txtTarih1.ToString();
                    raporAra.strBitTarih = txtTarih2.ToString();
                    raporGunluk.Add(raporAra);
                }
                return raporGunluk;
            }
            catch (Exception ex)
            {
                dbHelper dbHelper = new dbHelper();
                Lib.Log.Yzdb(dbHelper.con(90), ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "");
                return new List<ZRapor>();
            }
        }

    }
}
