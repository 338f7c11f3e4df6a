/*
 * Reads single records and derived totals from a SQL Server database through Dapper, with every
 * public static method running its own queries on the connection the caller passes in. Each method
 * wraps its work in try/catch, logs any exception through Log.Yzdb with the declaring class and
 * method name, and returns a fallback instead of throwing. The fallback differs per method (null,
 * a new empty object, 0, 1, 30, an empty string or DateTime.Now), so a caller has to test for the
 * value its method uses. Fis builds a receipt with its lines, extras and payments through Liste
 * helpers, and Masa reuses Fis for a table's open receipt. ZRapor sums many such receipts into a
 * day-end report.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace Lib
{
    /// <summary>
    /// Holds no fields of its own; the only shared state any method writes is Global.GirisHata, set
    /// by the password lookup when it fails.
    /// </summary>
    public class Bilgi
    {
        /// <summary>
        /// Returns the payment type id of the first frOdeme row for the receipt. If a receipt has
        /// several payments, only the first row the database returns counts. No row, or a failed
        /// query, both give 0, so 0 cannot tell those cases apart.
        /// </summary>
        public static int OdemeTipi(SqlConnection con, int FisId)
        {
            try
            {
                string sql = $@"select * from frOdeme Where FisId = {FisId}";
                // The ?. and ?? on the next line turn a missing row into 0 instead of a
                // NullReferenceException.
                frOdeme d = con.Query<frOdeme>(sql).FirstOrDefault();
                return d?.OdemeTipiId ?? 0;

            }

            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Finds the frFirma row whose Anahtar column equals the given key and maps it onto
        /// frTalvaDex. The key goes in as a Dapper parameter. The result is null when no row
        /// matches and also when the query fails.
        /// </summary>
        public static frTalvaDex Lisans(SqlConnection con, string Anahtar)
        {
            try
            {
                string sql = "select * from frFirma where Anahtar = @Anahtar";
                frTalvaDex d = con.Query<frTalvaDex>(sql, new { Anahtar }).FirstOrDefault();
                return d;

            }

            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Reads the same frFirma table as Lisans, mapped to frTalvaDex, but selects by the numeric
        /// Id; null when absent or on error.
        /// </summary>
        public static frTalvaDex Firma(SqlConnection con, int FirmaId)
        {
            try
            {
                string sql = $@"select * from frFirma where Id = {FirmaId}";
                frTalvaDex d = con.Query<frTalvaDex>(sql).FirstOrDefault();
                return d;

            }

            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Category by Id; null when no row matches or on error.
        /// </summary>
        public static frKategori Kategori(SqlConnection con, int KategoriId)
        {
            try
            {
                string sql = $@"select * from frKategori where Id = {KategoriId}";
                frKategori d = con.Query<frKategori>(sql).FirstOrDefault();
                return d;

            }

            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Returns the newest SonVtIslem value stored in frBilgi, taking the top row after sorting
        /// descending.
        /// </summary>
        public static DateTime VtSonIslem(SqlConnection con)
        {
            try
            {
                string sql = $"SELECT TOP 1 * FROM frBilgi ORDER BY SonVtIslem DESC";
                frBilgi l = con.Query<frBilgi>(sql).FirstOrDefault();
                if (l != null)
                    return l.SonVtIslem;
                else
                {
                    // An empty frBilgi table gets a row through Ekle.SonVtIslem, so the next call
                    // finds one; this call reports the current time. A failed query also reports
                    // the current time, so callers cannot tell a real timestamp from a fallback by
                    // value alone.
                    Ekle.SonVtIslem(con);
                    return DateTime.Now;
                }

            }

            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return DateTime.Now;
            }
        }
        /// <summary>
        /// Proposes the next barcode: it takes the highest existing barcode that starts with the
        /// chosen prefix and adds 10. The MAX is a string comparison in SQL, so it matches numeric
        /// order only while the barcodes have equal length.
        /// </summary>
        public static string MaxBarkod(SqlConnection con,bool plu)
        {
            try
            {
                // The plu flag only switches which prefix the LIKE filter and the starting number
                // use.
                string basla = "2000000";
                if (plu)
                    basla = "270000";

                string sql = "select max(Barkod) from frUrun Where Barkod Like '" + basla + "%'";
                string m = con.Query<string>(sql).FirstOrDefault();
                // Example: a max of "200000000041" parses to 200000000041 and becomes
                // 200000000051. A max with non-numeric characters makes Convert.ToDecimal throw,
                // which lands in the catch and returns an empty string.
                decimal mi = Convert.ToDecimal(m) + 10;
                // mi is 10 only when the max parsed to 0. Convert.ToDecimal gives 0 for a null
                // string, which is what an empty MAX result maps to, so this branch covers "no
                // barcode with this prefix yet" and picks a fixed first number.
                if(mi== 10)
                {
                    
                    if (plu)
                        mi = 270000000011;
                    else
                        mi = 200000000011;

                }
                // Both operands have no decimal places, so the string carries no fraction part.
                return mi.ToString();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return "";
            }
        }
        /// <summary>
        /// Next free PLU number: the highest PluNo in frUrun plus one, e.g. a max of 41 gives 42.
        /// If the query fails the method returns 1.
        /// </summary>
        public static int PluGetir(SqlConnection con)
        {
            try
            {
                string sql = "select max(PluNo) from frUrun";
                int plu = con.Query<int>(sql).FirstOrDefault();
                return plu + 1;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 1;
            }
        }
        /// <summary>
        /// User by Id; null when no row matches or on error. The string overload below looks a user
        /// up by password instead.
        /// </summary>
        public static frKullanici Kullanici(SqlConnection con, int Id)
        {
            try
            {
                string sql = $@"select * from frKullanici where Id = {Id}";
                frKullanici d = con.Query<frKullanici>(sql).FirstOrDefault();
                return d;

            }

            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Returns Ver from the first frKullanici row in whatever order the server returns them. On
        /// an empty table d is null, d.Ver throws, and the catch returns 30.
        /// </summary>
        public static int Versiyon(SqlConnection con)
        {
            try
            {
                string sql = "select * from frKullanici";
                frKullanici d = con.Query<frKullanici>(sql).FirstOrDefault();
                return d.Ver;

            }

            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 30;
            }
        }
        /// <summary>
        /// All permission rows for one user. A user with none gets an empty list, while a failed
        /// query gives null, so callers must check for both before iterating.
        /// </summary>
        public static List<frYetki> Yetki(SqlConnection con, int kullaniciId)
        {
            try
            {
                string sql = $@"select * from frYetki where KullaniciId = {kullaniciId}";
                List<frYetki> l = con.Query<frYetki>(sql).ToList();
                return l;
            }

            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }

        }


        /// <summary>
        /// Extra (frIlave) by Id; null when absent or on error.
        /// </summary>
        public static frIlave Ilave(SqlConnection con, int IlaveId)
        {
            try
            {
                string sql = $@"select * from frIlave where Id = {IlaveId}";
                frIlave d = con.Query<frIlave>(sql).FirstOrDefault();
                return d;

            }

            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }


        /// <summary>
        /// Signs a user in by password alone. Every active user is loaded, and Genel.ParolaDogru
        /// compares the entered password with each stored Parola in memory. The first user that
        /// matches is returned, or null when none matches.
        /// </summary>
        public static frKullanici Kullanici(SqlConnection con, string parola)
        {
            try
            {
                string sql = "select * from frKullanici where Aktif = 1";
                // The comparison runs in C# after the query, so the stored value never has to
                // match in SQL. With two active users whose passwords both pass, the first one the
                // database returns wins.
                frKullanici d = con.Query<frKullanici>(sql).FirstOrDefault(u => Genel.ParolaDogru(parola, u.Parola));
                return d;

            }

            catch (Exception ex)
            {
                // The flag is set before logging so that the caller can tell a failed lookup from
                // a wrong password; both cases return null.
                Global.GirisHata = true;
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Category whose Ad matches exactly; the name goes in as a parameter. Null when absent or
        /// on error.
        /// </summary>
        public static frKategori KategoriBul(SqlConnection con, string Ad)
        {
            try
            {
                string sql = "select * from frKategori Where Ad=@Ad";
                frKategori l = con.Query<frKategori>(sql, new { Ad }).FirstOrDefault();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Hall (frSalon) found by exact name; null when absent or on error.
        /// </summary>
        public static frSalon SalonBul(SqlConnection con, string Ad)
        {
            try
            {
                string sql = "select * from frSalon Where Ad=@Ad";
                frSalon l = con.Query<frSalon>(sql, new { Ad }).FirstOrDefault();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Hall by Id; null when absent or on error.
        /// </summary>
        public static frSalon Salon(SqlConnection con, int Id)
        {
            try
            {
                string sql = $@"select * from frSalon Where Id={Id}";
                frSalon l = con.Query<frSalon>(sql).FirstOrDefault();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Loads a table row together with its open receipt in MasaFisi. When the table has no open
        /// receipt, MasaFisi is an empty frFis rather than null, so callers can read it directly. A
        /// table Id with no row makes l null; the assignment to l.MasaFisi then throws and the
        /// catch returns null.
        /// </summary>
        public static frMasa Masa(SqlConnection con, int Id)
        {

            try
            {
                string sql = $@"select * from frMasa Where Id={Id}";
                frMasa l = con.Query<frMasa>(sql).FirstOrDefault();
                // Picks the newest active receipt of type 16 for this table whose Tarih is still
                // NULL; the highest Id wins when several qualify.
                string sqlf = $@"SELECT TOP 1 * FROM frFis WHERE Aktif=1 and Tip=16 and MasaId = {Id} AND Tarih IS NULL ORDER BY Id DESC";
                frFis f = con.Query<frFis>(sqlf).FirstOrDefault();
                if (f == null)
                {
                    l.MasaFisi = new frFis();
                    return l;
                }
                // Fis is called with details and payments, so the table's receipt comes back with
                // its lines, extras, payments and the computed remaining amount.
                l.MasaFisi = Bilgi.Fis(con, f.Id, true,true);
                // Fis returns null on its own error, and this replaces that null with an empty
                // receipt.
                if (l.MasaFisi == null)
                    l.MasaFisi = new frFis();

                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }

        }
        /// <summary>
        /// Same table lookup as Masa without loading a receipt; MasaFisi is left as the mapped row
        /// leaves it.
        /// </summary>
        public static frMasa MasaFissiz(SqlConnection con, int Id)
        {

            try
            {
                string sql = $@"select * from frMasa Where Id={Id}";
                frMasa l = con.Query<frMasa>(sql).FirstOrDefault();

                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }

        }
        /// <summary>
        /// Looks up an active product (Aktif=1) by exact barcode; an inactive product with the same
        /// barcode is not found. Null when absent or on error.
        /// </summary>
        public static frUrun UrunBulBarkod(SqlConnection con, string BarkodNo)
        {
            try
            {
                string sql = "select * from frUrun Where Barkod = @BarkodNo and Aktif=1";
                frUrun l = con.Query<frUrun>(sql, new { BarkodNo }).FirstOrDefault();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Product by exact name. Unlike the barcode and Id lookups, this one does not filter on
        /// Aktif, so inactive products are found too.
        /// </summary>
        public static frUrun UrunBulAd(SqlConnection con, string Ad)
        {
            try
            {
                string sql = @"select * from frUrun Where Ad = @Ad";
                frUrun l = con.Query<frUrun>(sql, new { Ad }).FirstOrDefault();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Product by Id, restricted to active rows; Urun further down reads the same table without
        /// that filter.
        /// </summary>
        public static frUrun UrunBulId(SqlConnection con, int urunId)
        {
            try
            {
                string sql = $"select * from frUrun where Id = {urunId} and Aktif=1";
                frUrun l = con.Query<frUrun>(sql).FirstOrDefault();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }


        }
        /// <summary>
        /// Product by Id with its category name and its stock in the Kasa warehouse from the
        /// Enums.Depo value. The left joins keep the product when it has no category or stock row,
        /// and the isnull calls turn a missing stock into 0. AlisToplam and SatisToplam are stock
        /// times purchase and sale price: for example, 4 units at 2.50 and 3.00 give 10.00 and
        /// 12.00.
        /// </summary>
        public static frUrun Stok(SqlConnection con, int UrunId)
        {
            try
            {
                string sql = $@"select u.*,
                            k.Ad as Kategori,
                            isnull((s.Stok),0) as Stok,
                            isnull(((s.Stok * u.AlisFiyat)),0) as AlisToplam,
                            isnull(((s.Stok * u.SatisFiyat)),0) as SatisToplam
                            from frUrun u
                            left join frKategori k on k.Id =u.KategoriId
                            left join frStok s on s.UrunId=u.Id and s.DepoId={(int)Enums.Depo.Kasa}
                            Where u.Id={UrunId}";
                frUrun l = con.Query<frUrun>(sql).FirstOrDefault();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                // On error this returns an empty frUrun rather than null, so callers never see
                // null from a failure here. A missing Id still yields null from FirstOrDefault.
                return new frUrun();
            }
        }
        /// <summary>
        /// Stock for one product in a chosen warehouse, taken from the first row of
        /// Liste.UrunlerStokFnc; null when that list is empty or on error.
        /// </summary>
        public static frUrun UrunStokfnc(SqlConnection con, int UrunId, int DepoId)
        {
            try
            {
                frUrun l = Liste.UrunlerStokFnc(con, DepoId, UrunId).FirstOrDefault();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Builds a receipt by Id with the totals its screens use. Detay adds the lines, each with
        /// its extras, and fills IskontoTutar. Odemeler adds the payments. Both lists are never
        /// null on return. An Id with no row makes f null; the first member access then throws and
        /// the method returns null.
        /// </summary>
        public static frFis Fis(SqlConnection con, int FisId, bool Detay, bool Odemeler)
        {
            try
            {
                // Tutar sums Miktar*Fiyat over active lines with a real product (UrunId > 0) that
                // are not complimentary, so discount lines and Ikram lines are left out.
                // IlavelerTutar sums the active extras of the whole receipt, defaulting to 0. Cari
                // and Kullanici are names pulled by sub-select.
                string sql = $@"select f.*,
                            (select sum(Miktar*Fiyat) from frFisDetay Where Aktif=1 and FisId=f.Id and UrunId > 0 and isnull(Ikram, 0) = 0) as Tutar,
                            (SELECT ISNULL(SUM(Fiyat), 0) FROM frFisDetayIlave WHERE FisId = f.Id AND Aktif = 1) as IlavelerTutar,
                            (select Ad from frCari Where Id=f.CariId) as Cari,
                            (select Ad from frKullanici Where Id= f.KullaniciId) as Kullanici
                            from frFis as f Where Id={FisId}";
                frFis f = con.Query<frFis>(sql).FirstOrDefault();
                if (Detay == true)
                {
                    // Lines come from Liste.FisDetay with the Tumu movement type and today's date
                    // for both date arguments.
                    f.Detaylar = Liste.FisDetay(con, FisId, 0, (int)Enums.FisHareketTipi.Tumu, true, false, DateTime.Today, DateTime.Today);
                    if (f.Detaylar == null)
                        f.Detaylar = new List<frFisDetay>();
                    // Discount lines have UrunId -1. Their prices are summed and flipped to
                    // positive when negative; e.g. -5 and -3 give an IskontoTutar of 8. Without
                    // Detay it stays at its default.
                    f.IskontoTutar = f.Detaylar.Where(u => u.UrunId == -1).Sum(u => u.Fiyat);
                    if (f.IskontoTutar < 0)
                        f.IskontoTutar = f.IskontoTutar * -1;

                    // One extra query per line: a receipt with 12 lines runs 12 FisDetayIlave
                    // lookups.
                    foreach (frFisDetay fl in f.Detaylar)
                    {
                        fl.Ilaveler = Liste.FisDetayIlave(con, fl.FisId, fl.Id);
                    }
                }
                if (Odemeler == true)
                {
                    // Payments come from Liste.Odeme with the receipt Id and today's date for both
                    // date arguments.
                    f.Odemeler = Liste.Odeme(con, FisId, 0, true, false, DateTime.Today, DateTime.Today);
                    if (f.Odemeler == null)
                        f.Odemeler = new List<frOdeme>();
                }

                // These repeat the null guards so the Sum calls below work when Detay or Odemeler
                // was false.
                if (f.Detaylar == null)
                    f.Detaylar = new List<frFisDetay>();
                if (f.Odemeler == null)
                    f.Odemeler = new List<frOdeme>();


                
                // Example: Tutar 100 and extras 10 give IlaveliTutar 110. With payments of 50 and
                // a discount of 5, KalanTutar is 110 - (50 + 5) = 55. OdenenTutar is 0 when
                // payments were not loaded, so KalanTutar then ignores payments.
                f.IlaveliTutar =  f.Tutar + f.IlavelerTutar;
                f.OdenenTutar = f.Odemeler.Sum(u => u.Tutar);
                f.KalanTutar = f.IlaveliTutar  - (f.OdenenTutar + f.IskontoTutar);
               return  f;

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// One receipt line with the product name, VAT rate, weighing flag, purchase price, the
        /// parent receipt's type and date, and the receipt's user Id. The inner join on frFis drops
        /// a line whose receipt row is missing, and the method then returns null.
        /// </summary>
        public static frFisDetay FisDetay(SqlConnection con, int Id)
        {
            try
            {
                // IlaveliTutar is the line amount plus its extras: Miktar 2 at Fiyat 15 with
                // extras of 3 gives 30 + 3 = 33. The LEFT JOIN to frFisDetayIlave repeats the line
                // once per extra, but the sub-selects give every copy the same values, and
                // FirstOrDefault keeps one.
                string sql = $@"select fd.*,
                                u.ad as UrunAd,
                                u.KdvOrani as KdvYuzde,
                                u.Tartim as Tartim,
                                f.Tip as Tip,
                                u.AlisFiyat as AlisFiyat,
                                (select sum (Miktar*Fiyat) from frFisDetay Where Id=fd.Id)as Tutar,
                                ISNULL((SELECT SUM(i.Fiyat) FROM frFisDetayIlave i WHERE i.FisDetayId = fd.Id), 0) AS IlaveTutar,
                                (fd.Miktar * fd.Fiyat) + ISNULL((SELECT SUM(i.Fiyat) FROM frFisDetayIlave i WHERE i.FisDetayId = fd.Id), 0) AS IlaveliTutar,
                                f.Tarih as Tarih,
								k.Id as KullaniciId
                                from frFisDetay fd
                                left join frUrun u on u.Id=fd.UrunId
                                inner join frFis f on f.Id=fd.FisId
                                LEFT JOIN frFisDetayIlave i ON i.FisDetayId = fd.Id
								left join frKullanici k on k.Id=f.KullaniciId
                                where fd.Id = {Id}";
                frFisDetay l = con.Query<frFisDetay>(sql).FirstOrDefault();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Builds the day-end report for the date range from receipts loaded with their lines and
        /// payments. Retail means CariId 0, account sales mean CariId above 0, and each figure
        /// filters by the movement type in Enums.FisHareketTipi. Masa and Paket figures are filled
        /// only in restaurant mode; otherwise they keep the values a new ZRapor gives them, and
        /// they still enter the cash totals below.
        /// </summary>
        public static ZRapor ZRapor(SqlConnection con, bool RaporTarihli, DateTime BasTarih, DateTime BitTarih,int AktifKullaniciId)
        {
            try
            {
                // In restaurant mode the user filter is replaced by 0 before loading, instead of
                // the active user Id.
                if (Ayar.RestoranModu)
                    AktifKullaniciId = 0;

                List<frFis> fis = Liste.Fis(con, true, BasTarih, BitTarih, 0, true,true, AktifKullaniciId);
                
                // The lines and payments of all loaded receipts are flattened once, and every
                // figure below filters these lists in memory.
                List<frFisDetay> detay = fis.Where(x => x.Detaylar != null).SelectMany(x => x.Detaylar).ToList();
                List<frOdeme> odeme = fis.Where(x => x.Odemeler != null && x.Odemeler.Count > 0).SelectMany(x => x.Odemeler).ToList();
                ZRapor z = new ZRapor();
                // Retail sale count counts receipts. The amount sums line Tutar only for real
                // products (UrunId > 0), so discount lines do not reduce it.
                z.ToplamPerakendeSatisAdet = fis.Where(u => u.CariId == 0 && u.Tip == (int)Enums.FisHareketTipi.Satis).Count();
                z.ToplamPerakendeSatisTutar = detay.Where(u => u.CariId == 0 && u.Tip == (int)Enums.FisHareketTipi.Satis && u.UrunId>0).Sum(u => u.Tutar);
                z.PerakendeSatisMaliyet = detay.Where(u => u.CariId == 0 && u.Tip == (int)Enums.FisHareketTipi.Satis).Sum(u => u.AlisFiyat * u.Miktar);
                z.PerakendeKar = z.ToplamPerakendeSatisTutar - z.PerakendeSatisMaliyet;

                
                z.PerakendeNakitOdeme = odeme.Where(u => u.CariId == 0 && u.OdemeTipiId == (int)Enums.OdemeTipi.Nakit && u.Tip == (int)Enums.FisHareketTipi.Satis).Sum(u => u.Tutar);
                z.PerakendeKrediKartiOdeme = odeme.Where(u => u.CariId == 0 && u.OdemeTipiId == (int)Enums.OdemeTipi.KrediKarti && u.Tip == (int)Enums.FisHareketTipi.Satis).Sum(u => u.Tutar);
                // Discount lines carry negative prices, so the sum is 0 or below, and the sign
                // flip turns it into a positive amount.
                z.PerakendeIskonto = detay.Where(u => u.CariId == 0 && u.Fiyat<0 && u.Tip == (int)Enums.FisHareketTipi.Satis).Sum(u => u.Fiyat);
                z.PerakendeIskonto = z.PerakendeIskonto * -1;
                if (Ayar.RestoranModu)
                {
                    // Table receipts are loaded separately with type Masa and user 0. Their
                    // payments come from Liste.Odeme over the same date range instead of from the
                    // receipts.
                    List<frFis> masafis = Liste.Fis(con, true, BasTarih, BitTarih, (int)Enums.FisHareketTipi.Masa, true,true, 0);
                    List<frFisDetay> masadetay = masafis.Where(x => x.Detaylar != null).SelectMany(x => x.Detaylar).ToList();
                    List<frOdeme> masaodeme = Liste.Odeme(con, 0,(int)Enums.FisHareketTipi.Masa, true, true, BasTarih, BitTarih);
                    // A receipt whose Tarih maps to DateTime.MinValue (no closing date) counts as
                    // an open table; any other date counts as closed.
                    List<frFis> mts = masafis.Where(u => u.Tarih == DateTime.MinValue).ToList();
                    List<frFis> mt = masafis.Where(u => u.Tarih != DateTime.MinValue).ToList();
                    z.MasaAdetAcik = mts.Count;
                    z.MasaAdetKapali = mt.Count;
                    // Open tables report what is still owed (KalanTutar), and closed ones report
                    // their full total with extras (IlaveliTutar).
                    z.MasaTutarAcik =  mts.Sum(u => u.KalanTutar);
              
                    z.MasaTutarKapali = mt.Sum(u => u.IlaveliTutar);
                    // Complimentary value is priced at Miktar*Fiyat, since Fis leaves Ikram lines
                    // out of Tutar.
                    z.Ikram = masadetay.Where(u => u.Ikram == true).Sum(u => u.Miktar * u.Fiyat);
                    z.MasaNakit = masaodeme.Where(u => u.OdemeTipiId == (int)Enums.OdemeTipi.Nakit).Sum(u => u.Tutar);
                    z.MasaKrediKarti = masaodeme.Where(u => u.OdemeTipiId == (int)Enums.OdemeTipi.KrediKarti).Sum(u => u.Tutar);
                    z.MasaIskonto = masadetay.Where(u => u.UrunId  == -1 && u.Tip == (int)Enums.FisHareketTipi.Masa).Sum(u => u.Fiyat);
                    if(z.MasaIskonto<0)
                        z.MasaIskonto = z.MasaIskonto * -1;
                    // Package figures come from the first, non-table query and its flattened
                    // lists, filtered by the Paket type.
                    z.PaketToplam = odeme.Where(u => u.Tip == (int)Enums.FisHareketTipi.Paket).Sum(u => u.Tutar);
                    z.PaketAdet = fis.Where(u => u.Tip == (int)Enums.FisHareketTipi.Paket).Count();
                    z.PaketTutar = detay.Where(u => u.Tip == (int)Enums.FisHareketTipi.Paket && u.UrunId > 0).Sum(u => u.Tutar);
                    z.PaketNakit = odeme.Where(u => u.OdemeTipiId == (int)Enums.OdemeTipi.Nakit && u.Tip == (int)Enums.FisHareketTipi.Paket).Sum(u => u.Tutar);
                    z.PaketKrediKarti = odeme.Where(u => u.OdemeTipiId == (int)Enums.OdemeTipi.KrediKarti && u.Tip == (int)Enums.FisHareketTipi.Paket).Sum(u => u.Tutar);
                    z.PaketIskonto = detay.Where(u => u.Fiyat < 0 && u.Tip == (int)Enums.FisHareketTipi.Paket).Sum(u => u.Fiyat);
                    if (z.PaketIskonto < 0)
                        z.PaketIskonto = z.PaketIskonto * -1;
                }

                // Account-sale figures mirror the retail ones with CariId > 0.
                z.ToplamCariSatisAdet = fis.Where(u => u.CariId > 0 && u.Tip == (int)Enums.FisHareketTipi.Satis).Count();
                z.ToplamCariSatisTutar = detay.Where(u => u.CariId > 0 && u.Tip == (int)Enums.FisHareketTipi.Satis && u.UrunId>0).Sum(u => u.Tutar);
                z.CariSatisMaliyet = detay.Where(u => u.CariId > 0 && u.Tip == (int)Enums.FisHareketTipi.Satis).Sum(u => u.AlisFiyat * u.Miktar);
                z.CariKar = z.ToplamCariSatisTutar - z.CariSatisMaliyet;

                // Account cash and card payments use the CariKapatma type rather than Satis.
                z.CariNakitOdeme = odeme.Where(u => u.CariId > 0 && u.OdemeTipiId == (int)Enums.OdemeTipi.Nakit && u.Tip == (int)Enums.FisHareketTipi.CariKapatma).Sum(u => u.Tutar);
                z.CariKrediKartiOdeme = odeme.Where(u => u.CariId > 0 && u.OdemeTipiId == (int)Enums.OdemeTipi.KrediKarti && u.Tip == (int)Enums.FisHareketTipi.CariKapatma).Sum(u => u.Tutar);

                
                z.CariIskonto = detay.Where(u => u.CariId > 0 && u.Fiyat < 0 && u.Tip == (int)Enums.FisHareketTipi.Satis).Sum(u => u.Fiyat);
                z.CariIskonto = z.CariIskonto * -1;

                // Cash and card totals add retail, account, table and package parts; outside
                // restaurant mode the table and package parts are the defaults of a new ZRapor.
                z.NakitToplam = z.PerakendeNakitOdeme + z.CariNakitOdeme+z.MasaNakit+z.PaketNakit;
                z.KKToplam = z.PerakendeKrediKartiOdeme + z.CariKrediKartiOdeme + z.MasaKrediKarti + z.PaketKrediKarti;


                // Masraf rows with CariId 0 count as expenses, while Masraf rows with an account
                // (CariId > 0) count as account payouts.
                z.Masraf = detay.Where(u => u.CariId == 0 && u.Tip == (int)Enums.FisHareketTipi.Masraf).Sum(u => u.Tutar);
                z.ToplamMaliyet = z.PerakendeSatisMaliyet + z.CariSatisMaliyet;
                z.CariOdeme = detay.Where(u => u.CariId > 0 && u.Tip == (int)Enums.FisHareketTipi.Masraf).Sum(u => u.Tutar);
                z.IadeToplam = detay.Where(u => u.CariId == 0 && u.Tip == (int)Enums.FisHareketTipi.Iade).Sum(u => u.Tutar);

                z.ToplamKar = z.PerakendeKar + z.CariKar;
                // Example: cash 500 plus card 300, minus expenses 50, returns 20 and account
                // payouts 30, gives a Kasa of 700.
                z.Kasa = z.NakitToplam + z.KKToplam - z.Masraf - z.IadeToplam - z.CariOdeme;
                return z;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Account (frCari) by Id; null when absent or on error.
        /// </summary>
        public static frCari Cari(SqlConnection con, int id)
        {
            try
            {
                string sql = $@"select * from frCari where Id = {id}";
                frCari cr = con.Query<frCari>(sql).FirstOrDefault();
                return cr;

            }

            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Warehouse by Id. On error this returns an empty frDepo instead of null; a missing Id
        /// still gives null.
        /// </summary>
        public static frDepo Depo(SqlConnection con, int id)
        {

            try
            {
                string sql = $@"select * from frDepo where Id = {id}";
                frDepo d = con.Query<frDepo>(sql).FirstOrDefault();
                return d;

            }

            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new frDepo();
            }
        }
        /// <summary>
        /// Payment by its own Id. Failure gives an empty frOdeme, and a missing row gives null.
        /// </summary>
        public static frOdeme Odeme(SqlConnection con, int id)
        {

            try
            {
                string sql = $@"select * from frOdeme Where Id = {id}";
                frOdeme d = con.Query<frOdeme>(sql).FirstOrDefault();
                return d;

            }

            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new frOdeme();
            }
        }
        /// <summary>
        /// First payment linked to a receipt line through FisDetayId; an empty frOdeme on error,
        /// null when none exists.
        /// </summary>
        public static frOdeme OdemeFisDetayId(SqlConnection con, int FisDetayid)
        {

            try
            {
                string sql = $@"select * from frOdeme Where FisDetayId = {FisDetayid}";
                frOdeme d = con.Query<frOdeme>(sql).FirstOrDefault();
                return d;

            }

            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new frOdeme();
            }
        }
        /// <summary>
        /// Warehouse by exact name, passed as a parameter; an empty frDepo on error, null when no
        /// row matches.
        /// </summary>
        public static frDepo Depo(SqlConnection con, string Ad)
        {

            try
            {
                string sql = "select * from frDepo Where Ad = @Ad";
                frDepo d = con.Query<frDepo>(sql, new { Ad }).FirstOrDefault();

                return d;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new frDepo();
            }
        }
        /// <summary>
        /// Printer by exact name; an empty frYazici on error, null when absent.
        /// </summary>
        public static frYazici Yazici(SqlConnection con, string Ad)
        {
            try
            {
                string sql = "select * from frYazici Where Ad = @Ad";
                frYazici d = con.Query<frYazici>(sql, new { Ad }).FirstOrDefault();
                return d;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new frYazici();
            }
        }
        /// <summary>
        /// Printer by Id, with the same fallbacks as the name overload.
        /// </summary>
        public static frYazici Yazici (SqlConnection con,int Id)
        {
            try
            {
                string sql = $"select * from frYazici Where Id = {Id}";
                frYazici d = con.Query<frYazici>(sql).FirstOrDefault();
                return d;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new frYazici();
            }
        }
        /// <summary>
        /// Product by Id with no Aktif filter, so inactive products are returned too; null when
        /// absent or on error.
        /// </summary>
        public static frUrun Urun(SqlConnection con, int Id)
        {
            try
            {
                string sql = $"select * from frUrun Where Id = {Id}";
                frUrun d = con.Query<frUrun>(sql).FirstOrDefault();
                return d;

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }


        /// <summary>
        /// Product by Id with its stock in warehouse Id 1, or 0 stock when that warehouse has no
        /// row for it. The Stok method above takes its warehouse from Enums.Depo.Kasa instead.
        /// </summary>
        public static frUrun UrunStoklu(SqlConnection con, int Id)
        {
            try
            {
                string sql = $@"select u.*,
                            isnull((s.Stok),0) as Stok
                            from frUrun u
                            left join frStok s on s.UrunId=u.Id and s.DepoId=1
                            Where u.Id={Id}";
                frUrun l = con.Query<frUrun>(sql).FirstOrDefault();
                return l;

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }

        }
        /// <summary>
        /// Product with the given PLU number. There is no Aktif filter, and with duplicate PLUs the
        /// first row returned wins. Null when none matches or on error.
        /// </summary>
        public static frUrun UrunPlu(SqlConnection con, int PluNo)
        {
            try
            {
                string sql = $"select * from frUrun where PluNo = {PluNo}";
                frUrun u = con.Query<frUrun>(sql).FirstOrDefault();
                return u;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
    }
}
