/*
 * Sends one text message to a phone number through an HTTP WhatsApp messaging service. It returns
 * the service's raw reply text, or an error text starting with "HATA : ".
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Lib
{
    public class WhatsApp
    {
        public static async Task<string> Gonder(string Numara, string Message)
        {
            try
            {
                using var client = new HttpClient();
                using var request = new HttpRequestMessage(HttpMethod.Post, "https://api.wamessage.app/whatsapp/sendmessage/multi");
                request.Headers.Add("Authorization", "Bearer YOUR_API_TOKEN");
                var content = new MultipartFormDataContent();
                content.Add(new StringContent("YOUR_REG_ID"), "reg_id");
                // The +90 country code is put in front of the number, so callers pass the number
                // without a country prefix.
                content.Add(new StringContent("+90"+Numara), "contacts");
                content.Add(new StringContent(Message.Trim()), "message");
                content.Add(new StringContent(""), "send_time");
                content.Add(new StringContent("1"), "send_speed");
                request.Content = content;
                using var response = await client.SendAsync(request);
                // A non-success status throws here and is reported through the catch, the same way
                // as network errors.
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                // Failures come back as a string, not an exception, so callers check for the "HATA
                // : " prefix.
                return "HATA : " + ex.Message.ToString();
            }
        }
    }
}
