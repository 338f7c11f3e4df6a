/*
 * Stores the program's settings as string values in the current user's registry under Software\Bs
 * and its SQL, Yazici and Dizayn subkeys, plus two MCI values under the local machine's SYSTEM
 * hive, and converts them back to bools, ints, decimals and strings. When a reader finds the key
 * path missing, it logs, recreates the entry empty through the matching writer and returns an
 * empty or zero default, so later reads find the key. Flags are stored as "1" or "0". TopluOku
 * copies most settings into Ayar in one pass, and the static fields at the end are read once, at
 * type initialisation.
 */
using Microsoft.Win32;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace Lib
{
    public class Reg
    {
        /// <summary>
        /// Returns true only for a value that converts to 1. An absent value converts to 0 and
        /// gives false without an exception; a missing key path or non-numeric text throws, is
        /// logged, and also gives false, so an unset flag and a failed read look the same to the
        /// caller.
        /// </summary>
        public static bool OkuAyar(string anahtar)
        {
            try
            {
                int deger = Convert.ToInt32(Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("Bs").GetValue(anahtar));

                if (deger == 1)
                    return true;

                else
                    return false;
            }
            catch (Exception hata)
            {
                Log.YazTxt("Reg OkuAyar - " + hata.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns the interval in milliseconds, with the stored minutes kept between 5 and 60: 15
        /// gives 15 × 60,000 = 900,000, while 90 is replaced by 30, written back, and gives
        /// 1,800,000.
        /// </summary>
        public static int MobilSureOgren()
        {
            try
            {
                // Oku returns an empty string for an unset value and Convert.ToInt32 rejects it,
                // so on a fresh profile the catch block stores "30" and returns the same 30
                // minutes.
                int dakika = Convert.ToInt32(Oku("MobilSure"));

                if (dakika > 60 || dakika < 5)
                {
                    Kaydet("MobilSure", "30");
                    dakika = 30;
                }
                return Convert.ToInt32(ConvertMinutesToMilliseconds(dakika));
            }
            catch (Exception ex)
            {
                Kaydet("MobilSure", "30");
                return 30 * 60 * 1000;
            }
        }

        /// <summary>
        /// Repeats the caller's 5 to 60 clamp; whole minutes give a whole double, so the caller's
        /// Convert.ToInt32 loses nothing.
        /// </summary>
        private static double ConvertMinutesToMilliseconds(int minutes)
        {
            try
            {
                if (minutes > 60 || minutes < 5)
                {
                    Kaydet("MobilSure", "30");
                    minutes = 30;
                }

                TimeSpan time = TimeSpan.FromMinutes(minutes);
                return time.TotalMilliseconds;
            }
            catch (Exception ex)
            {
                return 60 * 30 * 1000;
            }

        }

        /// <summary>
        /// Writes the "1" or "0" form that OkuAyar reads back as true or false.
        /// </summary>
        public static bool KaydetAyar(string anahtar, bool aktifPasif)
        {
            return Kaydet(anahtar, aktifPasif ? "1" : "0");
        }

        /// <summary>
        /// Convert.ToString turns an absent value into an empty string, so only a missing key path
        /// reaches the catch block, which creates the path with an empty value before returning an
        /// empty string.
        /// </summary>
        public static string OkuSQL(string anahtar)
        {
            try
            {
                return Convert.ToString(Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("Bs").OpenSubKey("SQL").GetValue(anahtar));
            }
            catch (Exception hata)
            {
                Log.YazTxt("Reg OkuSQL - " + hata.Message.ToString());
                Registry.CurrentUser.CreateSubKey("Software").CreateSubKey("Bs").CreateSubKey("SQL").SetValue(anahtar, "");
                return "";
            }
        }

        /// <summary>
        /// Same test as OkuAyar, applied to the SQL subkey, but failures are neither logged nor
        /// recreated.
        /// </summary>
        public static bool OkuSqlAyar(string anahtar)
        {
            try
            {
                int deger = Convert.ToInt32(Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("Bs").OpenSubKey("SQL").GetValue(anahtar));

                if (deger == 1)
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Parses in the current culture, the same culture VersiyonKaydet writes with; an empty or
        /// unparsable value stores "0" and returns 0.
        /// </summary>
        public static decimal VersiyonOgren()
        {
            try
            {
                return Convert.ToDecimal(Oku("Versiyon"));
            }
            catch (Exception hata)
            {
                Kaydet("Versiyon", "0");
                return 0;
            }
        }
        public static bool VersiyonKaydet(decimal Ver)
        {
            try
            {
                Kaydet("Versiyon", Ver.ToString());
                return true;
            }
            catch (Exception hata)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first name in the InstalledInstances list, or the sentinel "yok". The 64-bit
        /// registry view is tried before the process's default view, so a 32-bit process also finds
        /// instances registered for 64-bit; a value that is not a string array fails the cast and
        /// gives "yok" through the catch block.
        /// </summary>
        public static string SqlVarmi()
        {
            try
            {
                string[] value = (string[])RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server")?.GetValue("InstalledInstances");
                if (value != null && value.Count() > 0)
                    return value.FirstOrDefault();

                string[] valueVisual = (string[])Registry.LocalMachine.OpenSubKey("SOFTWARE")?.OpenSubKey("Microsoft")?.OpenSubKey("Microsoft SQL Server")?.GetValue("InstalledInstances");
                if (valueVisual != null && valueVisual.Count() > 0)
                    return valueVisual.FirstOrDefault();

                // A missing value becomes an empty string here, and the method returns "yok".
                string kf = Convert.ToString(Registry.LocalMachine.OpenSubKey("SOFTWARE")?.OpenSubKey("Microsoft")?.OpenSubKey("Microsoft SQL Server")?.GetValue("InstalledInstances"));
                if (!string.IsNullOrEmpty(kf))
                    return kf;
                else
                    return "yok";
            }
            catch (Exception hata)
            {
                Log.YazTxt("Reg SqlVarmi - " + hata.Message.ToString());
                return "yok";
            }
        }
        /// <summary>
        /// Writing under the local machine's SYSTEM hive usually needs administrator rights; any
        /// failure returns false without logging.
        /// </summary>
        public static bool AnahtarKaydet(string Anahtar)
        {
            try
            {
                Registry.LocalMachine.CreateSubKey("SYSTEM").CreateSubKey("WPS").CreateSubKey("8DEC0AF1-0341-4b93-85CD-72606C2DF94C-7P-1").SetValue("MCI", Anahtar);
                return true;
            }
            catch (Exception hata)
            {
                return false;
            }
        }
        /// <summary>
        /// Reads what AnahtarKaydet wrote; a missing key path is created with an empty value and an
        /// empty string is returned.
        /// </summary>
        public static string AnahtarOku()
        {
            try
            {
                return Convert.ToString(Registry.LocalMachine.OpenSubKey("SYSTEM").OpenSubKey("WPS").OpenSubKey("8DEC0AF1-0341-4b93-85CD-72606C2DF94C-7P-1").GetValue("MCI"));
            }
            catch (Exception hata)
            {
                hata.Message.ToString();
                Registry.LocalMachine.CreateSubKey("SYSTEM").CreateSubKey("WPS").CreateSubKey("8DEC0AF1-0341-4b93-85CD-72606C2DF94C-7P-1").SetValue("MCI", "");
                return "";
            }
        }
        /// <summary>
        /// Undoes KodKaydet by removing its three marker strings. The middle marker is removed
        /// before the end marker because the end marker is its prefix; in the other order, the
        /// middle marker would leave its last three characters, 36S, inside the code.
        /// </summary>
        public static string KodOku()
        {
            try
            {
                return Convert.ToString(Registry.LocalMachine.OpenSubKey("SYSTEM").OpenSubKey("WPS").OpenSubKey("8DEC0AF1-0341-4b93-85CD-72606C2DF94C-7P-14").GetValue("MCI")).Replace("H2UC2BI", "").Replace("C498UC2BL136S", "").Replace("C498UC2BL1", "");
            }
            catch (Exception hata)
            {
                hata.Message.ToString();
                Registry.LocalMachine.CreateSubKey("SYSTEM").CreateSubKey("WPS").CreateSubKey("8DEC0AF1-0341-4b93-85CD-72606C2DF94C-7P-14").SetValue("MCI", "");
                return "";
            }
        }
        /// <summary>
        /// Splits the code after its third character and wraps both parts in markers: "ABCDEF" is
        /// stored as first marker + "ABC" + middle marker + "DEF" + end marker. A null code or one
        /// shorter than three characters throws and returns false without writing.
        /// </summary>
        public static bool KodKaydet(string Kod)
        {
            try
            {
                string baslangic = Kod.Substring(0, 3);
                string son = Kod.Substring(3);
                Kod = "H2UC2BI" + baslangic + "C498UC2BL136S" + son + "C498UC2BL1";
                Registry.LocalMachine.CreateSubKey("SYSTEM").CreateSubKey("WPS").CreateSubKey("8DEC0AF1-0341-4b93-85CD-72606C2DF94C-7P-14").SetValue("MCI", Kod);
                return true;
            }
            catch (Exception hata)
            {
                return false;
            }
        }
        /// <summary>
        /// Same read-or-recreate pattern as Oku, under the Yazici subkey.
        /// </summary>
        public static string OkuYazici(string anahtar)
        {
            try
            {
                return Convert.ToString(Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("Bs").OpenSubKey("Yazici").GetValue(anahtar));
            }
            catch (Exception hata)
            {
                Log.YazTxt("Reg OkuYazici - " + hata.Message.ToString());
                KaydetYazici(anahtar, "");
                return "";
            }
        }
        /// <summary>
        /// Same pattern under the Dizayn subkey.
        /// </summary>
        public static string OkuDizayn(string anahtar)
        {
            try
            {
                return Convert.ToString(Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("Bs").OpenSubKey("Dizayn").GetValue(anahtar));
            }
            catch (Exception hata)
            {
                Log.YazTxt("Reg OkuDizayn - " + hata.Message.ToString());
                KaydetDizayn(anahtar, "");
                return "";
            }
        }
        /// <summary>
        /// Reader for Software\Bs used by most of the other methods. For DusMik and DusFis two
        /// fixed padding strings are removed from the text before it is returned. On failure the
        /// value is recreated empty through Kaydet, which also creates Software\Bs itself.
        /// </summary>
        public static string Oku(string anahtar)
        {
            try
            {
                string donen = Convert.ToString(Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("Bs").GetValue(anahtar));
                if (anahtar == "DusMik" || anahtar == "DusFis")
                {
                    donen = donen.Replace("00303", "").Replace("30004", "");

                }
                return donen;
            }
            catch (Exception hata)
            {
                Log.YazTxt("Reg Oku - " + hata.Message.ToString());
                Kaydet(anahtar, "");
                return "";
            }
        }
        /// <summary>
        /// An absent value converts to 0. Non-numeric text, including the empty string this method
        /// writes on failure, throws and returns 0, so the value stays 0 until a number is stored.
        /// </summary>
        public static int OkuInit(string anahtar)
        {
            try
            {
                return Convert.ToInt32(Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("Bs").GetValue(anahtar));
            }
            catch (Exception hata)
            {
                Kaydet(anahtar, "");
                return 0;
            }
        }
        /// <summary>
        /// CreateSubKey opens the path if it exists and creates it otherwise, so repeated calls
        /// overwrite the value.
        /// </summary>
        public static bool SqlKaydet(string anahtar, string deger)
        {
            try
            {
                Registry.CurrentUser.CreateSubKey("Software").CreateSubKey("Bs").CreateSubKey("SQL").SetValue(anahtar, deger);

                return true;
            }
            catch (Exception hata)
            {
                Log.YazTxt("Reg SqlKaydet - " + hata.Message.ToString());
                return false;
            }
        }

        public static bool KlasorKaydet(string klasorAdi, string anahtar, string deger)
        {
            try
            {
                Registry.CurrentUser.CreateSubKey("Software").CreateSubKey("Bs").CreateSubKey(klasorAdi).SetValue(anahtar, deger);
                return true;
            }
            catch (Exception hata)
            {
                Log.YazTxt("Reg KlasorKaydet - " + hata.Message.ToString());
                return false;
            }
        }
        /// <summary>
        /// Every value, flags and numbers included, is stored as a string; the readers convert it
        /// back.
        /// </summary>
        public static bool Kaydet(string anahtar, string deger)
        {
            try
            {
                Registry.CurrentUser.CreateSubKey("Software").CreateSubKey("Bs").SetValue(anahtar, deger);

                return true;
            }
            catch (Exception hata)
            {
                Log.YazTxt("Reg Kaydet - " + hata.Message.ToString());
                return false;
            }
        }
        public static bool KaydetYazici(string anahtar, string deger)
        {
            try
            {
                Registry.CurrentUser.CreateSubKey("Software").CreateSubKey("Bs").CreateSubKey("Yazici").SetValue(anahtar, deger);

                return true;
            }
            catch (Exception hata)
            {
                Log.YazTxt("Reg KaydetYazici - " + hata.Message.ToString());
                return false;
            }
        }
        public static bool KaydetDizayn(string anahtar, string deger)
        {
            try
            {
                Registry.CurrentUser.CreateSubKey("Software").CreateSubKey("Bs").CreateSubKey("Dizayn").SetValue(anahtar, deger);

                return true;
            }
            catch (Exception hata)
            {
                Log.YazTxt("Reg KaydetDizayn - " + hata.Message.ToString());
                return false;
            }
        }
        /// <summary>
        /// Each reader catches its own failures, so a missing value gives an empty string or false
        /// and loading carries on; the catch block logs to the database only for failures outside
        /// them. LoginLogo and GirisArkaPlan both come from the GirisArkaPlan value.
        /// </summary>
        public static bool TopluOku()
        {
            dbHelper db = new dbHelper();
            try
            {
                Ayar.FirmaAdi = Oku("FirmaAdi");
                Ayar.RestoranModu = OkuAyar("RestoranModu");
                Ayar.YazdirmaServisi = OkuAyar("YazdirmaServisi");
                Ayar.MutfakFisiKullanma = OkuAyar("MutfakFisiKullanma");
                Ayar.MasaSatisFiyat2 = OkuAyar("MasaSatisFiyat2");
                Ayar.MasaSatisUrunDoldur = OkuAyar("MasaSatisUrun");
                Ayar.SolMenuGizle = OkuAyar("SolMenuGizle");
                Ayar.CokluPc = OkuAyar("CokluPc");
                Ayar.YazdirmadanOnceOnizle = OkuAyar("YazdirmadanOnceOnizle");
                Ayar.SatisOtomatikYazdir = OkuAyar("SatisOtomatikYazdir");
                Ayar.Dokunmatik = OkuAyar("Dokunmatik");
                Ayar.Hugin = OkuAyar("Hugin");
                Ayar.MusteriEkran = OkuAyar("MusteriEkran");
                Ayar.TeraziModel = Oku("TeraziModel");
                Ayar.TeraziPort = Oku("TeraziPort");
                Ayar.HuginTcpPort = Oku("HuginTcpPort");
                Ayar.HuginIpNumarasi = Oku("HuginIpNumarası");
                Ayar.HuginSeriNo = Oku("HuginSeriNo");
                Ayar.FiyatGosterPenceresi = OkuAyar("FiyatGosterPenceresi");
                Ayar.AlinanParaSor = OkuAyar("AlinanParaSor");
                Ayar.GirisArkaPlan = Oku("GirisArkaPlan");
                Ayar.LoginKonum = Oku("LoginKonum");
                Ayar.SatisSonrasiCekmece = OkuAyar("SatisSonrasiCekmece");
                Ayar.SatirLedPort = Oku("8SatirLedPort");
                Ayar.SaticiSor = OkuAyar("SaticiSor");
                Ayar.IsimlerBuyuk = OkuAyar("IsimlerBuyuk");
                Ayar.Bolge = Oku("Bolge");
                Ayar.Ticari1Aktif = OkuAyar("Ticari1Aktif");
                Ayar.Ticari1apiKey = Oku("Ticari1ApiKey");
                Ayar.Ticari1SecretKey = Oku("Ticari1SecretKey");
                Ayar.Ticari1MusteriId = Oku("Ticari1MusteriId");
                Ayar.FirmaVergiNo = Oku("FirmaVergiNo");
                Ayar.UrunleriGruplama = OkuAyar("UrunleriGruplama");
                Ayar.KaliciFiyat = OkuAyar("KaliciFiyat");
                Ayar.Inpos = OkuAyar("Inpos");
                Ayar.InposPort = Oku("InposPort");
                Ayar.InposPcIp = Oku("InposPcIp");
                Ayar.InposSeriNo = Oku("InposSeriNo");
                Ayar.LoginLogo = Oku("GirisArkaPlan");
                Ayar.Pavo = OkuAyar("Pavo");
                Ayar.PavoSeriNo = Oku("PavoSeriNo");
                Ayar.PavoIp = Oku("PavoIp");
                Ayar.PanelSagBoyut = OkuInit("PanelSagBoyut");
                Ayar.Maxijet = OkuAyar("Maxijet");
                Ayar.MaxijetKullaniciAdi = Oku("MaxijetKullaniciAdi");
                Ayar.MaxijetSifre = Oku("MaxijetSifre");
                Ayar.MaxijetStoreId = Oku("MaxijetStoreId");
                // These go through Oku's special case, so Ayar receives the text without its
                // padding.
                Ayar.SifreMiktarDusur = Oku("DusMik");
                Ayar.SifreFisSil = Oku("DusFis");

                // An empty LED port is stored as "YOK" and read back, so Ayar and the registry
                // agree; CekmecePort below follows the same pattern.
                if (Ayar.SatirLedPort == "")
                {
                    Kaydet("8SatirLedPort", "YOK");
                    Ayar.SatirLedPort = Oku("8SatirLedPort");
                }
                Ayar.CekmecePort = Oku("CekmecePort");
                if (Ayar.CekmecePort == "")
                {
                    Kaydet("CekmecePort", "YOK");
                    Ayar.CekmecePort = Oku("CekmecePort");
                }             
                return true;
            }
            catch (Exception hata)
            {
                Log.Yzdb(db.con(90), hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return false;
            }
        }
        /// <summary>
        /// Static initialisers run once, at or before the first access to a static field of Reg, so
        /// these connection values reflect the registry at that moment and later SqlKaydet calls do
        /// not update them. Missing entries are created empty through OkuSQL.
        /// </summary>
        public static string sqlsunucu = OkuSQL("SQLServer");
        public static string sqlkullanici = OkuSQL("SQLUser");
        public static string sqlparola = OkuSQL("SQLPass");
        public static string sqldata = OkuSQL("SQLData");
        /// <summary>
        /// Captured once, in the same way as the connection values above.
        /// </summary>
        public static bool ayarSor = OkuAyar("AyarlarYapildi");
    }
}
