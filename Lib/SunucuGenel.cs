/*
 * Calls a remote HTTP API and reduces every failure to a plain value instead of an exception.
 * GonderServis sends a form-encoded POST with no body to a URL and returns the response text, or
 * "" on any error. Sorgu builds that URL from a fixed query endpoint plus the given code and turns
 * the reply into a yes/no answer.
 */
using System;
using System.IO;
using System.Net;

namespace Lib
{
    public class SunucuGenel
    {
        /// <summary>
        /// Returns true only when the server answered; GonderServis gives "" for an error or an
        /// empty reply.
        /// </summary>
        public static bool Sorgu(string Kod)
        {
            try
            {
                return GonderServis("https://api.vendor.example/Api/Sorgu?Kod=" + Kod) != "";
            }
            catch (Exception)
            {
                return false;
            }
        }
        public static string GonderServis(string url)
        {
            try
            {
                string result = string.Empty;
                // WebRequest.Create gives an HttpWebRequest for http and https URLs; for other
                // schemes the cast throws, and the catch turns that into "".
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.ContentType = "application/x-www-form-urlencoded";
                request.Method = "POST";
                // With ContentLength 0 and no body written, the POST carries data only in the URL
                // query string. GZip replies are unpacked before they are read.
                request.ContentLength = 0;
                request.PreAuthenticate = true;
                request.AllowWriteStreamBuffering = false;
                request.AutomaticDecompression = DecompressionMethods.GZip;
                // GetResponse throws a WebException for non-success status codes and network
                // failures, so only a successful reply reaches the reader.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            result = reader.ReadToEnd();
                        }
                    }
                }
                return result;
            }
            catch (Exception)
            {
                // Errors and empty replies both come back as "", so callers cannot tell them
                // apart.
                return "";
            }
        }
    }
}
