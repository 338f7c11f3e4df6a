/*
 * Runs read-only queries against SQL Server through Dapper and maps the rows into lists of the fr*
 * model types, for users, printers, tables, products, stock, receipts, payments and reports. Each
 * method takes an open SqlConnection from the caller and builds its SQL text, adding optional
 * filter fragments only when an id is above zero or a flag is set. A few methods pass parameter
 * objects or call stored procedures instead. Several methods fill extra fields on each row with
 * more queries, through Bilgi lookups or through this class's own FisDetay and Odeme, so one call
 * can make many round trips on the same connection. On an exception most methods log through
 * Log.Yzdb and return an empty list, but some return null, so callers must know which kind a
 * method is.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lib
{

    /// <summary>
    /// Holds only static methods and no fields, so calls share no state beyond the connection the
    /// caller passes in. No method here closes or disposes that connection.
    /// </summary>
    public class Liste
    {
        /// <summary>
        /// Returns the frKullanici rows with Aktif=1. Unlike most methods here it does not log a
        /// failure: it sets Global.GirisHata and returns null, so callers must check for null
        /// before using the list.
        /// </summary>
        public static List<frKullanici> Kullanici(System.Data.SqlClient.SqlConnection con)
        {
            try
            {
                string sql = "select * from frKullanici Where Aktif=1";

                return con.Query<frKullanici>(sql).ToList();
            }
            catch (Exception)
            {
                // The exception is discarded, and this flag is the only trace of the failure that
                // other code can read.
                Global.GirisHata = true;
                return null;
            }
        }
        /// <summary>
        /// Returns the frYazici rows with Aktif=1. On failure it returns null without logging and
        /// without setting any flag, so an empty table (empty list) and a failed query (null) are
        /// the only two outcomes a caller can tell apart.
        /// </summary>
        public static List<frYazici> Yazici(System.Data.SqlClient.SqlConnection con)
        {
            try
            {
                string sql = "select * from frYazici Where Aktif=1";

                return con.Query<frYazici>(sql).ToList();
            }
            catch (Exception)
            {

                return null;
            }
        }
        /// <summary>
        /// Returns the active frIlave rows for one product. UrunId is written into the SQL text as
        /// an integer, so any int gives valid SQL, and an id with no rows gives an empty list.
        /// </summary>
        public static List<frIlave> Ilave(System.Data.SqlClient.SqlConnection con, int UrunId)
        {
            try
            {
                string sql = $@"select * from frIlave Where Aktif=1 and UrunId={UrunId}";

                return con.Query<frIlave>(sql).ToList();
            }
            catch (Exception ex)
            {
                // MethodBase.GetCurrentMethod() is resolved inside the catch block, so the log
                // gets this class's name and this method's name as location strings. Every catch
                // block below that calls Log.Yzdb follows the same pattern.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frIlave>();
            }
        }
        /// <summary>
        /// Returns the active add-on rows for one detail line of one Fis, with Ad taken from the
        /// matching frIlave row. Because of the inner join, an add-on whose IlaveId has no frIlave
        /// row is left out. Both ids must match, so a FisDetayId from another Fis returns nothing.
        /// </summary>
        public static List<frFisDetayIlave> FisDetayIlave(System.Data.SqlClient.SqlConnection con, int FisId, int FisDetayId)
        {
            try
            {
                string sql = $@"select fdi.*,
                                i.ad as Ad
                                from frFisDetayIlave fdi
                                inner join frIlave i on i.Id=fdi.IlaveId
                                Where fdi.Aktif=1 and fdi.FisId={FisId} and fdi.FisDetayId={FisDetayId}";

                return con.Query<frFisDetayIlave>(sql).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frFisDetayIlave>();
            }
        }
        /// <summary>
        /// Returns active frSalon rows sorted by SiraNo, so callers get the display order stored in
        /// the table. Returns an empty list on failure.
        /// </summary>
        public static List<frSalon> Salon(System.Data.SqlClient.SqlConnection con)
        {
            try
            {
                string sql = "select * from frSalon Where Aktif=1 order by SiraNo";

                return con.Query<frSalon>(sql).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frSalon>();
            }
        }
        /// <summary>
        /// Returns the active tables, optionally for one salon, each with MasaFisi filled in. A
        /// table linked to a matching frFis row (Aktif=1, Tip=16, Tarih NULL) gets that Fis loaded
        /// through Bilgi.Fis. Every other table gets an empty new frFis. MasaFisi is therefore
        /// never null on a returned item. There is one extra Bilgi.Fis call for each linked table.
        /// </summary>
        public static List<frMasa> Masa(System.Data.SqlClient.SqlConnection con, int SalonId)
        {
            try
            {
                string s = "";
                // A SalonId of zero or below leaves the fragment empty, so tables of all salons
                // are returned.
                if (SalonId > 0)
                {
                    s = $" and SalonId={SalonId}";
                }
                // The left join keeps tables that have no matching Fis. For them the Fis columns
                // come back NULL, and the loop below treats any _FisId that is not above zero as a
                // table without a Fis. The order by Id sorts the tables by their own Id.
                string sql = $@"SELECT 
                                m.*,
                                f.Id as _FisId,
                                f.KullaniciId
                                FROM frMasa m
                                left join frFis f ON f.MasaId = m.Id and f.Aktif=1 and f.Tip=16 and f.Tarih IS NULL
                WHERE m.Aktif = 1 {s} order by Id";

                var masalar = con.Query<frMasa>(sql).ToList();
                foreach (var masa in masalar)
                {
                    if (masa._FisId > 0)
                    {

                        // Both flags are passed as true to Bilgi.Fis. Each linked table costs at
                        // least one more query on the same connection.
                        masa.MasaFisi = Bilgi.Fis(con, masa._FisId, true, true);

                        // Bilgi.Fis can return null, for example when the Fis cannot be loaded. An
                        // empty frFis is put in its place so that callers can read MasaFisi
                        // without checking for null.
                        if (masa.MasaFisi == null)
                        {
                            masa.MasaFisi = new frFis();
                        }
                    }
                    else
                    {
                        // A table without a linked Fis gets the same empty placeholder as a failed
                        // load. Callers cannot tell these two cases apart from MasaFisi alone and
                        // would need _FisId for that.
                        masa.MasaFisi = new frFis();

                    }

                }
                return masalar;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frMasa>();
            }
        }
        /// <summary>
        /// Returns active products with a PluNo above zero. Products with PluNo 0 or negative are
        /// left out. Returns an empty list on failure.
        /// </summary>
        public static List<frUrun> UrunPlu(System.Data.SqlClient.SqlConnection con)
        {
            try
            {
                string sql = "select * from frUrun Where PluNo> 0 and Aktif=1";

                return con.Query<frUrun>(sql).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }
        /// <summary>
        /// Returns active users whose Id is above 1 and whose PrimYuzde is positive, so the user
        /// with Id 1 is never included. Returns null on failure, after logging.
        /// </summary>
        public static List<frKullanici> Satici(System.Data.SqlClient.SqlConnection con)
        {
            try
            {
                string sql = "select * from frKullanici Where Aktif=1 and Id>1 and PrimYuzde>0";

                return con.Query<frKullanici>(sql).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Returns frFirma rows chosen by Ulke and Tip, mapped to frTalvaDex. Each branch filters
        /// Anahtar by a fixed LIKE prefix, Silindi false, and Kullanildi. Tip 2 asks for rows with
        /// Kullanildi true and does not filter on Aktif. Tip 1 and every other Tip ask for rows
        /// that are unused and active. Format.Bit supplies the bit literals in the SQL text.
        /// </summary>
        public static List<frTalvaDex> Firma(System.Data.SqlClient.SqlConnection con, string Ulke, int Tip)
        {
            try
            {
                // Ulke is compared with ordinal == on the exact strings "Tr" and "Az", so "tr",
                // "TR" or null fall through to the empty-list branch without any query.
                if (Ulke == "Tr")
                {
                    if (Tip == 1)
                    {
                        string sql = "select * from frFirma Where Anahtar Like '33%'and Kullanildi=" + Format.Bit(false) + "and Aktif=" + Format.Bit(true) + " and Silindi=" + Format.Bit(false);

                        return con.Query<frTalvaDex>(sql).ToList();
                    }
                    else if (Tip == 2)
                    {
                        string sql = "select * from frFirma Where Anahtar Like '33%'and Kullanildi=" + Format.Bit(true) + " and Silindi=" + Format.Bit(false);

                        return con.Query<frTalvaDex>(sql).ToList();
                    }
                    else
                    {
                        // This text is the same as the Tip 1 branch, so for "Tr" every Tip other
                        // than 2 returns the same rows as Tip 1.
                        string sql = "select * from frFirma Where Anahtar Like '33%'and Kullanildi=" + Format.Bit(false) + "and Aktif=" + Format.Bit(true) + " and Silindi=" + Format.Bit(false);

                        return con.Query<frTalvaDex>(sql).ToList();
                    }


                }
                else if (Ulke == "Az")
                {
                    if (Tip == 1)
                    {
                        string sql = "select * from frFirma Where Anahtar Like '20000%'and Kullanildi=" + Format.Bit(false) + "and Aktif=" + Format.Bit(true) + " and Silindi=" + Format.Bit(false);

                        return con.Query<frTalvaDex>(sql).ToList();
                    }
                    else if (Tip == 2)
                    {
                        string sql = "select * from frFirma Where Anahtar Like '20000%'and Kullanildi=" + Format.Bit(true) + " and Silindi=" + Format.Bit(false);

                        return con.Query<frTalvaDex>(sql).ToList();
                    }
                    else
                    {
                        // For "Az" this fallback branch uses a shorter Anahtar prefix than the Tip
                        // 1 branch, so its LIKE pattern can match more Anahtar values than Tip 1
                        // does.
                        string sql = "select * from frFirma Where Anahtar Like '20%'and Kullanildi=" + Format.Bit(false) + "and Aktif=" + Format.Bit(true) + " and Silindi=" + Format.Bit(false);

                        return con.Query<frTalvaDex>(sql).ToList();
                    }


                }
                else
                {
                    // Returns an empty list for any other Ulke without touching the database.
                    return new List<frTalvaDex>();
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frTalvaDex>();
            }
        }
        /// <summary>
        /// Returns frFisDetay lines credited to one SaticiId, limited to Fis Tip 1, product lines
        /// (UrunId &gt; 0), and a Fis Tarih within the given bounds. Each row carries the Fis Tip
        /// and Tarih and the names of the customer, product and seller. Returns an empty list on
        /// failure.
        /// </summary>
        public static List<frFisDetay> BonusFaizi(System.Data.SqlClient.SqlConnection con, DateTime BasTarih, DateTime BitTarih, int SaticiId)
        {
            try
            {
                // The inner query computes the Fis-level and name columns per detail line with
                // correlated subqueries, and the outer query filters on them. The Tutar subquery
                // matches only the line's own Id, so it equals that line's Miktar*Fiyat, for
                // example 2 × 15 = 30. A missing customer or seller row gives NULL for CariAd or
                // Satici.
                string sql = $@"select T.Tip, T.CariAd, T.Tarih, T.FisId, T.UrunId, T.Fiyat, T.Miktar,t.Tutar,t.UrunAd,T.Satici,T.CariId from (
                            select fd.FisId, fd.CariId, fd.UrunId, fd.Fiyat, fd.Miktar,
                            (select Tip from frFis Where Id=fd.FisId)as Tip,
                            (select Ad from frCari Where Id=fd.CariId)as CariAd,
                            (select Tarih from frFis Where Id=fd.FisId)as Tarih,
                            (select Ad from frUrun Where Id=fd.UrunId)as UrunAd ,
                            (select sum (Miktar*Fiyat) from frFisDetay Where Id=fd.Id) as Tutar,
                            (select Ad from frKullanici Where Id=fd.SaticiId)as Satici
                            from frFisDetay fd Where SaticiId={SaticiId}
                            ) as T where T.Tip = 1 and UrunId >0 and t.Tarih>={Format.Trh(BasTarih, true)} and t.Tarih <={Format.Trh(BitTarih, true)}";

                return con.Query<frFisDetay>(sql).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frFisDetay>();
            }
        }

        /// <summary>
        /// Returns per-day, per-product sales totals for Fis Tip 1, 4 and 16 that are active, using
        /// the parameter-free query API with the dates written into the SQL text by Format.Trh.
        /// Returns an empty list on failure.
        /// </summary>
        public static List<UrunSatisMobil> UrunSatisMobil(System.Data.SqlClient.SqlConnection con, DateTime BasTarih, DateTime BitTarih)
        {
            try
            {
                // The sale moment is Tarih, or AcilisTarih when Tarih is NULL. The range test uses
                // the full datetime, and grouping uses only its date part. Grouping is by product
                // name, not Id, so two products with the same Ad are summed into one row. Rows are
                // sorted by day, and within a day by Tutar from highest to lowest.
                string sql = @"SELECT 
                            CAST(ISNULL(f.Tarih, f.AcilisTarih) AS DATE) AS SatisTarihi,
                            u.Ad AS UrunAd,
                            SUM(fd.Miktar) AS Miktar,
                            SUM(fd.Miktar * fd.Fiyat) AS Tutar
                            FROM 
                                frFisDetay fd
                            INNER JOIN 
                                frUrun u ON u.Id = fd.UrunId
                            INNER JOIN 
                                frFis f ON f.Id = fd.FisId
                            WHERE 
                                f.Aktif = 1 
                                AND f.Tip IN (1, 4,16) 
                                 AND ISNULL(f.Tarih, f.AcilisTarih) >= " + Format.Trh(BasTarih, true) + @"
                                 AND ISNULL(f.Tarih, f.AcilisTarih) <= " + Format.Trh(BitTarih, true) + @"
                            GROUP BY 
                            CAST(ISNULL(f.Tarih, f.AcilisTarih) AS DATE), u.Ad
                            ORDER BY 
                            SatisTarihi, Tutar DESC                        
                            ";

                return con.Query<UrunSatisMobil>(sql).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<UrunSatisMobil>();
            }
        }
        /// <summary>
        /// Returns every frYetki row for one user id, with no Aktif filter. Returns null on
        /// failure, after logging.
        /// </summary>
        public static List<frYetki> Yetki(System.Data.SqlClient.SqlConnection con, int KullaniciId)
        {
            try
            {
                string sql = $@"select * from frYetki Where KullaniciId={KullaniciId}";

                return con.Query<frYetki>(sql).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Returns frFisDetayHareket rows with Tarih at or after Bas. Each row is then given
        /// details from its detail line, its Fis and its table. Returns null on failure.
        /// </summary>
        public static List<frFisDetayHareket> FisDetayHareket(System.Data.SqlClient.SqlConnection con, DateTime Bas)
        {
            try
            {
                string sql = "select * from frFisDetayHareket Where Tarih >=" + Format.Trh(Bas, true);

                var d = con.Query<frFisDetayHareket>(sql).ToList();

                if (d != null && d.Count > 0)
                {
                    foreach (var item in d)
                    {
                        // The fields are filled in a chain: the detail line gives Fiyat, FisId and
                        // UrunAd; its Fis gives MasaId; that table gives MasaNo. If any step
                        // returns null, the later steps are skipped and those fields keep what the
                        // query mapped. A fully filled row costs three extra queries.
                        var fdetay = Bilgi.FisDetay(con, item.FisDetayId);
                        if (fdetay != null)
                        {
                            item.Fiyat = fdetay.Fiyat;
                            item.FisId = fdetay.FisId;
                            item.UrunAd = fdetay.UrunAd;
                            // Bilgi.Fis is called with both flags false here, unlike the call in
                            // Masa.
                            var fis = Bilgi.Fis(con, fdetay.FisId, false, false);
                            if (fis != null)
                            {
                                // MasaFissiz loads the table by the Fis's MasaId, and its Ad
                                // becomes the MasaNo text.
                                var masa = Bilgi.MasaFissiz(con, fis.MasaId);
                                if (masa != null)
                                {
                                    item.MasaNo = masa.Ad;
                                }

                            }

                        }

                    }

                }
                return d;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Returns up to 50 detail lines that still need printing. Each line belongs to an active
        /// Tip 16 Fis with no real Tarih, is marked for the print service, and has a product with a
        /// YaziciId above zero. A line also qualifies if it has never been printed or has been
        /// printed for fewer units than ordered. Returns null on failure.
        /// </summary>
        public static List<frFisDetay> Yazdirilmayanlar(System.Data.SqlClient.SqlConnection con)
        {
            try
            {
                // YazdirilacakMiktar is the part still to print: Miktar 5 with YazdirildiMiktar 2
                // gives 3. Dates up to 1900-01-01 (for Tarih) or before 1900-01-02 (for
                // YazdirildiTarih) are treated like NULL. TOP 50 with ORDER BY fd.Id returns the
                // oldest lines first, so more than 50 pending lines need repeated calls as earlier
                // ones get marked printed.
                string sql = @"SELECT TOP 50 
                                fd.Id,
                                fd.FisId,
                                fd.UrunId,
                                fd.Fiyat,
                                fd.KullaniciId,
                                fd.Miktar,
                                fd.YazdirildiMiktar,
                                f.MasaId,
                                f.Tarih,
                                u.Ad as UrunAd,
								u.YaziciId,
                                (fd.Miktar - fd.YazdirildiMiktar) AS YazdirilacakMiktar
                                FROM frFisDetay fd
                                INNER JOIN frFis f ON f.Id = fd.FisId
								inner join frUrun u on u.Id =fd.UrunId
                                WHERE f.Aktif = 1
                                AND F.TİP=16
                                AND fd.YazdirmaServisi=" + Format.Bit(true) + @"
                                AND (f.Tarih IS NULL OR f.Tarih <= '1900-01-01')
                                AND u.YaziciId > 0
                                AND (
                                    fd.YazdirildiTarih IS NULL 
                                    OR fd.YazdirildiTarih < '1900-01-02'
                                    OR fd.Miktar > fd.YazdirildiMiktar)
                              ORDER BY fd.Id";

                var d = con.Query<frFisDetay>(sql).ToList();

                return d;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Returns active Fis rows of Tip 18 whose Tarih is NULL or earlier than 1900-01-02. Both
        /// cases count as no date set. Returns null on failure.
        /// </summary>
        public static List<frFis> YazdirMasaAdisyon(System.Data.SqlClient.SqlConnection con)
        {
            try
            {
                string sql = @"select * from frFis Where Tip=18 and Aktif=1
                                AND (
                                    Tarih IS NULL 
                                    OR Tarih < '1900-01-02'
                                  ) ";

                var d = con.Query<frFis>(sql).ToList();

                return d;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Returns every inactive Fis, newest Id first, with Tutar summed over all its detail lines
        /// (no Aktif filter on them) and the user's name. Returns an empty list on failure.
        /// </summary>
        public static List<frFis> Silinen(System.Data.SqlClient.SqlConnection con)
        {
            try
            {
                string sql = @"select f.*,
                     (select sum(Miktar*Fiyat) from frFisDetay Where FisId=f.Id) as Tutar,
                     (select Ad from frKullanici Where Id= f.KullaniciId) as Kullanici
                     from frFis as f where Aktif=" + Format.Bit(false) + "order by Id desc";

                return con.Query<frFis>(sql).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frFis>();
            }
        }
        /// <summary>
        /// Returns inactive Fis rows within the date range, optionally for one user, each with its
        /// detail lines and payments loaded. The date bounds are always applied. A KullaniciId of
        /// zero or below removes only the user filter.
        /// </summary>
        public static List<frFis> SilinenFis(System.Data.SqlClient.SqlConnection con, DateTime BasTarih, DateTime BitTarih, int KullaniciId)
        {
            try
            {
                string sqltarih = " and f.Tarih >=" + Format.Trh(BasTarih, true) + " and f.Tarih <= " + Format.Trh(BitTarih, true);

                string sqldetay = "";

                if (KullaniciId > 0)
                {
                    sqldetay = $" and f.KullaniciId={KullaniciId}";
                }


                // The inner join on frKullanici drops any Fis whose KullaniciId has no user row.
                // The left join on frCari keeps a Fis without a customer, with Cari NULL.
                string sql = $@"select f.*,
                                c.Ad as Cari,
                                k.ad as Kullanici,
                                (select sum(Miktar*Fiyat) from frFisDetay Where FisId=f.Id) as Tutar
                                from frFis f 
                                left join frCari c on c.Id=f.CariId
                                inner join frKullanici k on k.Id=f.KullaniciId
                                Where f.Aktif=0 {sqltarih} {sqldetay}";

                var tumfisler = con.Query<frFis>(sql).ToList();

                foreach (var item in tumfisler)
                {

                    // SadeceAktif is false in both calls, so the lists include inactive detail
                    // lines and inactive payments. The date arguments have no effect here because
                    // Tarihli is false. This costs two extra queries for each Fis.
                    item.Detaylar = FisDetay(con, item.Id, 0, 0, false, false, DateTime.Today, DateTime.Today);

                    item.Odemeler = Odeme(con, item.Id, 0, false, false, DateTime.Today, DateTime.Today);


                }

                return tumfisler;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frFis>();
            }
        }
        /// <summary>
        /// Runs the stored procedure sp_ListGorev with one FirmaId parameter and maps its result
        /// set to frGorev. Returns an empty list on failure.
        /// </summary>
        public static List<frGorev> Gorev(System.Data.SqlClient.SqlConnection con, int FirmaId)
        {
            try
            {
                var t = new
                {
                    FirmaId = FirmaId
                };
                // This Dapper overload takes, in order: parameters, transaction (none), buffered
                // (true, so rows are read into memory before returning), command timeout
                // (int.MaxValue seconds) and command type. With that timeout, a slow procedure is
                // never stopped by the client.
                return con.Query<frGorev>("sp_ListGorev", t, null, true, int.MaxValue, System.Data.CommandType.StoredProcedure).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frGorev>();
            }
        }
        /// <summary>
        /// Returns frKategori rows filtered on the Aktif column, with the flag rendered into the
        /// SQL by Format.Bit. Returns an empty list on failure.
        /// </summary>
        public static List<frKategori> Kategori(System.Data.SqlClient.SqlConnection con, bool aktif)
        {
            try
            {
                aktif = true;

                string s = "select * from frKategori where Aktif = " + Format.Bit(aktif);

                return con.Query<frKategori>(s).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frKategori>();
            }
        }
        /// <summary>
        /// Returns every frKategori row, active or not, with no filter and no ordering.
        /// </summary>
        public static List<frKategori> KategoriTumu(System.Data.SqlClient.SqlConnection con, bool aktif)
        {
            try
            {
                string s = "select * from frKategori";

                return con.Query<frKategori>(s).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frKategori>();
            }
        }
        /// <summary>
        /// Returns customers whose Ad equals the given text exactly. It is an equality test, not
        /// LIKE, so partial names return nothing. Format.Str renders the value into the SQL text.
        /// </summary>
        public static List<frCari> CariAra(System.Data.SqlClient.SqlConnection con, string CariAd)
        {
            try
            {

                string s = "select * from frCari where Ad = " + Format.Str(CariAd);

                return con.Query<frCari>(s).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frCari>();
            }
        }
        /// <summary>
        /// Returns every product, active or inactive, in the given category. A caller can test the
        /// count to see whether a category still has products.
        /// </summary>
        public static List<frUrun> KategoriKontrol(System.Data.SqlClient.SqlConnection con, int KategoriId)
        {
            try
            {

                string s = $@"select * from frUrun where KategoriId = {KategoriId}";

                return con.Query<frUrun>(s).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }

        /// <summary>
        /// Returns the active categories that have at least one active product marked Dokunmatik,
        /// sorted by SiraNo and then Id.
        /// </summary>
        public static List<frKategori> Kategori(System.Data.SqlClient.SqlConnection con)
        {
            try
            {
                // The join gives one row per matching product, and GROUP BY folds these back into
                // one row per category. Because k.* is selected, every column of frKategori must
                // appear in the GROUP BY list. If a column is added to the table and not listed
                // here, the query fails and the method returns an empty list.
                string s = @"select
                                    k.*
                                    from frKategori k
                                    inner join frUrun u on u.KategoriId = k.Id
                                    where k.Aktif = 1 and u.Dokunmatik=1 and u.Aktif=1
                                    group by k.Ad, k.Id,k.SiraNo, k.Aktif
                                    order by SiraNo,Id";

                return con.Query<frKategori>(s).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frKategori>();
            }
        }
        /// <summary>
        /// Returns all frSatisLog entries, newest Id first, with the product name and user name
        /// joined in. Because both joins are inner, an entry whose product or user row is missing
        /// is left out.
        /// </summary>
        public static List<frSatisLog> SatisLog(System.Data.SqlClient.SqlConnection con)
        {
            try
            {
                string s = @"select
                    k.Id,
                    kl.Ad as Kullanici,
                    u.Ad as Urun,
                    k.Tarih,
                    k.Aciklama,
                    k.EskiMiktar,
                    k.YeniMiktar
                    from frSatisLog k
                    inner join frUrun u on u.Id = k.UrunId
                    inner join frKullanici kl on kl.Id =k.KullaniciId
                    order by Id desc";

                return con.Query<frSatisLog>(s).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frSatisLog>();
            }
        }

        /// <summary>
        /// Returns the frLog rows with Gon=0. Returns null on failure, after logging to the same
        /// database.
        /// </summary>
        public static List<frLog> LogListe(System.Data.SqlClient.SqlConnection con)
        {
            try
            {
                string sql = "select * from frLog Where Gon=0";

                return con.Query<frLog>(sql).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Returns products with their category name, either active (Aktif true) or inactive (Aktif
        /// false), optionally limited to one category, sorted by Ad. The left join keeps products
        /// whose category is missing, with Kategori NULL.
        /// </summary>
        public static List<frUrun> Urunler(System.Data.SqlClient.SqlConnection con, int KategoriId, bool Aktif)
        {
            try
            {

                string sqlk = "";
                string sqla = "Where u.Aktif=1";

                if (Aktif == false)
                {
                    sqla = "Where u.Aktif=0";
                }
                // A KategoriId of zero or below adds no category filter.
                if (KategoriId > 0)
                {
                    sqlk = $"and u.KategoriId={KategoriId}";
                }


                string sql = $@"select u.*,
                            k.Ad as Kategori
                            from frUrun u
                            left join frKategori k on k.Id=u.KategoriId
                            {sqla}{sqlk}
                            order by u.Ad";

                return con.Query<frUrun>(sql).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }
        /// <summary>
        /// Returns active products with stock for one depot, plus stock value at purchase and sale
        /// prices. The depot test sits in the join condition, not in WHERE, so products with no
        /// frStok row for that depot still appear, with 0 values. For example, Stok 4 with
        /// AlisFiyat 2.5 gives AlisToplam 10.
        /// </summary>
        public static List<frUrun> UrunlerStok(System.Data.SqlClient.SqlConnection con, int DepoId)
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
                            left join frStok s on s.UrunId=u.Id and s.DepoId={DepoId}
                            Where u.Aktif=1";

                return con.Query<frUrun>(sql).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }

        /// <summary>
        /// Returns active products with stock worked out by dbo.fnc_Stok for one depot, sorted by
        /// that stock from highest to lowest. An urunId of 0 returns all products, and any other
        /// value returns only that product. The inner join on frKategori leaves out products
        /// without a matching category, unlike UrunlerStok's left join. The function is called
        /// three times per row.
        /// </summary>
        public static List<frUrun> UrunlerStokFnc(System.Data.SqlClient.SqlConnection con, int depoId, int urunId)
        {
            try
            {
                string sql = @"
                        SELECT 
                            u.Id,
                            u.Ad,
                            u.AlisFiyat,
                            u.SatisFiyat,
                            u.KdvOrani,
                            kt.Ad AS Kategori,
                            u.Barkod,
                            u.CariId,
                            COALESCE(dbo.fnc_Stok(u.Id, @depoId), 0) AS Stok,
                            COALESCE(dbo.fnc_Stok(u.Id, @depoId), 0) * u.AlisFiyat AS AlisToplam,
                            COALESCE(dbo.fnc_Stok(u.Id, @depoId), 0) * u.SatisFiyat AS SatisToplam
                        FROM frUrun u
                        INNER JOIN frKategori kt ON kt.Id = u.KategoriId
                        WHERE u.Aktif = 1
                          AND (@urunId = 0 OR u.Id = @urunId)
                        ORDER BY Stok DESC;";

                // The anonymous object's property names bind to @depoId and @urunId, so these
                // values are sent as parameters and are not spliced into the text.
                return con.Query<frUrun>(sql, new { depoId, urunId }).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }
        /// <summary>
        /// Returns all active frDepo rows in no set order. Returns an empty list on failure.
        /// </summary>
        public static List<frDepo> Depo(System.Data.SqlClient.SqlConnection con)
        {
            try
            {

                string sql = $@"select * from frDepo Where Aktif=1";

                return con.Query<frDepo>(sql).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frDepo>();
            }
        }
        /// <summary>
        /// Returns active products whose stock in depot 1 is below their Minimal level, with
        /// products that have no Minimal (0 or less) left out. It builds on UrunlerStok, which
        /// returns an empty list rather than null on failure, so the Where call has a list to work
        /// on.
        /// </summary>
        public static List<frUrun> UrunlerMinimal(System.Data.SqlClient.SqlConnection con)
        {
            try
            {
                // For example, Minimal 10 with Stok 4 is included. Minimal 10 with Stok 10 is not,
                // because the test is strictly greater. A product with no stock row has Stok 0 and
                // is included whenever Minimal is positive.
                return UrunlerStok(con, 1).Where(u => u.Minimal > 0 && u.Minimal > u.Stok).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }
        /// <summary>
        /// Returns the active products marked Dokunmatik in one category, sorted by SiraNo. The
        /// inner join leaves out every product when the category row itself does not exist.
        /// </summary>
        public static List<frUrun> UrunlerButon(System.Data.SqlClient.SqlConnection con, int KategoriId)
        {
            try
            {

                string sql = $@"select u.*,
                            k.Ad as Kategori
                            from frUrun u
                            inner join frKategori k on u.KategoriId=k.Id
                            Where KategoriId={KategoriId} and u.Aktif=1 and u.Dokunmatik=1 
                            order by u.SiraNo";

                return con.Query<frUrun>(sql).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }

        /// <summary>
        /// Searches active products whose Ad or Barkod contains the given text. It returns a
        /// reduced set of columns and the category name, with an empty string in place of a missing
        /// category.
        /// </summary>
        public static List<frUrun> UrunAra(System.Data.SqlClient.SqlConnection con, string kelime)
        {
            try
            {
                string s = @"select u.Id, u.Ad,u.KategoriId,u.SatisFiyat,u.Barkod,
                              isnull((k.Ad),'') as Kategori 
                              from frUrun u
                              left join frKategori k on k.Id = u.KategoriId
                              Where u.Aktif=1 and (u.Ad like @kelime or u.Barkod like @kelime)";
                // The text is wrapped in % on both sides and sent as a parameter. Any % or _
                // inside kelime still acts as a LIKE wildcard. An empty kelime gives "%%", which
                // matches every active product with a non-null Ad or Barkod.
                return con.Query<frUrun>(s, new { kelime = "%" + kelime + "%" }).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }
        /// <summary>
        /// Returns the active Fis rows for one customer, except Tip 10, sorted by Tarih, each with
        /// its customer name and its detail lines attached. Returns an empty list on failure.
        /// </summary>
        public static List<frFis> EkstreCariFis(System.Data.SqlClient.SqlConnection con, int CariId)
        {
            try
            {
                // The Tip test sits inside each subquery, so each Fis gets a sum in at most one of
                // the two columns. Tip 1, 4 or 5 fills Borc and Tip 3 or 6 fills Alacak, and the
                // other column is NULL. Any other Tip leaves both NULL. Only active detail lines
                // are summed.
                string sql = $@"
                            select f.*,
                            (select sum(Miktar*Fiyat) from frFisDetay Where FisId=f.Id and Aktif=1 and f.Tip in(1,4,5))as Borc,
                            (select sum(Miktar*Fiyat) from frFisDetay Where FisId=f.Id and Aktif=1 and f.Tip in(3,6))as Alacak,
                            c.Ad
                            from frFis f  
                            left join frCari c on c.Id=f.CariId
                            Where f.CariId={CariId} and f.Aktif=1 and f.Tip!=10 order by Tarih
                            ";

                var fisler = con.Query<frFis>(sql).ToList();

                foreach (var fs in fisler)
                {
                    // Detail lines are loaded with SadeceAktif false, so the attached list can
                    // include inactive lines that Borc and Alacak above did not count. There is
                    // one extra query per Fis.
                    var detaylar = FisDetay(con, fs.Id, 0, 0, false, false, DateTime.Today, DateTime.Today);
                    if (detaylar != null && detaylar.Count > 0)
                    {
                        // Detaylar is created only when lines exist, so a Fis without lines keeps
                        // whatever value the mapping gave the property.
                        if (fs.Detaylar == null)
                        {
                            fs.Detaylar = new List<frFisDetay>() { };
                        }
                        fs.Detaylar.AddRange(detaylar);
                    }


                }

                return fisler;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frFis>();
            }
        }
        /// <summary>
        /// Runs the stored procedure sp_ListKasa for the date range, then fills each returned
        /// line's OdemeTipi with a Bilgi lookup by FisId. Lines from the same Fis repeat that
        /// lookup.
        /// </summary>
        public static List<frFisDetay> Kasa(System.Data.SqlClient.SqlConnection con, DateTime BasTarih, DateTime BitTarih)
        {
            try
            {
                var t = new
                {
                    BasTarih = BasTarih,
                    BitTarih = BitTarih
                };
                // Same Dapper overload as in Gorev: buffered, no transaction, and a command
                // timeout of int.MaxValue seconds.
                var fisDetaylar = con.Query<frFisDetay>("sp_ListKasa", t, null, true, int.MaxValue, System.Data.CommandType.StoredProcedure).ToList();

                foreach (var item in fisDetaylar)
                {
                    item.OdemeTipi = Bilgi.OdemeTipi(con, item.FisId);

                }
                return fisDetaylar;
            }
            catch (Exception ex)
            {
                // The log write uses a fresh connection from dbHelper.con(90) in place of the
                // connection that was passed in. The new connection is not disposed here.
                dbHelper db = new dbHelper();
                con = db.con(90);

                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frFisDetay>();
            }
        }
        /// <summary>
        /// Returns the movement history of one product in one depot, oldest first. Each line gets a
        /// display time, a label, a direction (SafDeger) and the running stock after that movement
        /// (Stok). Only active lines of Fis other than Tip 10 are included, where the depot is the
        /// Fis's source or target.
        /// </summary>
        public static List<frFisDetay> UrunHareket(System.Data.SqlClient.SqlConnection con, int UrunId, int DepoId)
        {
            try
            {


                // The Tutar subquery matches only the line's own Id and only when UrunId > 0, so
                // it is that line's Miktar*Fiyat. The running stock worked out below depends on
                // this ascending Tarih order.
                string sql = $@"select fd.*,
				u.ad as UrunAd,
				f.Tip as Tip,
			    (select sum (Miktar*Fiyat) from frFisDetay Where Id=fd.Id and UrunId>0)as Tutar,
		    	f.Tarih as Tarih,
                f.KaynakId,
                f.HedefId,
				c.Ad as CariAd
				from frFisDetay fd
				left join frUrun u on u.Id=fd.UrunId
				inner join frFis f on f.Id=fd.FisId
				left join frCari c on c.Id=fd.CariId
			    Where fd.Aktif=1 and f.Tip!=10 and fd.UrunId={UrunId}
                and (f.KaynakId = {DepoId} or f.HedefId = {DepoId} )
			    order by f.Tarih asc";

                var d = con.Query<frFisDetay>(sql).ToList();

                // Running stock for this product in this depot, starting from 0 at the first
                // returned movement. It is not read from frStok.
                decimal hesap = 0;
                foreach (var item in d)
                {
                    // Hour and minute are padded to two digits, so 9:05 becomes "09:05" and 14:30
                    // stays "14:30".
                    string hr = item.Tarih.Hour.ToString();
                    string dk = item.Tarih.Minute.ToString();

                    if (hr.Length == 1)
                        hr = "0" + hr;
                    if (dk.Length == 1)
                        dk = "0" + dk;

                    item.Saat = hr + ":" + dk;

                    // When the customer name is NULL from the left join, a fixed label is used for
                    // the retail sale and retail return types.
                    if (item.CariAd == null && item.Tip == (int)fisTipi.UrunSatisi)
                        item.CariAd = "Perakende Satış";
                    if (item.CariAd == null && item.Tip == (int)fisTipi.IadeAlim)
                        item.CariAd = "Perakende İade";

                    // StrFiyat and strTutar are set only for positive amounts. Zero or negative
                    // values leave them unset.
                    if (item.Fiyat > 0)
                        item.StrFiyat = item.Fiyat.ToString("n2");

                    if (item.Tutar > 0)
                        item.strTutar = item.Tutar.ToString("n2");

                    // Each type adds or subtracts Miktar from the running stock and sets SafDeger
                    // to +1 or -1. A Tip not listed here leaves the stock, IslemTipi and SafDeger
                    // unchanged.
                    switch (item.Tip)
                    {
                        case (int)fisTipi.UrunSatisi:
                            item.IslemTipi = "Ürün Satışı";
                            item.SafDeger = -1;
                            hesap = hesap - item.Miktar;

                            break;
                        case (int)fisTipi.Uretim:
                            item.IslemTipi = "Üretim";
                            item.SafDeger = 1;
                            hesap = hesap + item.Miktar;

                            break;
                        case (int)fisTipi.FaturaGiris:
                            item.IslemTipi = "Fatura Girişi ";
                            item.SafDeger = 1;
                            hesap = hesap + item.Miktar;

                            break;
                        case (int)fisTipi.FaturaCikis:
                            item.IslemTipi = "Fatura Çıkışı";
                            item.SafDeger = -1;
                            hesap = hesap - item.Miktar;
                            break;
                        case (int)fisTipi.IadeAlim:
                            item.IslemTipi = "İade Alımı";
                            item.SafDeger = 1;
                            hesap = hesap + item.Miktar;
                            break;
                        // A count sets the stock to its Miktar rather than adding to it, and does
                        // not set SafDeger. After purchases of 10 and a count of 7, the running
                        // stock is 7.
                        case (int)fisTipi.Sayim:
                            item.IslemTipi = "Sayım";
                            hesap = item.Miktar;
                            break;
                        // Both depot names are loaded for every transfer line. That is two
                        // Bilgi.Depo queries per line, and a name is used only when the returned
                        // depot has an Id above zero.
                        case (int)fisTipi.DepoTransfer:




                            var kaynakDepo = Bilgi.Depo(con, item.KaynakId);
                            string kds = "";
                            string dhs = "";

                            if (kaynakDepo.Id > 0)
                            {
                                kds = kaynakDepo.Ad;
                            }
                            var hedefDepo = Bilgi.Depo(con, item.HedefId);

                            if (hedefDepo.Id > 0)
                            {
                                dhs = hedefDepo.Ad;
                            }
                            // The two checks are independent. If KaynakId and HedefId both equal
                            // DepoId, both run: the stock is reduced and then increased by the
                            // same Miktar, so it ends unchanged, and the second label and SafDeger
                            // 1 overwrite the first.
                            if (item.KaynakId == DepoId)
                            {
                                item.IslemTipi = "Depo Transfer Giden. Alıcı Depo  : " + dhs;
                                item.SafDeger = -1;
                                hesap = hesap - item.Miktar;
                            }
                            if (item.HedefId == DepoId)
                            {
                                item.IslemTipi = "Depo Transfer Gelen. Gönderen Depo : " + kds;
                                item.SafDeger = 1;
                                hesap = hesap + item.Miktar;
                            }

                            break;
                        case (int)fisTipi.MasaSatis:
                            item.IslemTipi = "MasaSatis";
                            item.SafDeger = -1;
                            hesap = hesap - item.Miktar;
                            break;
                        case (int)fisTipi.PaketServis:
                            item.IslemTipi = "Paet Servis";
                            item.SafDeger = -1;
                            hesap = hesap - item.Miktar;
                            break;
                    }

                    // Each row shows the stock after its own movement. Sale 3, then invoice in 10,
                    // then count 5 gives Stok -3, 7, 5.
                    item.Stok = hesap;
                }




                return d;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frFisDetay>();
            }
        }
        /// <summary>
        /// Returns sales grouped by product and by sale price for active Fis of Tip 1, 4, 16 and
        /// 17, optionally for one cashier, with purchase cost and profit. Kasiyer is always
        /// returned as an empty string. The range ends are passed through Tarih.GunBasi and
        /// Tarih.GunSonu before they are written into the SQL.
        /// </summary>
        public static List<UrunSatisGroup> UrunSatisGroup(System.Data.SqlClient.SqlConnection con, DateTime BasTarih, DateTime BitTarih, int KasiyerId)
        {
            try
            {
                BasTarih = Tarih.GunBasi(BasTarih);
                BitTarih = Tarih.GunSonu(BitTarih);

                // Grouping includes fd.Fiyat, so one product sold at two prices gives two rows.
                // Profit uses the product's current AlisFiyat: 3 units at 10 with AlisFiyat 6
                // gives ToplamTutar 30, AlisToplam 18 and Kar 12. The date tested is Tarih unless
                // it is NULL or 1900-01-01, in which case AcilisTarih is used. Fis with neither
                // date set are left out.
                string sql1 = @"SELECT 
                                    '' AS Kasiyer,
                                    fd.UrunId,
                                    u.Ad AS UrunAd,
                                    u.KategoriId,
                                    u.AlisFiyat,
                                    fd.Fiyat AS SatisFiyat,
                                    SUM(fd.Miktar) AS Miktar,
                                    SUM(fd.Miktar) * fd.Fiyat AS ToplamTutar,
                                    u.AlisFiyat * SUM(fd.Miktar) AS AlisToplam,
                                    (SUM(fd.Miktar) * fd.Fiyat) - (u.AlisFiyat * SUM(fd.Miktar)) AS Kar
                                FROM frFisDetay fd
                                INNER JOIN frFis f ON f.Id = fd.FisId
                                INNER JOIN frUrun u ON u.Id = fd.UrunId
                                WHERE 
                                    f.Aktif = 1
                                    AND f.Tip IN (1,4,16,17)
                                    AND fd.UrunId > 0
                                    AND (@KasiyerId = 0 OR f.KullaniciId = @KasiyerId)
                                    AND (
                                        ISNULL(f.Tarih, '1900-01-01') <> '1900-01-01' 
                                        OR ISNULL(f.AcilisTarih, '1900-01-01') <> '1900-01-01'
                                    )
                                    AND (
                                        ISNULL(NULLIF(f.Tarih, '1900-01-01'), f.AcilisTarih) 
                                        BETWEEN " + Format.Trh(BasTarih, true) + " AND " + Format.Trh(BitTarih, true) + @"
                                    )
                                GROUP BY 
                                    fd.UrunId,
                                    fd.Fiyat,
                                    u.Ad,
                                    u.KategoriId,
                                    u.AlisFiyat
                                ORDER BY 
                                    u.Ad;";

                // KasiyerId is sent as a parameter. A value of 0 turns off the cashier filter
                // through the @KasiyerId = 0 test in the SQL.
                return con.Query<UrunSatisGroup>(sql1, new { KasiyerId }).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<UrunSatisGroup>();
            }
        }
        /// <summary>
        /// Returns customers with their balance: Borc from Fis Tip 1, 4, 5, 16 and 17, Alacak from
        /// Tip 3 and 6, counting active Fis only. A positive CariId returns that customer whatever
        /// its Aktif flag. Otherwise all active customers are returned, sorted by Ad.
        /// </summary>
        public static List<frCari> Cari(System.Data.SqlClient.SqlConnection con, int CariId)
        {
            try
            {
                string s = "";
                if (CariId > 0)
                {
                    s = $" Where Id={CariId}";
                }
                else
                {
                    s = $" Where Aktif=1";
                }

                // ISNULL turns a customer with no Fis into 0 rather than NULL. For example, Borc
                // 500 and Alacak 200 give Hesap 300, and a customer with only Alacak 200 gets
                // Hesap -200. Detail lines are summed whatever their own Aktif flag.
                string sql = $@"
                            select
                            T.Id, T.Aktif, T.Ad, T.Tip, T.Telefon, (T.Borc ) as Borc, T.Alacak,T.Adres,
                            (T.Borc - T.Alacak) as Hesap
                            from (
                            select c.*,
                            isnull((
                            (select sum(Miktar*Fiyat) as Borc from frFisDetay as fd
                            inner Join frFis f on f.Id=fd.FisId
                            Where f.CariId= c.Id and f.Tip in(1,4,5,16,17) 
                            and f.Aktif=1)
                            ),0) as Borc,
                            isnull((
                            (select sum(Miktar*Fiyat) as Alacak from frFisDetay as fd
                            inner Join frFis f on f.Id=fd.FisId
                            Where f.CariId= c.Id and f.Tip in(3,6)
                            and f.Aktif=1)
                            ),0) as Alacak
                            from frCari c {s}
                            ) as T order by Ad";

                return con.Query<frCari>(sql).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frCari>();
            }
        }
        /// <summary>
        /// Returns active Fis with customer and user names, filtered by optional date range, type
        /// and user, and sorted by Tarih in either direction. With Detay set, each Fis also gets
        /// its detail lines and active payments, and from these the discount, total with add-ons,
        /// paid amount and remaining amount are worked out.
        /// </summary>
        public static List<frFis> Fis(System.Data.SqlClient.SqlConnection con, bool Tarihli, DateTime BasTarih, DateTime BitTarih, int Tip, bool TarihTersSirala, bool Detay, int KullaniciId)
        {
            try
            {
                string sqltarih = "";
                string sqlfistip = "";

                string sqldetay = "";

                string sqlsiralama = "order by f.Tarih asc";

                BasTarih = Tarih.GunBasi(BasTarih);
                BitTarih = Tarih.GunSonu(BitTarih);

                // With Tarihli false, no date filter is added, even though the bounds were passed
                // through GunBasi/GunSonu above.
                if (Tarihli)
                {
                    sqltarih = "and f.Tarih >=" + Format.Trh(BasTarih, true) + "  and f.Tarih <= " + Format.Trh(BitTarih, true);

                    // For table sales, the range is tested on AcilisTarih rather than Tarih.
                    // Sorting still uses f.Tarih.
                    if (Tip == (int)fisTipi.MasaSatis)
                        sqltarih = "and f.AcilisTarih >=" + Format.Trh(BasTarih, true) + "  and f.AcilisTarih <= " + Format.Trh(BitTarih, true);


                }
                if (Tip > 0)
                {
                    sqlfistip = $"and f.Tip={Tip}";

                    // 116 selects three types at once, 1, 16 and 17. Any other positive Tip
                    // filters on that single value, and 0 or below means all types.
                    if (Tip == 116)
                        sqlfistip = "and f.Tip in (1,16,17)";
                }


                if (KullaniciId > 0)
                {
                    sqldetay = $" and f.KullaniciId={KullaniciId}";
                }
                if (TarihTersSirala)
                {
                    sqlsiralama = "order by f.Tarih desc";

                }

                // Tutar counts only active product lines (UrunId > 0) that are not Ikram, so
                // discount lines with negative UrunId are not included. IlavelerTutar adds the
                // Fiyat of all active add-ons on the Fis. The inner join on frKullanici leaves out
                // a Fis whose user row is missing.
                string sql = $@"select f.*,
                                c.Ad as Cari,
                                k.ad as Kullanici,
                                (select sum(Miktar*Fiyat) from frFisDetay Where Aktif=1 and FisId=f.Id and UrunId>0 and isnull(Ikram, 0) = 0) as Tutar,
                                (SELECT ISNULL(SUM(Fiyat), 0) FROM frFisDetayIlave WHERE FisId = f.Id AND Aktif = 1) as IlavelerTutar
                                from frFis f 
                                left join frCari c on c.Id=f.CariId
                                inner join frKullanici k on k.Id=f.KullaniciId
                                Where f.Aktif=1 {sqltarih} {sqlfistip}{sqldetay}
                                {sqlsiralama} ";

                var fisler = con.Query<frFis>(sql).ToList();

                foreach (var fis in fisler)
                {
                    // Same two-digit time formatting as in UrunHareket, giving for example
                    // "08:07".
                    string hr = fis.Tarih.Hour.ToString();
                    string dk = fis.Tarih.Minute.ToString();

                    if (hr.Length == 1)
                        hr = "0" + hr;
                    if (dk.Length == 1)
                        dk = "0" + dk;

                    fis.Saat = hr + ":" + dk;

                    // A Fis with CariId 0 has no customer row from the left join, so it gets a
                    // fixed label.
                    if (fis.CariId == 0)
                    {
                        fis.Cari = "Perakende";
                    }


                    // Without Detay, Detaylar, Odemeler and the worked-out amounts below keep the
                    // values from the query mapping, and no extra queries run.
                    if (Detay)
                    {
                        fis.Detaylar = FisDetay(con, fis.Id, 0, 0, false, false, DateTime.Today, DateTime.Today);
                        if (fis.Detaylar == null)
                        {
                            fis.Detaylar = new List<frFisDetay>();
                        }

                        // Discount lines are stored as detail rows with UrunId -1. The Fiyat of the
                        // active ones is summed directly, without Miktar, to get the discount amount.
                        fis.IskontoTutar = fis.Detaylar.Where(u => u.UrunId == -1 && u.Aktif).Sum(u => u.Fiyat);

                        // Discount lines are normally stored with a negative Fiyat. The sign is
                        // flipped so that IskontoTutar is a positive amount: -5 becomes 5.
                        if (fis.IskontoTutar < 0)
                        {
                            fis.IskontoTutar = fis.IskontoTutar * -1;
                        }
                        // Only active payments are loaded for the paid amount (SadeceAktif true),
                        // while the detail lines above include inactive ones.
                        fis.Odemeler = Odeme(con, fis.Id, 0, true, false, DateTime.Today, DateTime.Today);
                        if (fis.Odemeler == null)
                        {
                            fis.Odemeler = new List<frOdeme>();
                        }
                        // For example, Tutar 100 with add-ons 10 gives IlaveliTutar 110.
                        fis.IlaveliTutar = fis.Tutar + fis.IlavelerTutar;

                        fis.OdenenTutar = fis.Odemeler.Sum(u => u.Tutar);

                        // Continuing the example, payments of 50 and a discount of 5 leave
                        // KalanTutar 110 - (50 + 5) = 55. Overpayment gives a negative value.
                        fis.KalanTutar = fis.IlaveliTutar - (fis.OdenenTutar + fis.IskontoTutar);

                    }

                }

                return fisler;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frFis>();
            }
        }
        /// <summary>
        /// Returns detail lines joined with product, Fis and user data: line total, add-on total
        /// and total with add-ons. Either a single Fis is chosen by a positive FisId, or every Fis
        /// except Tip 10 is used. The results can be narrowed by customer, product and active flag.
        /// </summary>
        public static List<frFisDetay> FisDetay(System.Data.SqlClient.SqlConnection con, int FisId, int CariId, int UrunId, bool SadeceAktif, bool Tarihli, DateTime BasTarih, DateTime BitTarih)
        {
            try
            {
                string sqlfistip = "";
                string sqlaktif = "";
                string sqlfisId = "";
                string sqlUrun = "";
                // Exactly one of these two fragments supplies the WHERE, so the optional filters
                // below can always begin with "and".
                if (FisId > 0)
                {
                    sqlfisId = $" Where fd.FisId={FisId}";
                }
                else
                {
                    sqlfisId = $" Where f.Tip!=10";
                }


                // The customer filter tests the Fis's CariId, not the line's own CariId.
                if (CariId > 0)
                {
                    sqlfistip = $" and f.CariId={CariId}";
                }
                if (UrunId > 0)
                {
                    sqlUrun = $" and fd.UrunId={UrunId}";
                }

                if (SadeceAktif)
                {
                    sqlaktif = " and fd.Aktif=1";
                }


                // The product join is a left join, so lines with a UrunId that has no product row
                // (such as discount lines) are kept, with UrunAd NULL. The add-on sums here
                // include every frFisDetayIlave row for the line, with no Aktif filter.
                string sql = $@"
                                SELECT 
                                    fd.*,
                                    u.Ad as UrunAd,
                                    u.KdvOrani AS KdvYuzde,
                                    u.Tartim AS Tartim,
                                    f.Tip AS Tip,
                                    u.AlisFiyat AS AlisFiyat,
                                    (fd.Miktar * fd.Fiyat) AS Tutar,
                                    ISNULL((SELECT SUM(i.Fiyat) FROM frFisDetayIlave i WHERE i.FisDetayId = fd.Id), 0) AS IlaveTutar,
                                    (fd.Miktar * fd.Fiyat) + ISNULL((SELECT SUM(i.Fiyat) FROM frFisDetayIlave i WHERE i.FisDetayId = fd.Id), 0) AS IlaveliTutar,
                                    f.Tarih AS Tarih,
                                    k.Id AS KullaniciId
                                FROM frFisDetay fd
                                LEFT JOIN frUrun u ON u.Id = fd.UrunId
                                INNER JOIN frFis f ON f.Id = fd.FisId
                                LEFT JOIN frKullanici k ON k.Id = f.KullaniciId
                                {sqlfisId}{sqlfistip}{sqlUrun}{sqlaktif}";

                var detaylar = con.Query<frFisDetay>(sql).ToList();

                foreach (var item in detaylar)
                {
                    // Lines with a negative UrunId get a fixed label, since the left join left
                    // their name NULL.
                    if (item.UrunId < 0)
                    {
                        item.UrunAd = "Iskonto";
                    }

                    // Ikram lines get a marker added to the name and a Tutar of 0. IlaveTutar and
                    // IlaveliTutar keep the values the query worked out.
                    if (item.Ikram)
                    {
                        item.UrunAd = item.UrunAd + " (İKRAM)";
                        item.Tutar = 0;
                    }
                }

                return detaylar;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frFisDetay>();
            }
        }

        /// <summary>
        /// Returns payments joined with their Fis date, Fis type and user id, optionally for one
        /// Fis, only active payments, one Fis type, or a payment date range.
        /// </summary>
        public static List<frOdeme> Odeme(System.Data.SqlClient.SqlConnection con, int FisId, int FisTip, bool SadeceAktif, bool Tarihli, DateTime BasTarih, DateTime BitTarih)
        {
            try
            {
                BasTarih = Tarih.GunBasi(BasTarih);
                BitTarih = Tarih.GunSonu(BitTarih);
                string sqlfisId = "";
                string sqlaktif = "";
                string sqltarih = "";
                string sqlfisTip = "";
                // The WHERE clause is put together from fragments. A positive FisId opens it and
                // SadeceAktif adds "and". Without FisId, SadeceAktif opens it itself. If neither
                // applies, the placeholder "Where 1=1" is used, so the type and date fragments can
                // always begin with "and".
                if (FisId > 0)
                {
                    sqlfisId = $" Where o.FisId={FisId} ";
                }
                if (SadeceAktif)
                {
                    if (FisId > 0)
                    {
                        sqlaktif = " and o.Aktif=1 ";
                    }
                    else
                    {
                        sqlaktif = " Where o.Aktif=1";
                    }
                }
                else if (FisId == 0)
                {
                    // The constant-true condition only starts the clause. It filters nothing.
                    sqlaktif = " Where 1=1";
                }

                // The type filter tests the joined Fis's Tip, not a column of the payment.
                if (FisTip > 0)
                {
                    sqlfisTip = $" and f.Tip={FisTip}";
                }
                // The date filter tests the payment's own Tarih column, while the selected Tarih
                // alias comes from the Fis.
                if (Tarihli)
                {
                    sqltarih = "and o.Tarih >=" + Format.Trh(BasTarih, true) + "  and o.Tarih <= " + Format.Trh(BitTarih, true);
                }


                string sql = $@"select o.*,
                            f.Tarih as Tarih,
                            f.Tip as Tip,
                            k.Id as KullaniciId
                            from frOdeme o
                            inner join frFis f on f.Id=o.FisId
                            left join frKullanici k on k.Id=f.KullaniciId
                          {sqlfisId}{sqlaktif}{sqlfisTip}{sqltarih}";

                return con.Query<frOdeme>(sql).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frOdeme>();
            }
        }

        /// <summary>
        /// Returns inactive Fis with Tarih at or after bas, each with all of its detail lines and
        /// payments, inactive ones included. There are two extra queries per Fis. Returns an empty
        /// list on failure.
        /// </summary>
        public static List<frFis> SunucuFis(System.Data.SqlClient.SqlConnection con, DateTime bas)
        {
            try
            {

                string sql = "select * from frFis Where Aktif=0 and Tarih >=" + Format.Trh(bas, true);

                var fisler = con.Query<frFis>(sql).ToList();

                foreach (var item in fisler)
                {
                    item.Detaylar = FisDetay(con, item.Id, 0, 0, false, false, DateTime.Today, DateTime.Today);
                    item.Odemeler = Odeme(con, item.Id, 0, false, false, DateTime.Today, DateTime.Today);
                }
                return fisler;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frFis>();
            }
        }

    }
}
