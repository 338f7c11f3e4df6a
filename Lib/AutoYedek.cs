/*
 * Takes a timestamped SQL Server backup of the connection's database and keeps it as a zip
 * archive. Baslat runs the steps in order: KlasorOlustur makes a new subfolder under a fixed root
 * on drive C, Yedekle writes the .bak file into it, Ziple packs that folder into a sibling .zip,
 * and EskiSil removes the folder and then trims the root through FazlalariSil. Each step catches
 * its own exceptions and reports failure as an empty string, false or a message. Baslat therefore
 * returns the zip path on success and an empty string otherwise.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Data.SqlClient;
using System.Windows.Forms;
using Dapper;

namespace Lib
{
    public class AutoYedek
    {
        /// <summary>
        /// Returns a path shaped like root\yyyy.MM.dd_HH.mm.ss.zip on success; every failing step,
        /// and any exception, ends in an empty string.
        /// </summary>
        public static string Baslat()
        {
            try
            {
                dbHelper dbHelper = new dbHelper();
                Log.YazTxt("Yedek Al Başladı");
                // KlasorOlustur returns an empty string on failure, so nothing is written to the
                // server or disk when the folder could not be made.
                string klasoryolu = KlasorOlustur();
                if (klasoryolu == "")
                {
                    Log.YazTxt("Yedek Yeri Boş Olduğu İçin Geri Dönüldü");
                    return "";
                }

                // A failed backup stops here, before an empty folder is zipped.
                if (Yedekle(klasoryolu, dbHelper.con(90)) != "Yedek Alındı")
                {
                    return "";
                }

                string ziplenenyol = Ziple(klasoryolu);
                if (ziplenenyol == "")
                {
                    Log.YazTxt("Ziplenen Yol Boş Olduğu İçin Geri Dönüldü");
                    return "";
                }

                // Runs only after the zip exists, so the .bak survives inside the archive; the
                // result is not checked, so a failed delete still returns the zip path.
                EskiSil(klasoryolu);
                return ziplenenyol;
            }
            catch (Exception ex)
            {
                Log.YazTxt("Yedekleme Başlat Hata : " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// CreateDirectory does nothing for an existing folder, so the Exists check only skips a
        /// redundant call; any exception turns into an empty string.
        /// </summary>
        public static string KlasorKontrol()
        {
            try
            {
                string yol = "C:\\VelroZoYedek";
                if (System.IO.Directory.Exists("C:\\VelroZoYedek") == false)
                {
                    System.IO.Directory.CreateDirectory(yol);
                }
                return yol;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string KlasorOlustur()
        {
            try
            {
                // Its return value is ignored; a failure to make the root surfaces as an exception
                // from the CreateDirectory call below.
                KlasorKontrol();
                // Second-resolution stamp whose text order matches date order, which
                // FazlalariSil's name sort depends on; two runs within one second get the same
                // folder name.
                string dosyaAdi = DateTime.Now.ToString("yyyy.MM.dd_HH.mm.ss");
                System.IO.Directory.CreateDirectory("C:\\VelroZoYedek\\" + dosyaAdi);
                Log.YazTxt("Klasör Oluşturuldu. Klasör Adı : " + dosyaAdi);
                return "C:\\VelroZoYedek\\" + dosyaAdi;
            }
            catch (Exception ex)
            {
                Log.YazTxt("Klasör Oluşturulurken Hata : " + ex.Message);
                return "";
            }
        }

        private static string Ziple(string dosyaYolu)
        {
            try
            {
                // The archive lands beside the folder, directly in the root; CreateFromDirectory
                // throws if that .zip already exists, which is logged and yields an empty string.
                ZipFile.CreateFromDirectory(dosyaYolu, dosyaYolu + ".zip");
                Log.YazTxt("Klasör Ziplendi");
                return dosyaYolu + ".zip";
            }
            catch (Exception ex)
            {
                Log.YazTxt("Klasör Ziplenirken Hata : " + ex.Message);
                return "";
            }
        }

        private static bool EskiSil(string dosyaYolu)
        {
            try
            {
                System.IO.Directory.Delete(dosyaYolu, true);
                Log.YazTxt("Eski Klasör Silindi");
                // Trimming runs only after the delete succeeded; its own true or false is not
                // checked.
                FazlalariSil();
                return true;
            }
            catch (Exception ex)
            {
                Log.YazTxt("Eski Klasör Silinirken Hata : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Keeps at most 15 files in the backup root, deleting the oldest first; the archive names
        /// are their timestamps, so name order is date order. Folders are not counted.
        /// </summary>
        public static bool FazlalariSil()
        {
            try
            {
                string path = "C:\\VelroZoYedek";
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                // Example with 17 archives: sayi is 17, so i=0 deletes the oldest and the recount
                // gives 16; i=1 deletes the next and gives 15; later passes delete nothing.
                var toDelete = directoryInfo.GetFiles().OrderBy(f => f.Name).ToArray();
                int sayi = toDelete.Length;
                for (int i = 0; i < toDelete.Length; i++)
                {
                    if (sayi > 15)
                    {
                        string dosyaAdi = toDelete[i].Name;
                        System.IO.File.Delete(path + "\\" + dosyaAdi);
                    }
                    // Only the count is read again; the oldest-first list stays as it was.
                    sayi = directoryInfo.GetFiles().Length;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string Yedekle(string yol, SqlConnection con)
        {
            try
            {
                // T-SQL accepts variables for both the database name and the disk path here; the
                // path is resolved by the SQL Server service on its own machine.
                string yedek = "BACKUP DATABASE @db TO DISK = @disk";
                // The file name adds a fresh timestamp, which can differ by a second from the
                // folder's.
                con.Execute(yedek, new { db = con.Database, disk = yol + "\\\\" + con.Database + "_" + DateTime.Now.ToString("yyyy.MM.dd_HH.mm.ss") + ".bak" });

                Log.YazTxt("Dosyaya Yedek Alındı : " + con.Database);
                return "Yedek Alındı";
            }
            catch (Exception ex)
            {
                // Any text other than "Yedek Alındı" counts as failure in Baslat, so these
                // messages only reach other callers.
                if (ex.Message.Contains("Cannot open backup device"))
                {
                    Log.YazTxt("Hata : " + ex.Message.ToString());
                    return "Lütfen farklı bir lokasyon seçip tekrar deneyiniz!";
                }
                Log.YazTxt("Hata : " + ex.Message.ToString());
                return "Bir hata oluştu : " + ex.Message.ToString();
            }
        }
    }
}
