/*
 * Three nested enums with explicit, gapped numbers; renumbering changes what each int converts to.
 */
namespace Lib
{
    public class Enums
    {
        public enum Depo { Kasa = 1 }
        public enum FisHareketTipi { Tumu = 0, Satis = 1, Iade = 2, Masraf = 5, CariKapatma = 6, Masa = 16, Paket = 17 }
        public enum OdemeTipi { Nakit = 1, KrediKarti = 2 }
    }
}
