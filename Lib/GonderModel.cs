/*
 * Two payload shapes: SunucuGonderModel bundles lists of records with a firm id, local version and
 * data name, and Ticari1EFaturaGonderModel carries API keys, a customer id and Invoice objects.
 * Every list is null until assigned.
 */
using System.Collections.Generic;

namespace Lib
{
    public class SunucuGonderModel
    {
        public int FirmaId { get; set; }
        public decimal LocalVersiyon { get; set; }
        public string DataAdi { get; set; }
        public List<frCari> ListeCari { get; set; }
        public List<frUrun> ListeUrun { get; set; }
        public List<frKategori> ListeKategori { get; set; }
        public List<frFis> ListeFis { get; set; }
        public List<frFisDetay> ListeKasa { get; set; }
        public List<frLog> ListeLog { get; set; }
        public List<ZRapor> ListeZRapor { get; set; }

        public List<frUrun> ListeMinimal { get; set; }
        public List<UrunSatisMobil> ListeUrunSatis { get; set; }
        public List<frFisDetayHareket> ListeFisDetayHareket { get; set; }
    }

    public class Ticari1EFaturaGonderModel
    {
        public string API_KEY { get; set; }
        public string SECRET_KEY { get; set; }
        public int MUSTERI_ID { get; set; }
        public List<Invoice> invoices { get; set; }
    }
}
