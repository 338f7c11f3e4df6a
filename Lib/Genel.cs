/*
 * Static helpers that run SQL through Dapper, read machine identity (host name, IPv4 address, MAC,
 * C: volume, BIOS and board serials), check internet reach and network time, back up and reindex
 * the database, validate numeric text, compute barcode check digits and hash passwords. Most
 * methods catch their own exceptions and return a fallback such as "", "-", 0 or false, so callers
 * must test for those values; GetLocalIp and NetSaati let exceptions escape. Failures are logged
 * either through Log.Yzdb, given a connection plus the class and method names, or through
 * Log.YazTxt.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Globalization;
using System.Threading;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using Dapper;
using System.Data.SqlClient;

namespace Lib
{
    public static class Genel
    {
        /// <summary>
        /// Returns the affected-row count from Dapper's Execute; on any error it logs through
        /// Log.Yzdb on the same connection and returns 0, so 0 can mean either no rows touched or a
        /// failure.
        /// </summary>
        public static int Sorgu(SqlConnection con, string Sorgu)
        {
            int sonuc = 0;
            try
            {

                sonuc = con.Execute(Sorgu);
                return sonuc;
            }
            catch (Exception err)
            {
                Log.Yzdb(con, err, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return sonuc;
            }
        }
        public static string BilgisayarAdiOgren()
        {
            try
            {
                return Dns.GetHostName();
            }
            catch (Exception err)
            {
                // A fresh connection from dbHelper.con is built only to log the failure; GetPcAdi
                // behaves the same way.
                dbHelper db = new dbHelper();
                Log.Yzdb(db.con(), err, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);

                return "-";
            }
        }
        /// <summary>
        /// Returns false while today's date is earlier than a fixed calendar date set in the
        /// method, and true from that date on; an exception also yields true.
        /// </summary>
        public static bool SaatKontrol()
        {
            try
            {
                DateTime nowtime = DateTime.Today;
                DateTime date1 = new DateTime(2025, 11, 19);

                if (nowtime < date1)
                {
                    return false;
                }
                else {
                    return true;
                }
            }
            catch (Exception err)
            {
                Log.YazTxt("Baglanti Kontrol Hata : " + err.Message.ToString());
                return true;
            }
        }
        /// <summary>
        /// With Ayar.IsimlerBuyuk set the text is upper-cased; otherwise it is lower-cased and
        /// title-cased with the current thread culture, e.g. "yeni KASA" becomes "Yeni Kasa". Null
        /// input throws inside the try and returns "".
        /// </summary>
        public static string KelimeDuzelt(string Gelen)
        {
            try
            {
                if (Ayar.IsimlerBuyuk)
                {
                    Gelen = Gelen.ToUpper();
                }
                else
                {
                    TextInfo tInfo = Thread.CurrentThread.CurrentCulture.TextInfo;

                    Gelen = Gelen.ToLower();
                    Gelen = tInfo.ToTitleCase(Gelen);
                }
                return Gelen;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Success means the query on active users ran and its rows were read; the rows themselves
        /// are discarded, and failures go to the text log and return false.
        /// </summary>
        public static bool SqlBaglantiKontrol(SqlConnection con)
        {
            try
            {
                string Sorgu = "select * from frKullanici Where Aktif=1";
                con.Query<frKullanici>(Sorgu).ToList();
                return true;
            }
            catch (Exception err)
            {
                Log.YazTxt("Baglanti Kontrol Hata : " + err.Message.ToString());
                return false;
            }
        }
        /// <summary>
        /// Rebuilds the primary-key index of six tables one after another with ONLINE = OFF, so
        /// each table is locked while its index rebuilds. The first failure stops the sequence, is
        /// logged and returns 0; rebuilds already done stay done. Returns 1 only when all six
        /// succeed.
        /// </summary>
        public static int TabloOnar(SqlConnection con)
        {
            try
            {
                string sql = "ALTER INDEX [PK_frUrun] ON [dbo].[frUrun] REBUILD PARTITION = ALL WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON)";
                con.Execute(sql);

                string sql1 = "ALTER INDEX [PK_frTabloLog] ON [dbo].[frTabloLog] REBUILD PARTITION = ALL WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON)";
                con.Execute(sql1);

                string sql2 = "ALTER INDEX [PK_frFis] ON [dbo].[frFis] REBUILD PARTITION = ALL WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON)";
                con.Execute(sql2);


                string sql3 = "ALTER INDEX [PK_frFisDetay] ON [dbo].[frFisDetay] REBUILD PARTITION = ALL WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON)";
                con.Execute(sql3);

                string sql4 = "ALTER INDEX [PK_frOdeme] ON [dbo].[frOdeme] REBUILD PARTITION = ALL WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON)";
                con.Execute(sql4);

                string sql5 = "ALTER INDEX [PK_frBilgi] ON [dbo].[frBilgi] REBUILD PARTITION = ALL WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON)";
                con.Execute(sql5);

                return 1;
            }
            catch (Exception err)
            {
                Log.Yzdb(con, err, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        /// <summary>
        /// Sends one ping to a public host with a one-second timeout; any exception, such as a
        /// failed name lookup, returns false.
        /// </summary>
        public static bool InternetVar()
        {
            try
            {
                using var pingSender = new Ping();
                var reply = pingSender.Send("www.google.com", 1000);
                return reply.Status == IPStatus.Success;

            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Asks SQL Server to write a full backup of the connection's database to a .bak file under
        /// yol, named from the database name and the current local time as yyyy-MM-dd_HH-mm-ss. The
        /// path is resolved on the server machine, so the SQL Server service must be able to write
        /// there; a "Cannot open backup device" error becomes a request to pick another folder.
        /// Returns a user-facing message, not a status code.
        /// </summary>
        public static string Yedekle(string yol, SqlConnection con)
        {
            try
            {

                string dosya = yol + "\\\\" + con.Database + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".bak";
                string sql = "BACKUP DATABASE @Data TO DISK = @Dosya";
                con.Execute(sql, new { Data = con.Database, Dosya = dosya });


                return "Yedek alındı";
            }
            catch (Exception err)
            {
                if (err.Message.Contains("Cannot open backup device"))
                {
                    return "Lütfen farklı bir lokasyon seçip tekrar deneyiniz!";
                }
                return "Bir hata oluştu : " + err.Message.ToString();
            }
        }
        public static string GetCDiskSerial()
        {
            try{
                // Reads VolumeSerialNumber of drive C: through WMI; GetFirmaKod embeds this value,
                // and failure gives "".
                ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
                disk.Get();

                return disk["VolumeSerialNumber"].ToString();
            }
            catch (Exception err)
            {
                dbHelper db = new dbHelper();
                Log.Yzdb(db.con(), err, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);

                return "";
            }

        }
        /// <summary>
        /// Takes the physical address of the first interface that is up and has one, as
        /// PhysicalAddress.ToString gives it (hex digits without separators), and copies it two
        /// characters at a time into sonmac. If no interface qualifies, the loop never runs and the
        /// result is null, not "".
        /// </summary>
        public static string GetMacAdres()
        {
            try
            {
                string macAddresses = string.Empty;
                string sonmac = null;

                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus == OperationalStatus.Up && nic.GetPhysicalAddress().ToString() != "")
                    {
                        macAddresses = nic.GetPhysicalAddress().ToString();
                        break;
                    }
                }
                for (int i = 0; i <= macAddresses.Length - 1; i = i + 2)
                {
                    sonmac += macAddresses.Substring(i, 2);
                }

                return sonmac;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Wraps the C: volume serial between two three-character slices of the key's last six
        /// characters: for "ABCDEFGH" it returns "CDE" + serial + "FGH". A key shorter than six
        /// characters, or null, throws inside the try, is logged and gives ""; an empty key gives
        /// "" directly.
        /// </summary>
        public static string GetFirmaKod(string Anahtar)
        {
            try
            {
                string sonuc = "";
                if (Anahtar != "")
                {
                    String DiskNo = GetCDiskSerial();
                    String AnahtarFormat3 = Anahtar.Substring(Anahtar.Length - 6, 3);
                    String AnahtarFormat1 = Anahtar.Substring(Anahtar.Length - 3, 3);

                    sonuc = AnahtarFormat3 + DiskNo + AnahtarFormat1;
                }
                else
                {
                    return "";
                }
                return sonuc;
            }
            catch (Exception err)
            {
                Log.YazTxt(err.Message.ToString());
                return "";
            }
        }
        public static string GetBiosSerial()
        {
            try
            {
                string sonuc = "";

                ManagementObjectSearcher mSearcher = new ManagementObjectSearcher(new SelectQuery("Win32_BIOS"));
                // With several BIOS objects the last serial wins; none leaves "".
                foreach (ManagementObject disk in mSearcher.Get())
                {
                    sonuc = disk["SerialNumber"].ToString();

                }
                return sonuc;
            }
            catch (Exception err)
            {
                Log.YazTxt(err.Message.ToString());
                return "";
            }
        }
        public static string GetAnakartSeri()
        {
            string sonuc = "";
            try
            {
                // Same pattern for the base board, except that failures are not logged and return
                // whatever was read before the error.
                ManagementObjectSearcher mSearcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BaseBoard");
                foreach (ManagementObject disk in mSearcher.Get())
                {
                    sonuc = disk["SerialNumber"].ToString();
                }
                return sonuc;
            }
            catch (Exception)
            {
                return sonuc;
            }
        }
        public static string GetPcAdi()
        {
            try
            {
                return Dns.GetHostName();
            }
            catch (Exception err)
            {
                dbHelper db = new dbHelper();
                Log.Yzdb(db.con(), err, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);

                return "-";
            }
        }
        /// <summary>
        /// Returns the first IPv4 address in this host's DNS entry; with none it throws, and DNS
        /// failures also propagate, so callers need their own try.
        /// </summary>
        public static string GetLocalIp()
        {
            foreach (IPAddress address in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (address.AddressFamily == AddressFamily.InterNetwork)
                {
                    return address.ToString();
                }
            }
            throw new Exception("Ağ Bağlantısı Yok");
        }
        /// <summary>
        /// Reads the Date header of an HTTP response from a public web server and parses its RFC
        /// 1123 form as UTC; because AdjustToUniversal is not set, the returned value is converted
        /// to local time. Network or parse failures reach the caller.
        /// </summary>
        public static DateTime NetSaati()
        {
            var myHttpWebRequest = (HttpWebRequest)WebRequest.Create("http://www.microsoft.com");
            var response = myHttpWebRequest.GetResponse();
            string todaysDates = response.Headers["date"];

            return DateTime.ParseExact(todaysDates,
                                       "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
                                       CultureInfo.InvariantCulture.DateTimeFormat,
                                       DateTimeStyles.AssumeUniversal);
        }
        /// <summary>
        /// Downloads this machine's public IP as text from a public echo service; on failure it
        /// returns a Turkish error sentence instead, which callers must not treat as an address.
        /// </summary>
        public static string ExternalOgren()
        {
            try
            {
                return new WebClient().DownloadString("http://icanhazip.com");
            }
            catch (Exception)
            {
                return "Internet Bağlantısı Yok";
            }

        }
        /// <summary>
        /// Parses with the current culture and accepts only values above 0 and at most 9999999;
        /// unparsable text gives false, and so does null, which Convert turns into 0.
        /// </summary>
        public static bool DecimalKontrol(string _Sayi)
        {
            try
            {
                Decimal Donen = Convert.ToDecimal(_Sayi);
                if (Donen <= 0) //sıfırsa yine hata
                {
                    return false;
                }
                if (Donen > 9999999) //çok büyükse 
                {
                    return false;
                }
                else //eksi sayısı değilse
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Works like DecimalKontrol but lets zero pass, so null, which converts to 0, returns
        /// true.
        /// </summary>
        public static bool DecimalKontrolSifirli(string _Sayi)
        {
            try
            {
                Decimal Donen = Convert.ToDecimal(_Sayi);
                if (Donen < 0)
                {
                    return false;
                }
                if (Donen > 9999999) //çok büyükse 
                {
                    return false;
                }
                else //eksi sayısı değilse
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the parsed value when positive and 0 otherwise, with no upper bound, so 0 stands
        /// for zero, negative and unparsable input alike.
        /// </summary>
        public static decimal Decimalle(string _Sayi)
        {
            try
            {
                Decimal Donen = Convert.ToDecimal(_Sayi);
                if (Donen <= 0) //sıfırsa yine hata
                {
                    return 0;
                }
                else //eksi sayısı değilse
                {
                    return Donen;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// True for any value from 0 up to int.MaxValue; null converts to 0 and passes, while text
        /// outside the int range throws and gives false.
        /// </summary>
        public static bool IntKontrol(string _Sayi)
        {
            try
            {
                int Donen = Convert.ToInt32(_Sayi);
                if (Donen < 0)
                {
                    return false;
                }
                else //eksi sayısı değilse
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Computes a mod-10 check digit over the first twelve digits with weights 1 and 3 as in
        /// EAN-13 and returns those twelve digits plus it. For 400638133393, the digits at even
        /// indexes sum to 20 and those at odd indexes to 23, times 3 gives 69, for a total of 89;
        /// rounding up to 90 leaves 1, so the result is 4006381333931.
        /// </summary>
        public static string BarkodOlustur(string BarkodNo)
        {
            try
            {
                // Reparsing and padding to the input's own length keeps leading zeros and rejects
                // non-digits; fewer than twelve digits makes a Substring throw, which is logged
                // and returns "".
                string Barkod = Convert.ToInt64(BarkodNo).ToString("D" + BarkodNo.Length);

                string sola = Barkod.Substring(0, 1);
                string sag = Barkod.Substring(2, 1);
                string orta = Barkod.Substring(4, 1);
                string sag2 = Barkod.Substring(6, 1);
                string sola2 = Barkod.Substring(8, 1);
                string orta2 = Barkod.Substring(10, 1);

                string sola3 = Barkod.Substring(1, 1);
                string orta3 = Barkod.Substring(3, 1);
                string sag3 = Barkod.Substring(5, 1);
                string orta4 = Barkod.Substring(7, 1);
                string sola4 = Barkod.Substring(9, 1);
                string sag4 = Barkod.Substring(11, 1);

                Int32 solasayi = Convert.ToInt32(sola);
                Int32 sagsayi = Convert.ToInt32(sag);
                Int32 ortasayi = Convert.ToInt32(orta);
                Int32 sag2sayi = Convert.ToInt32(sag2);
                Int32 sola2sayi = Convert.ToInt32(sola2);
                Int32 orta2sayi = Convert.ToInt32(orta2);

                Int32 sola3sayi = Convert.ToInt32(sola3);
                Int32 orta3sayi = Convert.ToInt32(orta3);
                Int32 sag3sayi = Convert.ToInt32(sag3);
                Int32 orta4sayi = Convert.ToInt32(orta4);
                Int32 sola4sayi = Convert.ToInt32(sola4);
                Int32 sag4sayi = Convert.ToInt32(sag4);

                int sayi = (sola3sayi + orta3sayi + sag3sayi + orta4sayi + sola4sayi + sag4sayi) * 3;
                int sayi1 = solasayi + sagsayi + ortasayi + sag2sayi + sola2sayi + orta2sayi;
                int toplam = sayi + sayi1;
                // (toplam + 9) / 10 rounds up to whole tens, so a total of 90 gives 0 while 89
                // gives 1.
                int fark = (10 * ((toplam + 9) / 10) - toplam);

                // Digits after the twelfth are dropped, so a full 13-digit code gets its last
                // digit recomputed.
                return BarkodNo.Substring(0, 12) + fark;
            }
            catch (Exception err)
            {
                dbHelper db = new dbHelper();
                Log.Yzdb(db.con(), err, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return "";
            }
        }
        /// <summary>
        /// The stored form of a user's password: a random salt and its PBKDF2 hash, "salt:hash" in
        /// Base64. ParolaDogru checks a typed password against it.
        /// </summary>
        public static string ParolaOzet(string parola)
        {
            // Eight bytes from the cryptographic generator give each password its own salt, so
            // equal passwords are stored differently.
            byte[] tuz = new byte[8];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(tuz);
            }
            return ParolaOzet(parola, tuz);
        }
        private static string ParolaOzet(string parola, byte[] tuz)
        {
            // PBKDF2 with 10000 iterations and this constructor's default SHA-1, taking 20 bytes;
            // changing the iteration count, salt length or output length makes every stored value
            // fail ParolaDogru. A null password is hashed as empty text.
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(parola ?? "", tuz, 10000))
            {
                return Convert.ToBase64String(tuz) + ":" + Convert.ToBase64String(pbkdf2.GetBytes(20));
            }
        }
        public static bool ParolaDogru(string parola, string ozet)
        {
            try
            {
                // Re-hashes the typed password with the salt taken from before the colon and
                // compares the whole "salt:hash" text; a null password is rejected, and a null or
                // malformed stored value throws and yields false.
                return parola != null && ozet == ParolaOzet(parola, Convert.FromBase64String(ozet.Split(':')[0]));
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
