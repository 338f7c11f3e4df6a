/*
 * Holds process-wide settings as static auto-properties of Ayar, so every reader shares one copy
 * and sees an assignment at once. There is no instance state and no initializer, so each bool
 * starts false, each string null and each int 0 until something assigns it.
 */
namespace Lib
{
    public class Ayar
    {
        /// <summary>
        /// Null until assigned; readers that concatenate or compare it must allow for null.
        /// </summary>
        public static string FirmaAdi { get; set; }
        public static bool YazdirmadanOnceOnizle { get; set; }
        public static bool SatisOtomatikYazdir { get; set; }
        public static bool Dokunmatik { get; set; }
        public static bool MusteriEkran { get; set; }
        public static bool SaticiSor { get; set; }
        /// <summary>
        /// Read by Sunucu.AktarimBaslat: when false the upload sends only priced, in-stock products
        /// with a size cap; when true it sends the UrunlerStokFnc list without those filters.
        /// </summary>
        public static bool RestoranModu { get; set; }
        public static bool YazdirmaServisi { get; set; }
        public static bool MasaSatisUrunDoldur { get; set; }
        public static bool SolMenuGizle { get; set; }
        public static bool CokluPc { get; set; }
        public static bool MutfakFisiKullanma { get; set; }
        public static string TeraziPort { get; set; }
        public static string TeraziModel { get; set; }
        public static string HuginTcpPort { get; set; }
        public static string HuginSeriNo { get; set; }
        public static string HuginIpNumarasi { get; set; }
        public static bool Hugin { get; set; }
        public static bool FiyatGosterPenceresi { get; set; }
        public static bool AlinanParaSor { get; set; }
        public static string GirisArkaPlan { get; set; }
        public static string LoginKonum { get; set; }
        public static bool SatisSonrasiCekmece { get; set; }
        public static string SatirLedPort { get; set; }
        public static string CekmecePort { get; set; }
        public static string Bolge { get; set; }
        public static bool IsimlerBuyuk { get; set; }
        public static bool CikistaYedekAlSor { get; set; }
        public static bool Ticari1Aktif { get; set; }
        public static string Ticari1apiKey { get; set; }
        public static string Ticari1SecretKey { get; set; }
        public static string Ticari1MusteriId { get; set; }
        public static string FirmaVergiNo { get; set; }
        public static bool SubeIslemleri { get; set; }
        public static bool UrunleriGruplama { get; set; }
        public static bool KaliciFiyat { get; set; }
        /// <summary>
        /// An int, so it starts at 0 rather than null; this property alone cannot distinguish an
        /// unset value from a real 0.
        /// </summary>
        public static int SubeId { get; set; }
        public static string LoginLogo { get; set; }
        public static bool MasaSatisFiyat2 { get; set; }
        public static bool Inpos { get; set; }
        public static string InposSeriNo { get; set; }
        public static string InposPcIp { get; set; }
        public static string InposPort { get; set; }
        public static string SifreMiktarDusur { get; set; }
        public static string SifreFisSil { get; set; }
        public static bool Pavo { get; set; }
        public static string PavoSeriNo { get; set; }
        public static string PavoIp { get; set; }
        /// <summary>
        /// Also an int defaulting to 0 until assigned.
        /// </summary>
        public static int PanelSagBoyut { get; set; }
        public static bool Maxijet { get; set; }
        public static string MaxijetKullaniciAdi { get; set; }
        public static string MaxijetSifre { get; set; }
        public static string MaxijetStoreId { get; set; }
    }
}
