/*
 * Nested menu payload: MenuGuncelleModel holds a firm id, a data name, categories and tables; each
 * mnKategori holds mnUrun products and each product its mnOpsiyon options, all deriving from
 * Entity. The nesting and the parent-id fields (KategoriId, UrunId) describe the same links, so
 * code filling one should keep the other in step.
 */
using System;
using System.Collections.Generic;

namespace Lib
{
    public class MenuGuncelleModel
    {
        public int FirmaId { get; set; }
        public string EpDataAdi { get; set; }
        public List<mnKategori> ListeKategori { get; set; }
        public List<mnMasa> ListeMasa { get; set; }

    }

    public class mnKategori : Entity
    {
        public string Ad { get; set; }
        public string AdEng { get; set; }
        public string AdTr { get; set; }
        public string AdRu { get; set; }
        public string AdAz { get; set; }
        public string AdAr { get; set; }
        public int SiraNo { get; set; }
        public string Resim { get; set; }
        public int EpId { get; set; }
        public string EpData { get; set; }
        public string Icon { get; set; }

        /// <summary>
        /// Null until assigned, like the other child lists here; code walking the tree must check
        /// before iterating.
        /// </summary>
        public List<mnUrun> ListeUrun { get; set; }
    }
    public class mnUrun : Entity
    {
        public int KategoriId { get; set; }
        public string Ad { get; set; }
        public string AdTr { get; set; }
        public string AdEng { get; set; }
        public string AdRu { get; set; }
        public string AdAz { get; set; }
        public string AdAr { get; set; }
        public string Aciklama { get; set; }
        public string AciklamaTr { get; set; }
        public string AciklamaEng { get; set; }
        public string AciklamaRu { get; set; }
        public string AciklamaAz { get; set; }
        public string AciklamaAr { get; set; }
        public int EpId { get; set; }
        public int SiraNo { get; set; }
        public string Resim { get; set; }
        /// <summary>
        /// Product and option prices are separate decimal values; these classes do not add them
        /// together.
        /// </summary>
        public decimal Fiyat { get; set; }

        public List<mnOpsiyon> ListeOpsiyon { get; set; }
    }

    public class mnOpsiyon : Entity
    {
        public string Ad { get; set; }
        public string AdTr { get; set; }
        public string AdEng { get; set; }
        public string AdRu { get; set; }
        public string AdAz { get; set; }
        public string AdAr { get; set; }
        public int UrunId { get; set; }
        public int SiraNo { get; set; }
        public int EpOpsiyonId { get; set; }
        public int EpUrunId { get; set; }
        public decimal Fiyat { get; set; }
    }
    public class mnMasa : Entity
    {
        public string Masa { get; set; }
        public string Salon { get; set; }
        public int EpId { get; set; }
        /// <summary>
        /// Raw bytes, null unless set; each table's image adds directly to the payload size.
        /// </summary>
        public Byte[] QRByte { get; set; }
    }
}
