/*
 * Removes or deactivates database records through Dapper; each method takes an open connection and
 * an Id, and on any exception logs through Log.Yzdb and returns 0. Methods ending in Pasif,
 * together with Yazici, Ilave and Depo, set Aktif=0 and keep the rows, Urun calls a stored
 * procedure, and the rest delete rows. Fis deactivates a receipt through FisPasif first, then
 * recalculates stock and deletes the receipt, its lines and payments. Only Fis returns an Execute
 * count; the others return the first value of any result set through Query<int>, or 0 when there
 * is none.
 */
using Dapper;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace Lib
{
    public class Sil
    {
        /// <summary>
        /// FisPasif runs first, setting Aktif=0 and the Silinme fields and recalculating stock; the
        /// lines are then listed again for a second stock pass, which has to come before the
        /// deletes below because they remove those rows. If a statement throws, the ones after it
        /// do not run and 0 is returned.
        /// </summary>
        public static int Fis(SqlConnection con, int FisId)
        {
            try
            {
                FisPasif(con, FisId);
                foreach (frFisDetay fd in Liste.FisDetay(con, FisId, 0, 0, true, false, DateTime.Today, DateTime.Today))
                {
                    // Each line's own receipt is loaded for the stock call, one lookup per line.
                    frFis fis = Bilgi.Fis(con, fd.FisId, false, false);
                    Ekle.SilinenStokHesapla(con, fis, fd.UrunId);
                }
                string sorgu = string.Format("Delete frFis Where Id = {0}", FisId);
                // The number of receipt rows removed.
                int deger = con.Execute(sorgu);

                // Lines and payments are deleted after the receipt row; their results are
                // discarded and the receipt row count from Execute is returned.
                string sorgu2 = string.Format("Delete frFisDetay Where FisId = {0}", FisId);
                int deger2 = con.Query<int>(sorgu2).FirstOrDefault();

                string sorgu3 = string.Format("Delete frOdeme Where FisId = {0}", FisId);
                int deger3 = con.Query<int>(sorgu3).FirstOrDefault();
                return deger;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        public static int FisPasif(SqlConnection con, int FisId)
        {
            try
            {
                string pcadi = Genel.GetPcAdi();
                string localIp = Genel.GetLocalIp();
                string kul = Global.AktifKullanici.Ad.ToString();
                string TarihDegisti = "";
                // In restaurant mode, a receipt whose Tarih is still DateTime.MinValue also gets
                // the current time as its date.
                if (Ayar.RestoranModu)
                {
                    var fis = Bilgi.Fis(con, FisId, false, false);

                    if (fis != null)
                        if (fis.Tarih == DateTime.MinValue)
                        {
                            // The leading space and comma slot the fragment between Aktif=0 and
                            // SilinmeTarihi: the SET list becomes Aktif=0
                            // ,Tarih=…,SilinmeTarihi=…, and without it Aktif=0 ,SilinmeTarihi=….
                            TarihDegisti = " ,Tarih=" + Format.Trh(DateTime.Now, true);
                        }
                }
                string silinmeAciklama = "_Computer Adı : " + pcadi + "_Local Ip : " + localIp + "_Kullanici : " + kul + "_KullaniciId : " + Global.AktifKullaniciId.ToString();
                string sorgu = string.Format(@"Update frFis Set Aktif=0 {0},SilinmeTarihi={1},SilinmeAciklama={2} Where Id = {3}
                              Update frFisDetay Set Aktif=0 Where FisId={4}
                              Update frOdeme Set Aktif=0 Where FisId={5}", TarihDegisti, Format.Trh(DateTime.Now, true), Format.Str(silinmeAciklama), FisId, FisId, FisId);

                int deger = con.Query<int>(sorgu).FirstOrDefault();

                // Stock is recalculated after the batch, once the lines are marked inactive; this
                // listing call differs from the one in Fis only in its fifth argument.
                foreach (frFisDetay fd in Liste.FisDetay(con, FisId, 0, 0, false, false, DateTime.Today, DateTime.Today))
                {
                    frFis fis = Bilgi.Fis(con, fd.FisId, false, false);
                    Ekle.SilinenStokHesapla(con, fis, fd.UrunId);
                }
                return deger;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Deactivates one receipt line and every frFisDetayIlave row with that FisDetayId, leaving
        /// the receipt itself active.
        /// </summary>
        public static int FisDetayPasif(SqlConnection con, int FisDetayId)
        {
            try
            {
                string sorgu = string.Format("Update frFisDetay Set Aktif=0 Where Id = {0}", FisDetayId);
                string sorgu2 = string.Format("Update frFisDetayIlave Set Aktif=0 Where FisDetayId = {0}", FisDetayId);
                int deger = con.Query<int>(sorgu).FirstOrDefault();
                int deger2 = con.Query<int>(sorgu2).FirstOrDefault();
                return deger;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        public static int Urun(SqlConnection con, int UrunId)
        {
            try
            {
                var p = new { Id = UrunId };

                return con.Query<int>("sp_SilUrun", p, commandTimeout: Int32.MaxValue, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// The product row stays; only Aktif changes.
        /// </summary>
        public static int UrunPasif(SqlConnection con, int UrunId)
        {
            try
            {
                string sorgu = string.Format("Update  frUrun Set Aktif=0 Where Id = {0}", UrunId);
                return con.Query<int>(sorgu).FirstOrDefault();
            }
            catch (Exception hata)
            {

                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Hard delete of an frKategori row by Id.
        /// </summary>
        public static int Kategori(SqlConnection con, int KategoriId)
        {
            try
            {
                string sorgu = string.Format("Delete from frKategori where Id = {0}", KategoriId);
                return con.Query<int>(sorgu).FirstOrDefault();
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// KategoriId here is matched against frSalon.Id.
        /// </summary>
        public static int Salon(SqlConnection con, int KategoriId)
        {
            try
            {
                string sorgu = string.Format("Delete from frSalon Where Id = {0}", KategoriId);
                return con.Query<int>(sorgu).FirstOrDefault();
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Hard delete of an frCari row by Id.
        /// </summary>
        public static int Cari(SqlConnection con, int CariId)
        {
            try
            {
                string sorgu = string.Format("Delete from frCari where Id = {0}", CariId);
                return con.Query<int>(sorgu).FirstOrDefault();
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Flags the frYazici row inactive rather than deleting it.
        /// </summary>
        public static int Yazici(SqlConnection con, int Id)
        {
            try
            {
                string sorgu = string.Format("Update frYazici Set Aktif=0 Where Id= {0}", Id);
                return con.Query<int>(sorgu).FirstOrDefault();
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        public static int Ilave(SqlConnection con, int IlaveId)
        {
            try
            {
                string sorgu = string.Format("Update frIlave Set Aktif=0 Where Id = {0}", IlaveId);
                return con.Query<int>(sorgu).FirstOrDefault();
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Reads the payment before deleting it to learn its FisDetayId; when that is above 0, the
        /// line is reset with Odendi=0 and OdendiTarih cleared. A payment that is not found, or has
        /// FisDetayId 0, skips the reset, and the delete still runs.
        /// </summary>
        public static int Odeme(SqlConnection con, int OdemeId)
        {
            try
            {
                frOdeme o = Bilgi.Odeme(con, OdemeId);
                if (o != null)
                    if (o.FisDetayId > 0)
                    {
                        Genel.Sorgu(con, string.Format(@"Update frFisDetay Set Odendi={0}, OdendiTarih= null Where Id = {1}", 0, o.FisDetayId));
                    }

                string sorgu = string.Format("Delete from frOdeme Where Id = {0}", OdemeId);
                return con.Query<int>(sorgu).FirstOrDefault();
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Unlike Odeme, this leaves the linked line's Odendi and OdendiTarih as they are.
        /// </summary>
        public static int OdemePasif(SqlConnection con, int OdemeId)
        {
            try
            {
                string sorgu = string.Format("Update frOdeme Set Aktif=0 Where Id = {0}", OdemeId);
                return con.Query<int>(sorgu).FirstOrDefault();
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Deletes one receipt line and then the frFisDetayIlave rows pointing to it, so no extras
        /// outlive their line.
        /// </summary>
        public static int FisDetay(SqlConnection con, int FisDetayId, frFis Fis)
        {
            try
            {
                string sorgu = string.Format("Delete frFisDetay Where Id = {0}", FisDetayId);
                int deger = con.Query<int>(sorgu).FirstOrDefault();

                string sorgu2 = string.Format("Delete frFisDetayIlave Where FisDetayId = {0}", FisDetayId);
                int deger2 = con.Query<int>(sorgu2).FirstOrDefault();

                return deger;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Deletes a single extra by its own Id, leaving its line untouched.
        /// </summary>
        public static int FisDetayIlave(SqlConnection con, int FisDetayIlaveId)
        {
            try
            {
                string sorgu = string.Format("Delete frFisDetayIlave Where Id = {0}", FisDetayIlaveId);
                return con.Query<int>(sorgu).FirstOrDefault();
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Flags the frDepo row inactive rather than deleting it.
        /// </summary>
        public static int Depo(SqlConnection con, int DepoId)
        {
            try
            {
                string sorgu = string.Format("Update frDepo Set Aktif=0 Where Id = {0}", DepoId);
                return con.Query<int>(sorgu).FirstOrDefault();
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

    }
}
