/*
 * Declares plain data classes made only of auto-properties, with no logic, plus the fisTipi enum.
 * Most of them derive from Entity and so share its Id and Aktif; ZRapor, UrunSatisMobil,
 * UrunSatisGroup, ApiResult and Sepet do not. Records point at each other through int properties
 * that the example fills with ids returned by the Ekle methods, such as KategoriId and FisId. Some
 * also hold the related objects themselves, such as frMasa.MasaFisi, frFis.Detaylar and
 * frFisDetay.Ilaveler. No list is created here, so each list stays null until it is set, and an
 * unset DateTime holds DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace Lib
{
    /// <summary>
    /// Base of every fr class. Id and Aktif are the only members shared through it, so code that
    /// takes any Entity can read just these two.
    /// </summary>
    public class Entity
    {
        /// <summary>
        /// Zero until it is assigned. The example assigns the int that Ekle.Fis returns to the
        /// receipt's Id before it passes that receipt to Ekle.FisDetay and Ekle.FisKapat.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Defaults to false, so a record built without setting it is inactive in this object. The
        /// example sets Aktif = true on both products, both receipts and all four receipt lines it
        /// builds, but not on its payment.
        /// </summary>
        public bool Aktif { get; set; }
    }
    /// <summary>
    /// The example does not pass this class to Ekle.Kullanici; it passes separate arguments and
    /// gets back only the new int id.
    /// </summary>
    public class frKullanici : Entity
    {
        public string Ad { get; set; }
        public string Parola { get; set; }
        public int Tip { get; set; }
        public int PrimYuzde { get; set; }
        public string AcilisEkran { get; set; }
        public int Ver { get; set; }
    }
    public class frKategori : Entity
    {
        public string Ad { get; set; }
        public int SiraNo { get; set; }
    }
    /// <summary>
    /// The example fills Ad, Aktif, Dokunmatik, KategoriId, AlisFiyat, SatisFiyat, KdvOrani and
    /// Barkod and passes the whole object to Ekle.Urun, which returns the new int id.
    /// </summary>
    public class frUrun : Entity
    {
        public string Ad { get; set; }
        public int KategoriId { get; set; }
        /// <summary>
        /// A string kept beside the int KategoriId. The example sets only KategoriId, so this stays
        /// null in the object it passes in.
        /// </summary>
        public string Kategori { get; set; }
        public bool Dokunmatik { get; set; }
        public bool Tartim { get; set; }
        public decimal AlisFiyat { get; set; }
        public decimal SatisFiyat { get; set; }
        public decimal SatisFiyat2 { get; set; }
        /// <summary>
        /// The example fills this from Bilgi.MaxBarkod(con, false), called once before each product
        /// is added, so each product is given the value current at that moment.
        /// </summary>
        public string Barkod { get; set; }
        public int KdvOrani { get; set; }
        public int PluNo { get; set; }
        public int Minimal { get; set; }
        public int SiraNo { get; set; }
        public int YaziciId { get; set; }
        public bool Qr { get; set; }
        public string Aciklama { get; set; }
        public int CariId { get; set; }
        /// <summary>
        /// A decimal, so fractional quantities fit. The example reads it from the object
        /// Bilgi.UrunStoklu returns and prints it with the format 0.##, so 98 prints as 98 and 97.5
        /// prints as 97.5.
        /// </summary>
        public decimal Stok { get; set; }
        public decimal AlisToplam { get; set; }
        public decimal SatisToplam { get; set; }
    }
    public class frCari : Entity
    {
        public string Ad { get; set; }
        public int Tip { get; set; }
        public string Telefon { get; set; }
        public string Tel1 { get; set; }
        public string Adres { get; set; }
        public string Yetkili { get; set; }
        public string VDaire { get; set; }
        public string VNo { get; set; }
        public string Il { get; set; }
        public string Ilce { get; set; }
        public decimal Borc { get; set; }
        public decimal Alacak { get; set; }
        public decimal Hesap { get; set; }
        /// <summary>
        /// Null until set, because no list is created here.
        /// </summary>
        public List<frFisDetay> Ekstre { get; set; }
    }
    public class frDepo : Entity
    {
        public string Ad { get; set; }
    }
    public class frSalon : Entity
    {
        public string Ad { get; set; }
        public int SiraNo { get; set; }
    }
    public class frMasa : Entity
    {
        public string Ad { get; set; }
        public int SalonId { get; set; }
        public int SiraNo { get; set; }
        /// <summary>
        /// An int id kept beside the MasaFisi object. Nothing in these classes keeps this value
        /// equal to MasaFisi.Id.
        /// </summary>
        public int _FisId { get; set; }
        public int KullaniciId { get; set; }
        public frFis MasaFisi { get; set; }
    }
    /// <summary>
    /// The kind of receipt is the int Tip, which the example sets from fisTipi: FaturaGiris for the
    /// stock entry and MasaSatis for the table sale. Both set KaynakId from Enums.Depo.Kasa, and
    /// only the table sale sets MasaId.
    /// </summary>
    public class frFis : Entity
    {
        public int KullaniciId { get; set; }
        public int CariId { get; set; }
        public int Tip { get; set; }
        public string Aciklama { get; set; }
        public string FaturaNo { get; set; }
        public decimal AlinanPara { get; set; }
        /// <summary>
        /// The example sets this on the stock entry but not on the table receipt, so that object
        /// carries DateTime.MinValue here when it is passed to Ekle.Fis.
        /// </summary>
        public DateTime Tarih { get; set; }
        public int KaynakId { get; set; }
        public int HedefId { get; set; }
        public int MasaId { get; set; }
        public DateTime AcilisTarih { get; set; }
        public int PaketciId { get; set; }
        public bool Yazarkasa { get; set; }
        public DateTime SilinmeTarihi { get; set; }
        public string SilinmeAciklama { get; set; }
        public string Ad { get; set; }
        public string Cari { get; set; }
        public string Kullanici { get; set; }
        public string Saat { get; set; }
        public decimal Borc { get; set; }
        public decimal Alacak { get; set; }
        public decimal Tutar { get; set; }
        public decimal IlavelerTutar { get; set; }
        public decimal IlaveliTutar { get; set; }
        public decimal IskontoTutar { get; set; }
        public decimal OdenenTutar { get; set; }
        /// <summary>
        /// The example reads this from the receipt that Bilgi.Fis returns and pays exactly that
        /// amount as one cash payment before calling Ekle.FisKapat.
        /// </summary>
        public decimal KalanTutar { get; set; }
        /// <summary>
        /// Null until set, like Odemeler below, because neither list is created here.
        /// </summary>
        public List<frFisDetay> Detaylar { get; set; }
        public List<frOdeme> Odemeler { get; set; }
    }
    /// <summary>
    /// The example builds each line with FisId, UrunId, Miktar and Fiyat set, and passes the parent
    /// frFis as the second argument of Ekle.FisDetay.
    /// </summary>
    public class frFisDetay : Entity
    {
        public int FisId { get; set; }
        public DateTime Tarih { get; set; }
        public int UrunId { get; set; }
        public decimal Fiyat { get; set; }
        /// <summary>
        /// A decimal here, while Sepet.Miktar is an int. Copying a cart quantity into this property
        /// widens it implicitly, and copying back needs an explicit cast that drops any fraction.
        /// </summary>
        public decimal Miktar { get; set; }
        public int CariId { get; set; }
        public int KdvYuzde { get; set; }
        public bool Odendi { get; set; }
        public DateTime OdendiTarih { get; set; }
        public decimal YazdirildiMiktar { get; set; }
        public DateTime YazdirildiTarih { get; set; }
        public decimal KaydedildiMiktar { get; set; }
        public int KullaniciId { get; set; }
        public bool YazdirmaServisi { get; set; }
        public int SaticiId { get; set; }
        public bool Ikram { get; set; }
        public string UrunAd { get; set; }
        public bool Tartim { get; set; }
        public int Tip { get; set; }
        public decimal AlisFiyat { get; set; }
        public decimal Tutar { get; set; }
        public decimal IlaveTutar { get; set; }
        public decimal IlaveliTutar { get; set; }
        public int KaynakId { get; set; }
        public int HedefId { get; set; }
        public int MasaId { get; set; }
        public int YaziciId { get; set; }
        public decimal YazdirilacakMiktar { get; set; }
        public int OdemeTipi { get; set; }
        public string CariAd { get; set; }
        public string Satici { get; set; }
        public string Saat { get; set; }
        /// <summary>
        /// Strings kept beside the decimal Fiyat and Tutar. Nothing here derives one from the
        /// other, so they can disagree.
        /// </summary>
        public string StrFiyat { get; set; }
        public string strTutar { get; set; }
        public string IslemTipi { get; set; }
        public int SafDeger { get; set; }
        public decimal Stok { get; set; }
        public List<frFisDetayIlave> Ilaveler { get; set; }
    }
    public class frFisDetayIlave : Entity
    {
        public int FisId { get; set; }
        public int FisDetayId { get; set; }
        public int IlaveId { get; set; }
        public decimal Fiyat { get; set; }
        public string Ad { get; set; }
    }
    public class frFisDetayHareket : Entity
    {
        public int FisDetayId { get; set; }
        public DateTime Tarih { get; set; }
        public decimal EskiMiktar { get; set; }
        public decimal YeniMiktar { get; set; }
        public bool Kaydedildi { get; set; }
        public bool Yazdirildi { get; set; }
        public string Bilgi { get; set; }
        public int FisId { get; set; }
        public decimal Fiyat { get; set; }
        public string UrunAd { get; set; }
        public string MasaNo { get; set; }
    }
    public class frOdeme : Entity
    {
        public int FisId { get; set; }
        public int FisDetayId { get; set; }
        /// <summary>
        /// In the example this equals the KalanTutar read back from Bilgi.Fis, with OdemeTipiId set
        /// from Enums.OdemeTipi.Nakit.
        /// </summary>
        public decimal Tutar { get; set; }
        public int CariId { get; set; }
        public DateTime Tarih { get; set; }
        public int OdemeTipiId { get; set; }
        public int Tip { get; set; }
        public int KullaniciId { get; set; }
    }
    public class frIlave : Entity
    {
        public int UrunId { get; set; }
        public string Ad { get; set; }
        public decimal Fiyat { get; set; }
    }
    public class frYazici : Entity
    {
        public string Ad { get; set; }
        public string Yol { get; set; }
    }
    public class frYetki : Entity
    {
        public string Ad { get; set; }
        public int KullaniciId { get; set; }
        public bool Durum { get; set; }
    }
    public class frLog : Entity
    {
        public string Detay { get; set; }
        public string Form { get; set; }
        public DateTime Tarih { get; set; }
        /// <summary>
        /// An int here, unlike the string Kullanici of frFis and frSatisLog.
        /// </summary>
        public int Kullanici { get; set; }
        public string Islem { get; set; }
        public string Exc { get; set; }
        public string LocalIp { get; set; }
        public bool Gon { get; set; }
    }
    public class frBilgi : Entity
    {
        public DateTime SonVtIslem { get; set; }
    }
    public class frGorev : Entity
    {
        public string Gorev { get; set; }
        public bool Yapildi { get; set; }
        public bool Surekli { get; set; }
        public int FirmaId { get; set; }
    }
    public class frSatisLog : Entity
    {
        public string Kullanici { get; set; }
        public string Urun { get; set; }
        public DateTime Tarih { get; set; }
        public string Aciklama { get; set; }
        public decimal EskiMiktar { get; set; }
        public decimal YeniMiktar { get; set; }
    }
    /// <summary>
    /// One row of table frFirma.
    /// </summary>
    public class frTalvaDex : Entity
    {
        public string Anahtar { get; set; }
        public bool Kullanildi { get; set; }
        public bool Silindi { get; set; }
        public bool Aktarim { get; set; }
        public int AktarimGun { get; set; }
        public string FirmaAdi { get; set; }
        public string KullaniciAdi { get; set; }
        public string Sifre { get; set; }
        public string Tel { get; set; }
        public bool Guncelleme { get; set; }
        public bool InternetZorunlu { get; set; }
    }
    /// <summary>
    /// The example gets one from Bilgi.ZRapor for a single day and prints MasaAdetKapali,
    /// MasaTutarKapali, MasaNakit, NakitToplam and Kasa. Every figure is a separately settable
    /// value; nothing here derives the totals from their parts.
    /// </summary>
    public class ZRapor
    {
        /// <summary>
        /// The period's bounds are held as strings, not DateTime, so they carry whatever format the
        /// producer used.
        /// </summary>
        public string strBasTarih { get; set; }
        public string strBitTarih { get; set; }
        public int ToplamPerakendeSatisAdet { get; set; }
        public decimal ToplamPerakendeSatisTutar { get; set; }
        public decimal PerakendeSatisMaliyet { get; set; }
        public decimal PerakendeKar { get; set; }
        public decimal PerakendeNakitOdeme { get; set; }
        public decimal PerakendeKrediKartiOdeme { get; set; }
        public decimal PerakendeIskonto { get; set; }
        public int MasaAdetAcik { get; set; }
        public int MasaAdetKapali { get; set; }
        public decimal MasaTutarAcik { get; set; }
        public decimal MasaTutarKapali { get; set; }
        public decimal Ikram { get; set; }
        public decimal MasaNakit { get; set; }
        public decimal MasaKrediKarti { get; set; }
        public decimal MasaIskonto { get; set; }
        public decimal PaketToplam { get; set; }
        public int PaketAdet { get; set; }
        public decimal PaketTutar { get; set; }
        public decimal PaketNakit { get; set; }
        public decimal PaketKrediKarti { get; set; }
        public decimal PaketIskonto { get; set; }
        public int ToplamCariSatisAdet { get; set; }
        public decimal ToplamCariSatisTutar { get; set; }
        public decimal CariSatisMaliyet { get; set; }
        public decimal CariKar { get; set; }
        public decimal CariNakitOdeme { get; set; }
        public decimal CariKrediKartiOdeme { get; set; }
        public decimal CariIskonto { get; set; }
        public decimal NakitToplam { get; set; }
        public decimal KKToplam { get; set; }
        public decimal Masraf { get; set; }
        public decimal ToplamMaliyet { get; set; }
        public decimal CariOdeme { get; set; }
        public decimal IadeToplam { get; set; }
        public decimal ToplamKar { get; set; }
        public decimal Kasa { get; set; }
    }
    public class UrunSatisMobil
    {
        public DateTime SatisTarihi { get; set; }
        public string UrunAd { get; set; }
        public decimal Miktar { get; set; }
        public decimal Tutar { get; set; }
    }
    public class UrunSatisGroup
    {
        public string Kasiyer { get; set; }
        public int UrunId { get; set; }
        public string UrunAd { get; set; }
        public int KategoriId { get; set; }
        public decimal AlisFiyat { get; set; }
        public decimal SatisFiyat { get; set; }
        public decimal Miktar { get; set; }
        public decimal ToplamTutar { get; set; }
        public decimal AlisToplam { get; set; }
        public decimal Kar { get; set; }
    }
    public class ApiResult
    {
        public bool Status { get; set; }
        public string Message { get; set; }
    }
    /// <summary>
    /// One line of a waiter's cart in the web app, kept in the session until it is sent.
    /// </summary>
    public class Sepet
    {
        /// <summary>
        /// Its own Id, because Sepet does not derive from Entity and has no Aktif.
        /// </summary>
        public int Id { get; set; }
        public int UrunId { get; set; }
        public int MasaId { get; set; }
        /// <summary>
        /// An int, so a cart line holds only whole quantities.
        /// </summary>
        public int Miktar { get; set; }
        public decimal Fiyat { get; set; }
        public decimal Tutar { get; set; }
        public frUrun Urun { get; set; }
    }
    /// <summary>
    /// The values are not consecutive: 0, 5, 6, 9, 10 and 12 to 15 have no name. Casting such an
    /// int gives an unnamed value whose ToString is the number, so (fisTipi)9 prints 9. The example
    /// casts members to int to store them in frFis.Tip.
    /// </summary>
    public enum fisTipi
    {
        UrunSatisi = 1,
        IadeAlim = 2,
        FaturaGiris = 3,
        FaturaCikis = 4,
        Uretim = 7,
        Sayim = 8,
        DepoTransfer = 11,
        MasaSatis = 16,
        PaketServis = 17
    }
}
