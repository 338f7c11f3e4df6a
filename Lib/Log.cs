/*
 * Writes log entries to fixed text files on the C: drive and to the frLog database table, and
 * reads one value from a fixed text file. LogYazDb is the central path: it inserts a row, mirrors
 * the entry as a detailed text block through YazTxtDetay, and on failure falls back to YazTxt with
 * only the exception message. Yzdb builds an frLog from an exception and forwards it to LogYazDb.
 * Every method catches its own exceptions and reports failure through its return value.
 */
using Dapper;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Text;


namespace Lib
{
    public class Log
    {
        /// <summary>
        /// Appends one line, prefixed with the current local time in the current culture's format,
        /// to a fixed file opened in append mode with the Windows-1254 code page; on any failure it
        /// prints the exception message to the console and returns false.
        /// </summary>
        public static bool YazHg(string yazi)
        {
            try
            {
                var file = new StreamWriter("C:\\HuginLog.txt", true, Encoding.GetEncoding("windows-1254"));
                file.WriteLine(DateTime.Now.ToString() + " " + yazi);
                file.Close();

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Same as YazHg but to C:\VelroZoLog.txt and silent on failure, so it can serve as the
        /// last-resort sink when database logging fails.
        /// </summary>
        public static bool YazTxt(string yazi)
        {
            try
            {
                var file = new StreamWriter("C:\\VelroZoLog.txt", true, Encoding.GetEncoding("windows-1254"));
                file.WriteLine(DateTime.Now.ToString() + " " + yazi);
                file.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Reads the first line of a fixed file and splits it on '#'; when the first field equals
        /// the argument, the second and third fields are joined as digits, parsed and reduced by
        /// one, e.g. "X#12#34" with argument "X" gives "1234", so 1233. A mismatch, a missing file,
        /// fewer than three fields or non-numeric text all give 0.
        /// </summary>
        public static int NoNetSayiOgren(string IslemciIlkUc)
        {
            try
            {
                StreamReader sr = new StreamReader(@"C:\Windows\Windows.Codecs.txt", Encoding.Default);
                string gelenText = "";
                gelenText = sr.ReadLine();
                sr.Close();

                string[] saat = gelenText.Split('#');
                //saat[0] yazılan
                //saat[1] ilk iki sayı
                //saat[2] enc sayı

                if (IslemciIlkUc == saat[0])
                {
                    return Convert.ToInt32(saat[1] + saat[2]) - 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception)
            { return 0; }
        }


        /// <summary>
        /// Stamps the entry with local IP and current time, mutating the passed object, then
        /// appends a multi-line block to C:\TalvaDexLog.txt.
        /// </summary>
        public static bool YazTxtDetay(frLog log)
        {
            try
            {
                log.LocalIp = Lib.Genel.GetLocalIp();

                // Overwrites any Tarih the caller set, so the block shows the time of writing.
                log.Tarih = DateTime.Now;

                // Each field is followed by a literal CRLF, a run of spaces and
                // Environment.NewLine, so fields are separated by space-padded blank lines; Tarih
                // is shown as day.month.year hour:minute in 24-hour time.
                string Yaz = $"Detay: {log.Detay}\r\n                                 " +
                                $"{Environment.NewLine} Form: {log.Form}\r\n                                 " +
                                $"{Environment.NewLine} Tarih: {log.Tarih.ToString("dd.MM.yyyy HH:mm")}\r\n                                 " +
                                $"{Environment.NewLine} Kullanici: {log.Kullanici}\r\n                                 " +
                                $"{Environment.NewLine} Islem: {log.Islem}\r\n                                 " +
                                $"{Environment.NewLine} Exc: {log.Exc}\r\n                                 " +
                $"{Environment.NewLine} LocalIp {log.LocalIp}\r\n                                 " +
                                $"{Environment.NewLine}\r\n" +
                                $"                                ";

     
                var file = new StreamWriter("C:\\TalvaDexLog.txt", true, Encoding.GetEncoding("windows-1254"));
                file.WriteLine(DateTime.Now.ToString() + Environment.NewLine + Yaz);
                file.Close();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Single quotes are removed from the message and detail text. A null exc or an explicit
        /// null detay throws inside the try, so the call returns false without logging anything.
        /// </summary>
        public static bool Yzdb(SqlConnection con, Exception exc, string form, string islem, string detay = "")
        {
            try
            {
                frLog log = new frLog()
                {
                    Exc = exc.Message.Replace("'", ""),
                    Form = form,
                    Islem = islem,
                    Kullanici = Global.AktifKullaniciId,
                    Detay = detay.Replace("'", ""),
                };
                return LogYazDb(con, log);
            }
            catch (Exception)
            { return false; }
        }


        public static bool LogYazDb(SqlConnection con, frLog log)
        {
            try
            {
                log.LocalIp = Lib.Genel.GetLocalIp();

                string SqlCumle = @"INSERT INTO [frLog]
                                       ([Detay]
                                       ,[Form]
                                       ,[Tarih]
                                       ,[Kullanici]
                                       ,[Islem]
                                       ,[Exc]
                                       ,[LocalIp]
                                       ,[Gon])
                                 VALUES
                                       (@Detay
                                       ,@Form
                                       ,@Tarih
                                       ,@Kullanici
                                       ,@Islem
                                       ,@Exc
                                       ,@LocalIp
                                       ,@Gon
                                )";
                // Dapper binds each anonymous-object property to the same-named @ parameter and
                // returns the affected row count. Tarih and Kullanici come from the clock and
                // Global.AktifKullaniciId, so values the caller set in those fields never reach
                // the table; Gon is always inserted as false.
                int cont = con.Execute(SqlCumle, new
                {
                    Detay = log.Detay,
                    Form = log.Form,
                    Tarih = DateTime.Now,
                    Kullanici = Global.AktifKullaniciId,
                    Islem = log.Islem,
                    Exc = log.Exc,
                    LocalIp = log.LocalIp,
                    Gon = false
                });
                // Runs only after a successful Execute; if the insert throws, the entry reaches
                // VelroZoLog.txt as a bare message instead.
                YazTxtDetay(log);
                if (cont > 0)
                    return true;
                else return false;

            }
            catch (Exception ex)
            {
                YazTxt(ex.Message.ToString());
                return false;
            }
        }
    }
}
