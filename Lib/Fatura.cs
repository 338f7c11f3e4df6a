/*
 * Plain data holders for an invoice: Invoice carries sender, receiver and header fields plus a
 * list of FATURASATIRLARI lines, each with quantity, unit price, tax rate and amounts. Some amount
 * fields are double while others, such as discounts, rounding and exchange rate, are strings, so
 * callers must format those themselves.
 */
using System.Collections.Generic;

namespace Lib
{
    public class FATURASATIRLARI
    {
        public string URUN_ADI { get; set; }
        public double URUN_MIKTARI { get; set; }
        public string URUN_BIRIMI { get; set; }
        public double URUN_BIRIM_FIYATI { get; set; }
        public int URUN_KDV_ORANI { get; set; }
        public double KDV_TUTARI { get; set; }
        public double MAL_HIZMET_TUTARI { get; set; }
        public string URUN_FIYAT_PB { get; set; }
    }
    /// <summary>
    /// The totals are plain settable values and are not derived from FATURA_SATIRLARI here, so
    /// whoever fills an Invoice must keep them consistent with its lines.
    /// </summary>
    public class Invoice
    {
        public string GONDERICI_VKN_TCKN { get; set; }
        public string GONDERIM_SEKLI { get; set; }
        public string ALICI_VKN_TCKN { get; set; }
        public string ALICI_UNVANI { get; set; }
        public string ALICI_AD { get; set; }
        public string ALICI_SOYAD { get; set; }
        public string ALICI_VERGI_DAIRESI { get; set; }
        public string ALICI_CADDE_SOKAK { get; set; }
        public string ALICI_BINA_ADI { get; set; }
        public string ALICI_BINA_NO { get; set; }
        public string ALICI_KAPI_NO { get; set; }
        public string ALICI_SEMT { get; set; }
        public string ALICI_ILCE { get; set; }
        public string ALICI_IL { get; set; }
        public string ALICI_ULKE { get; set; }
        public string ALICI_MAIL { get; set; }
        public string ALICI_TELEFON { get; set; }
        public string FATURA_TIPI { get; set; }
        public string SENARYO_TURU { get; set; }
        public string FATURA_TURU { get; set; }
        /// <summary>
        /// The date is held as text; its format is whatever the caller writes.
        /// </summary>
        public string FATURA_TARIHI { get; set; }
        public double FATURA_MAL_HIZMET_TOPLAMI { get; set; }
        public string FATURA_ALTI_INDIRIM { get; set; }
        public string FATURA_TOPLAM_INDIRIM { get; set; }
        public double FATURA_KDV_TOPLAMI { get; set; }
        public string FATURA_YUVARLAMA_TUTARI { get; set; }
        public double FATURA_ODENECEK_TOPLAM { get; set; }
        public string FATURA_PB { get; set; }
        public string FATURA_PB_KURU { get; set; }

        /// <summary>
        /// Null until assigned; nothing in this class creates the list.
        /// </summary>
        public List<FATURASATIRLARI> FATURA_SATIRLARI { get; set; }
    }
}
