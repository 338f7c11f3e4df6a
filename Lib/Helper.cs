/*
 * Declares two enums, DoldurTipi and Klavye, without explicit values, so members number from zero
 * in order: Kategori is 1, MasaEkle is 7.
 */
namespace Lib
{
    public enum DoldurTipi
    {
        Kullanici,
        Kategori,
        Cari,
        CariHepsisiz,
        CariSeciniz,
        Satici,
        Il,
        Ilce,
        Depo,
        Salon,
        Masa,
        DoluMasa,
        SalonHepsisiz,
        Yazici
    }
    public enum Klavye
    {
        CariEkle,
        UrunEkle,
        UrunArama,
        KategoriEkle,
        AciklamaEkle,
        SalonEkle,
        CariAra,
        MasaEkle
    }
}
