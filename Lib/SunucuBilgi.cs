/*
 * Fetches frTalvaDex records and a version number from a remote web API by passing request URLs to
 * SunucuGenel.GonderServis and parsing the JSON replies with Newtonsoft.Json. The three lookups
 * differ only in the key they send (a numeric Id, an Md5 string or an Anahtar string); each
 * returns the parsed record, or null after logging a failure. SerVersiyon reads an ApiResult and
 * converts its Message to a decimal only when Status is true.
 */
using System;

namespace Lib
{
    using Newtonsoft.Json;


    using System;

    public class SunucuBilgi
    {
        public static frTalvaDex SerBilgiFirmaId(int Id)
        {
            try
            {
                string aa = SunucuGenel.GonderServis("https://api.velrozo.com/Api/BilgiFirma?Id=" + Id.ToString());

                return Newtonsoft.Json.JsonConvert.DeserializeObject<frTalvaDex>(aa);

            }
            catch (Exception hata)
            {
                Log.YazTxt("Firma Bilgi Öğrenilirken Hata : " + hata.Message.ToString());
                return null;
            }
        }
        /// <summary>
        /// Only this lookup checks for a null reply before parsing; in the other two JsonConvert
        /// throws on a null string and the catch block returns null, so the outcome matches.
        /// </summary>
        public static frTalvaDex SerBilgiFirmaMd5(string Md5)
        {
            try
            {
                string aa = SunucuGenel.GonderServis("https://api.velrozo.com/Api/BirgiFirmaMd5?Md5=" + Md5);
                if (aa != null)
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<frTalvaDex>(aa);
                }
                return null;

            }
            catch (Exception hata)
            {
                Log.YazTxt("Firma Bilgi Öğrenilirken Hata : " + hata.Message.ToString());
                return null;
            }
        }
        public static frTalvaDex SerBilgiFirmaAnahtar(string Anahtar)
        {
            try
            {
                string aa = SunucuGenel.GonderServis("https://api.velrozo.com/Api/BilgiFirmaAnahtar?Anahtar=" + Anahtar);
                return Newtonsoft.Json.JsonConvert.DeserializeObject<frTalvaDex>(aa);
            }
            catch (Exception hata)
            {
                Log.YazTxt("Firma Bilgi Öğrenilirken Hata : " + hata.Message.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns 0 when Status is false, when Message is not a decimal in the current culture, or
        /// when the request or parsing fails, so a 0 result can also mean that no answer arrived.
        /// </summary>
        public static decimal SerVersiyon(int FirmaId)
        {
            try
            {
                string aa1 = SunucuGenel.GonderServis("https://api.velrozo.com/Api/GetVersiyon?FirmaId=" + FirmaId.ToString() + "&Pro=VelrozoRes");

                ApiResult apiResult = JsonConvert.DeserializeObject<ApiResult>(aa1);

                decimal donen;
                donen = 0;
                if (apiResult.Status == true)
                {
                    donen = Convert.ToDecimal(apiResult.Message);

                }
                return donen;
            }
            catch (Exception hata)
            {
                return 0;
            }
        }
    }
}
