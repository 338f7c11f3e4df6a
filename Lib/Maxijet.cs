/*
 * Sends a Fis record as a delivery order to a remote order API and returns a text result.
 * SiparisGonder creates a MaxiJettService, calls Login, loads the Fis record's customer, fills a
 * MaxiJettOrderRequest, passes it to SendOrder and reads the message field from the JSON reply.
 * Login must succeed first, because it stores the bearer token and the base URL that SendOrder
 * uses. All HTTP calls block on their asynchronous results.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Lib
{
    public class Maxijet
    {
        /// <summary>
        /// Returns text in every case (a fixed failure message, the reply's message field, or
        /// "Hata: " plus the exception text), so callers cannot tell success from failure by type.
        /// </summary>
        public static string SiparisGonder(frFis Fis,int OdemeTipi)
        {
            try
            {
                dbHelper db = new dbHelper();

                MaxiJettService maxiJett = new MaxiJettService();
                if (!maxiJett.Login())
                {
                    return "Login başarısız";
                }
                var FisCari = Bilgi.Cari(db.con(90), Fis.CariId);
                if (FisCari == null)
                {
                    return "Cari bulunamadı";
                }
                MaxiJettOrderRequest order = new MaxiJettOrderRequest
                {
                    storeId = Convert.ToInt32(Ayar.MaxijetStoreId),
                    paymentType = OdemeTipi == (int)Enums.OdemeTipi.Nakit ? "CASH" : "CREDIT_CARD",
                    price = Fis.Tutar,
                    customerFirstName = FisCari.Ad,
                    customerLastName = ".",
                    customerPhone = FisCari.Telefon,
                    customerEmail = "info@pos.com",
                    deliveryAddress1 = FisCari.Adres,
                    deliveryAddress2 = FisCari.Adres,
                    deliveryAddressNote = "",
                    integrationOrderId = Fis.Id.ToString(),
                    integrationType = "BARKODPOS",
                    originalCreateOn = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                    paymentDate = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                    cookingTime = 10
                };

                // The reply body is parsed whatever its HTTP status; a non-JSON body throws and
                // ends in the "Hata: " result.
                dynamic json = JsonConvert.DeserializeObject(maxiJett.SendOrder(order));

                string msg = json.message;

                return msg;
            }
            catch (Exception ex)
            {

                return "Hata: " + ex.Message;
            }
        }

        public class MaxiJettService
        {
            /// <summary>
            /// These initializers read the settings when the service is constructed, so a
            /// non-numeric store id throws from the constructor.
            /// </summary>
            private string _username = Ayar.MaxijetKullaniciAdi;
            private string _password = Ayar.MaxijetSifre;
            private int _storeId = Convert.ToInt32(Ayar.MaxijetStoreId);
            private string _token;
            private string _clusterUrl;
            /// <summary>
            /// One static client is shared by every instance, so headers set on it persist across
            /// calls.
            /// </summary>
            private static readonly HttpClient client = new HttpClient();

            public bool Login()
            {
                var url = "https://api.uat.maxijett.com/u/login-external";
                var jsonContent = new StringContent(
                    JsonConvert.SerializeObject(new
                    {
                        username = _username,
                        password = _password,
                        storeId = _storeId
                    }),
                    Encoding.UTF8,
                    "application/json"
                );

                var response = client.PostAsync(url, jsonContent).Result;
                if (!response.IsSuccessStatusCode)
                    return false;

                dynamic data = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);
                _token = data.token;
                _clusterUrl = data.clusterUrl;
                return true;
            }

            public string SendOrder(MaxiJettOrderRequest order)
            {
                // The token goes into the shared client's default headers, so it is also sent with
                // every later request, including later logins.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);

                var url = _clusterUrl + "/o/orders/external";
                var json = new StringContent(
                    JsonConvert.SerializeObject(order, Newtonsoft.Json.Formatting.Indented),
                    Encoding.UTF8,
                    "application/json"
                );

                // The status code is not checked; error bodies reach the caller like success
                // bodies.
                var response = client.PostAsync(url, json).Result;

                return response.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Serialized with property names as written; paymentTicketType and the coordinates are
        /// never set by SiparisGonder, so they go out as null under default serializer settings.
        /// </summary>
        public class MaxiJettOrderRequest
        {
            public int storeId { get; set; }
            public string paymentType { get; set; } //"CASH", "CREDIT_CARD"
            public string paymentTicketType { get; set; }
            public decimal price { get; set; }
            public string customerFirstName { get; set; }
            public string customerLastName { get; set; }
            public string customerPhone { get; set; }
            public string customerEmail { get; set; }
            public string deliveryAddress1 { get; set; }
            public string deliveryAddress2 { get; set; }
            public string deliveryAddressNote { get; set; }
            public string deliveryType { get; set; } = "DELIVERY_ASAP";
            public double? deliveryLatitude { get; set; }
            public double? deliveryLongitude { get; set; }
            public string originalCreateOn { get; set; }
            public string paymentDate { get; set; }
            public string warmthType { get; set; } = "HOT";
            public string integrationOrderId { get; set; }
            public string integrationType { get; set; } = "BARKODPOS";
            public int cookingTime { get; set; } = 10;
            public string orderOrigin { get; set; } = "PHONE";
        }
    }
}
