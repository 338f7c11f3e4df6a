/*
 * Process-wide static state for the whole program: connection settings that dbHelper.con fills and
 * reads, the logged-in user, the selected firm, sale amounts and assorted flags. Values persist
 * for the life of the process until something overwrites them.
 */
using System;

namespace Lib
{
    public class Global
    {
        public static frKullanici AktifKullanici;
        public static string Md5;

        public static int AktifSalonId { get; set; }
        public static string DataVersiyon { get; set; }
        public static decimal LocalVersiyon { get; set; }
        /// <summary>
        /// InitialCatalog through IntegratedSecurity are set by dbHelper.con from the registry the
        /// first time it runs with DataSource null, and reused on later calls.
        /// </summary>
        public static string InitialCatalog;
        public static string DataSource;
        public static string UserID;
        public static string Password;
        public static string SecilenCariAdi;
        public static bool IntegratedSecurity;
        /// <summary>
        /// Holds the last connection string dbHelper.con built, password included.
        /// </summary>
        public static string DataConnection;
        public static int AktifKullaniciId;
        public static int GridSecilenId;
        public static string PcAdi;
        public static string LocalIp;
        public static decimal AlinanPara;

        public static string Neredeyim = "";
        public static bool InposBagli = false;
        public static frTalvaDex Firma = null;
        public static decimal Alinan = 0;
        public static decimal Kalan = 0;
        public static bool GirisHata = false;
        public static bool CariEklendi = false;
        public static decimal ParaUstuAlinan = 0;

        /// <summary>
        /// These lowercase fields are separate from InitialCatalog, DataSource, UserID and Password
        /// above; dbHelper.con does not read them.
        /// </summary>
        public static String catalog = "";
        public static String datasource = "";
        public static String userId = "";
        public static String pass = "";

        public static int SaticiId = 0;
        public static bool IadeOnayAlındı = false;

        /// <summary>
        /// Row model with quantity, prices, amounts and paid or printed flags with their times; it
        /// has no behaviour of its own.
        /// </summary>
        public class Doldur
        {
            public int sira { get; set; }
            public int Id { get; set; }
            public int UrunId { get; set; }
            public string UrunAd { get; set; }
            public decimal Miktar { get; set; }
            public decimal Fiyat { get; set; }
            public decimal Fiyat2Tutar { get; set; }
            public decimal Tutar { get; set; }
            public decimal IlaveliTutar { get; set; }
            public string MiktarStr { get; set; }
            public string BarkodNo { get; set; }
            public frUrun _Urun { get; set; }
            public bool Odendi { get; set; }
            public DateTime OdendiTarih { get; set; }
            public Boolean Yazdirildi { get; set; }
            public DateTime YazdirildiTarih { get; set; }
        }
    }
}
