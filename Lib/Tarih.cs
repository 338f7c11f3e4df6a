/*
 * Date helpers that build period boundaries and turn text into dates. Most methods rebuild a
 * DateTime with a midnight or fixed time. The parsers catch their own errors and return a fallback
 * date or a marker string instead of throwing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;

namespace Lib
{
    public class Tarih
    {
        public static DateTime GunBasi(DateTime trh)
        {
            return new DateTime(trh.Year, trh.Month, trh.Day, 0, 0, 0);
        }
        public static DateTime AyBasi(DateTime trh)
        {
            DateTime ayBasi = new DateTime(trh.Year, trh.Month, 1, 0, 0, 0);
            return ayBasi;
        }
        public static DateTime HaftaBasi(DateTime trh)
        {
            // Weeks start on Monday. DayOfWeek counts Sunday as 0, so a Wednesday (3) moves 1 - 3
            // = -2 days, and Sunday needs its own -6. The time of day of trh is kept.
            if (trh.DayOfWeek == DayOfWeek.Sunday)
            {
                return trh.AddDays(-6);
            }
            else
            {
                return trh.AddDays(1 - (int)trh.DayOfWeek);
            }
        }

        /// <summary>
        /// Stringi Tarihe Çevirir.
        /// Hatalı ise 7/8/1992 döner.
        /// </summary>
        /// <param name="trh"></param>
        /// <returns></returns>
        public static DateTime StringToTarih(string trh)
        {
            try
            {
                // Convert.ToDateTime parses with the current culture, so the accepted day/month
                // order depends on machine settings.
                return Convert.ToDateTime(trh);
            }
            catch (Exception ex)
            {
                Log.YazTxt("Tarih StringToTarih - " + ex.Message.ToString());
                return new DateTime(1992, 8, 7);
            }
        }
        public static DateTime YilBasi()
        {
            return new DateTime(DateTime.Today.Year, 1, 1);
        }
        public static DateTime EzeldenBeri()
        {
            return new DateTime(1992, 1, 1);
        }
        public static DateTime GunSonu(DateTime trh)
        {
            // Midnight plus one day minus one second gives 23:59:59 of the same day.
            trh = GunBasi(trh);
            trh = trh.AddDays(1);
            trh = trh.AddSeconds(-1);
            return trh;
        }
        public static DateTime Simdi(DateTime trh)
        {
            // Keeps the calendar day of trh and takes the time of day from the clock.
            return new DateTime(trh.Year, trh.Month, trh.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
        }
        public static DateTime Ezel()
        {
            return new DateTime(1992, 1, 1, 0, 0, 0);
        }

        public static string OnlineCek()
        {
            try
            {
                var client = new TcpClient("time.nist.gov", 13);
                using (StreamReader sr = new StreamReader(client.GetStream()))
                {
                    // Characters 7 to 23 of the daytime reply hold yy-MM-dd HH:mm:ss.
                    // AssumeUniversal reads that as UTC, and the result comes back in local time.
                    DateTime dateTime = DateTime.ParseExact(sr.ReadToEnd().Substring(7, 17),
                                                            "yy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture,
                                                            DateTimeStyles.AssumeUniversal);

                    return dateTime.ToString("yyyy-MM-dd");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message.ToString());
                // Callers compare against this marker to detect that no time could be fetched.
                return "NetYok";
            }
        }

        public static DateTime TarihToparla(string trh)
        {
            try
            {
                char[] ayraçlar = { '.', '-', ':', ' ', '/' };
                // Pieces are read in day, month, year order; a text like dd.MM.yyyy HH:mm splits
                // into five pieces, and only the first three are used.
                string[] wordList = trh.Split(ayraçlar);     //belirtilen karakterlere göre ayır     gelen tarih dd.MM.yyyy formatında

                int yil = Convert.ToInt32(wordList[2]);
                int ay = Convert.ToInt32(wordList[1]);
                int gun = Convert.ToInt32(wordList[0]);

                return new DateTime(yil, ay, gun, 0, 0, 0);
            }
            catch (Exception)
            {
                // A missing piece, a non-number or an impossible date falls back to today at
                // midnight.
                return DateTime.Today;
            }
        }

    }
}
