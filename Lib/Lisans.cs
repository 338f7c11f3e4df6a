/*
 * Builds a hardware fingerprint by hashing the motherboard serial, processor ID and fixed-disk
 * serial, each read through WMI with a fixed fallback text. It also caches a company record on
 * disk, serialized to JSON, AES-encrypted and stored as Base64. LokalFirmaKaydet and LokalFirmaOku
 * use EncryptString and DecryptString with the same static Key and IV, which is what lets a saved
 * file be read back.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using RestSharp;
using System.Data.SqlClient;
using Dapper;
using System.Data;
using System.Windows.Forms;

namespace Lib
{
    public class Lisans
    {
        /// <summary>
        /// Single cache path under the user's local application data folder, shared by the save and
        /// read methods.
        /// </summary>
        private static readonly string dosyaYolu = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Velrozo", "firma_cache.dat");

        /// <summary>
        /// GetValidKey sizes these to 32 and 16 bytes: an AES-256 key and one AES block for the IV.
        /// </summary>
        private static readonly byte[] Key = GetValidKey("<AES_KEY_PLACEHOLDER>", 32);
        private static readonly byte[] IV = GetValidKey("<AES_IV_PLACEHOLDER>", 16);

        public static string DonanimKimligiAl()
        {
            // Order of concatenation matters, since any change in order or in one part gives a
            // different hash; the result is also stored in Global.Md5 as a side effect.
            return Global.Md5 = MD5HashOlustur(AnakartSeriNoAl() +IslemciKimlikAl()+HddSeriAl());
        }

        public static string IslemciKimlikAl()
        {
            try
            {
                // WmiDegerOku catches its own errors and returns "Bilinmiyor" when the query fails
                // or finds no object.
                return WmiDegerOku("Win32_Processor", "ProcessorId");
            }
            catch (Exception)
            {
                return "NoCpuNo";
            }
        }

        public static string GetCDiskSerial()
        {
            try
            {
                // Reads the volume serial of drive C:, used by HddSeriAl when a disk reports no
                // usable serial.
                ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"C:\"");
                disk.Get();
                return disk["VolumeSerialNumber"].ToString();
            }
            catch(Exception)
            {
                return "BilinmeyenCNo";
            }
        }
     

        public static string AnakartSeriNoAl()
        {
            try
            {
                string serial = WmiDegerOku("Win32_BaseBoard", "SerialNumber");
                // One known placeholder serial is replaced by a fixed text, then spaces are
                // removed, so "AB 12" becomes "AB12".
                if (serial == "OEM default string inject")
                {
                    serial = "OemDefault";
                }
                serial = serial.Replace(" ", "");
                return serial;
            }
            catch(Exception)
            {
                return "OemDefaultVerdi";
            }
        }

        private static string MacAdresiAl()
        {
            return WmiDegerOku("Win32_NetworkAdapterConfiguration", "MACAddress", "IPEnabled");
        }

        private static string WmiDegerOku(string wmiSinifi, string wmiOzelligi, string kosulOzellik = null)
        {

            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT * FROM " + wmiSinifi))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        // Without a condition, the first object returned is used. With one, only
                        // the first object whose boolean property is true counts; for MacAdresiAl,
                        // that is the first IP-enabled adapter.
                        if (kosulOzellik == null || (obj[kosulOzellik] != null && (bool)obj[kosulOzellik]))
                        {
                            return obj[wmiOzelligi]?.ToString() ?? "Bilinmiyor";
                        }
                    }
                }


            }
            catch
            {

            }


            return "Bilinmiyor";
        }

        public static string HddSeriAl()
        {
            try
            {

                // Limits the search to fixed hard disks that are not attached over USB.
                ManagementObjectSearcher search = new ManagementObjectSearcher("SELECT DeviceID, SerialNumber FROM Win32_DiskDrive WHERE MediaType='Fixed hard disk media' and InterfaceType !='USB'");

                string serial = "";
                // Each pass overwrites serial, so the last disk enumerated wins. A null, empty or
                // shorter-than-3 serial is replaced by the C: volume serial, and if no disk
                // matches, an empty string is returned.
                foreach (ManagementObject disk in search.Get())
                {
                   serial = disk["SerialNumber"]?.ToString();
                    if (!string.IsNullOrEmpty(serial))
                    {
                        if (serial.Length < 3)
                        {
                            serial = GetCDiskSerial();
                        }
                    }
                    else
                    {
                        serial = GetCDiskSerial();
                    }
                }
                return serial.Trim();

            }
            catch (Exception ex)
            {
                Console.WriteLine("Hata: " + ex.Message);
  
            }
            // Reached only when the WMI query throws.
            return "HddNoBulunmadı";

        }


        private static string MD5HashOlustur(string giris)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(giris);
                byte[] hash = md5.ComputeHash(bytes);
                var sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // "X2" writes two uppercase hex digits per byte, so the 16-byte MD5 hash
                    // becomes a 32-character string.
                    sb.Append(b.ToString("X2"));
                }
                return sb.ToString();
            }
        }

        // Firma bilgisini lokale kaydet
        public static void LokalFirmaKaydet(frTalvaDex firma)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(dosyaYolu)); // klasör yoksa oluştur
                string json = JsonConvert.SerializeObject(firma);
                // The file stores Base64 ciphertext, not readable JSON.
                string encrypted =  EncryptString(json);
                File.WriteAllText(dosyaYolu, encrypted);
            }
            catch (Exception ex)
            {
                Console.WriteLine("LokalFirmaKaydet Hata: " + ex.Message);
            }
        }

        // Firma bilgisini lokalden oku
        public static frTalvaDex LokalFirmaOku()
        {
            try
            {
                // Returns null when there is no file or decryption fails. A read or deserialize
                // exception instead returns an empty frTalvaDex, so callers can get two different
                // "no data" results.
                if (!File.Exists(dosyaYolu))
                    return null;

                string encrypted = File.ReadAllText(dosyaYolu);
                string json =  DecryptString(encrypted);

                if (json == null)
                    return null;

                return JsonConvert.DeserializeObject<frTalvaDex>(json);
            }
            catch (Exception)
            {
                return new frTalvaDex();
            }
        }

        // Anahtarı istenen uzunluğa getir
        private static byte[] GetValidKey(string key, int length)
        {
            byte[] k = Encoding.UTF8.GetBytes(key);
            // Truncates longer input or pads it with zero bytes: 20 bytes of text asked for length
            // 32 get 12 zero bytes appended.
            Array.Resize(ref k, length);
            return k;
        }


        // AES ile şifrele
        public static string EncryptString(string plainText)
        {
            // Key and IV are the same on every call, so identical text always gives identical
            // output and DecryptString can reverse it.
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = IV;

                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    using (var sw = new StreamWriter(cs))
                    {
                        sw.Write(plainText);
                    }

                    // The writer and CryptoStream are disposed first so the final padded block is
                    // flushed into ms; calling ToArray inside that using would lose it.
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        // AES ile çözümle
        public static string DecryptString(string cipherText)
        {
            try
            {

                using (Aes aes = Aes.Create())
                {
                    aes.Key = Key;
                    aes.IV = IV;

                    // Invalid Base64, a wrong key or bad padding throws here, and the catch turns
                    // it into null.
                    using (var ms = new MemoryStream(Convert.FromBase64String(cipherText)))
                    using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    using (var sr = new StreamReader(cs))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
            catch
            {
                return null;
            }
        }

 
    }
}
