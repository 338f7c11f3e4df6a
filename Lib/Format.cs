/*
 * Turns values into text fragments for hand-built SQL strings: numbers with a dot decimal
 * separator, booleans as 0 or 1, strings as N'...' literals with single quotes stripped, dates as
 * quoted literals or NULL. It also has lenient string-to-number parsers that return 0 on failure.
 */
using System;
using System.Data.SqlClient;

namespace Lib
{
    public static class Format
    {
        /// <summary>
        /// Rounds to at most three decimals; the comma-to-dot swap keeps the result valid in SQL
        /// under a comma-decimal culture, e.g. 12.5m prints as "12,5" there and becomes "12.5".
        /// </summary>
        public static string Fyt(decimal fiyat)
        {
            return fiyat.ToString("0.###").Replace(",",".");
        }
        public static string Bit(Boolean durum)
        {
            if (!durum)
            {
                return "0";
            }
            else
            {
                return "1";
            }
        }
        public static string Dec(decimal val)
        {
            return val.ToString("0.#####").Replace(",", ".");
        }
        public static string Yazi(string val)
        {
            val = val.Replace("'", "");
            return val;
        }
        public static string Str(string val)
        {
            if (val==null)
            {
                val = "";
            }
            // Quotes are removed rather than escaped, so " kasa'ya " becomes N'kasaya'.
            string val1 = val.Replace("'", "").Trim();
            return "N'" + val1 + "'";
        }
        public static string Trh(DateTime val, bool saatli)
        {
            // Dates more than fifty years back, such as an unset DateTime, become an unquoted
            // NULL.
            if (val < DateTime.Today.AddYears(-50))
            {
                return "NULL";
            }
            string donen = "'" + val.ToString("yyyy.MM.dd") + "'";
          
            if (saatli)
            {
                donen = "'" + val.ToString("yyyy.MM.dd HH:mm:ss") + "'";
            }
            return donen;
        }
        public static string Bugun()
        {
            return DateTime.Today.ToString("yyyy-MM-dd");
        }
        public static decimal StringToDecimal(string rakam)
        {
            try
            {
                rakam = rakam.Trim();
                return Convert.ToDecimal(rakam);
            }
            catch (Exception ex)
            {
                ex.ToString();
                return 0;
            }
        }
        /// <summary>
        /// Unlike StringToInt, this does not trim and it logs failures to the text log.
        /// </summary>
        public static int Int(string _Sayi)
        {
            try
            {
                
                return Convert.ToInt32(_Sayi);
            }
            catch (Exception err)
            {
                Log.YazTxt("Sayi Int Cevir :" + err.Message);
                return 0;
            }
        }
        public static int StringToInt(string rakam)
        {
            try
            {
                rakam = rakam.Trim();
                return Convert.ToInt32(rakam);
            }
            catch (Exception ex)
            {
                ex.ToString();
                return 0;
            }
        }
    }
}
