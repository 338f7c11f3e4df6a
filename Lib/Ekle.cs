/*
 * Writes the program's records into SQL Server through Dapper. Each static method builds one or
 * more T-SQL statements by splicing Format-helper output and raw numbers into the SQL text, runs
 * them on the SqlConnection it is given, and returns an int or bool. Most save methods treat an Id
 * above zero as an update and return that same Id; otherwise they insert and return the new row's
 * SCOPE_IDENTITY. Failures are caught, passed to Log.Yzdb with the class and method name, and
 * turned into 0 or false. Receipt lines feed StokHesapla, product updates feed TabloLog, and
 * restaurant-mode writes stamp frBilgi through SonVtIslem.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks; using System.Reflection;
using System.Net; using System.Net.Http;
using System.Threading;
using Dapper;

using RestSharp;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Newtonsoft.Json.Linq; using System.IO;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Management;
using Microsoft.CSharp.RuntimeBinder;

namespace Lib
{
    /// <summary>
    /// Holds only static methods and no fields. Calls share nothing except the connection passed in
    /// and globals such as Ayar and Global, so any method can be called on its own in any order.
    /// </summary>
    public class Ekle
    {
        /// <summary>
        /// Saves a frYetki row. When t.Id is above zero it rewrites Ad, KullaniciId and Durum and
        /// returns t.Id; otherwise it inserts and returns the new identity. A result of 0 means the
        /// insert produced no row or an exception was logged.
        /// </summary>
        public static int Yetki(SqlConnection con,frYetki t)
        {
            // Sonuc stays 0 unless a branch finishes, so callers can read 0 as "not saved".
            int Sonuc = 0;
            try
            {
                string sorguTxt = "";
                // The sign of the Id picks the branch. A freshly built frYetki with Id 0 is
                // inserted, and so is one with a negative Id.
                if (t.Id > 0)
                {
                    sorguTxt = string.Format(@"UPDATE [frYetki]
                                   SET [Ad] = {0}
                                      ,[KullaniciId] = {1}
                                      ,[Durum] = {2}
                                     WHERE Id = {3}", Format.Str(t.Ad), t.KullaniciId, Format.Bit(t.Durum), t.Id);
                    // The row count from Execute is discarded, so t.Id is returned even when no
                    // row has that Id and nothing was changed.
                    con.Execute(sorguTxt);
                    Sonuc = t.Id;
                }
                else
                {
                    // SCOPE_IDENTITY runs in the same batch, so it returns the identity created by
                    // this INSERT and not one from another session. Dapper converts its numeric
                    // value to int, and FirstOrDefault yields 0 if no row comes back.
                    string Sorgu = string.Format(@"INSERT INTO [frYetki]
                                   ([Ad]
                                   ,[KullaniciId]
                                   ,[Durum])
                             VALUES
                                   ({0}
                                   ,{1}
                                   ,{2}
                                   ) select SCOPE_IDENTITY()", Format.Str(t.Ad), t.KullaniciId, Format.Bit(t.Durum));
                    Sonuc = con.Query<int>(Sorgu).FirstOrDefault();
                }                
            }
            catch (Exception ex)
            {
                // MethodBase.GetCurrentMethod inside the catch still reports the enclosing method,
                // so the log entry is tagged with the class name Ekle and the method name Yetki.
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                Sonuc = 0;
            }
            return Sonuc;

        }
        /// <summary>
        /// Saves an extra-item (frIlave) row linked to a product by UrunId. Updates change UrunId,
        /// Ad and Fiyat but leave Aktif as stored. Inserts always start the row as active.
        /// </summary>
        public static int Ilave(SqlConnection con, frIlave t)
        {
            int Sonuc = 0;
            try
            {
                string sorguTxt = "";
                // An Id above zero means update; zero or negative means insert, following the same
                // convention as Yetki.
                if (t.Id > 0)
                {
                    sorguTxt = string.Format(@"UPDATE [frIlave]
                                   SET [UrunId] = {0}
                                      ,[Ad] = {1}
                                      ,[Fiyat] = {2}
                                     WHERE Id = {3}", t.UrunId, Format.Str(t.Ad), Format.Dec(t.Fiyat), t.Id);
                    // Returns t.Id whatever number of rows Execute reports.
                    con.Execute(sorguTxt);
                    Sonuc = t.Id;
                }
                else
                {
                    // Aktif is fixed to Format.Bit(true) here rather than taken from t, so a new
                    // extra item can never be created inactive through this method.
                    string Sorgu = string.Format(@"INSERT INTO [frIlave]
                                   ([UrunId]
                                   ,[Ad]
                                   ,[Fiyat]
                                   ,[Aktif])
                             VALUES
                                   ({0}
                                   ,{1}
                                   ,{2}
                                   ,{3}
                                   ) select SCOPE_IDENTITY()", t.UrunId, Format.Str(t.Ad), Format.Dec(t.Fiyat), Format.Bit(true));
                    Sonuc = con.Query<int>(Sorgu).FirstOrDefault();
                }

            }
            catch (Exception ex)
            {
                // Logs and turns the failure into 0, which is the same value an insert returns
                // when no identity comes back.
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                Sonuc = 0;
            }
            return Sonuc;

        }
        /// <summary>
        /// Always inserts a new frGorev task for FirmaId and returns its identity, or 0 on error.
        /// There is no update path, so calling twice with the same text creates two tasks.
        /// </summary>
        public static int Gorev(SqlConnection con, int FirmaId, string Gorev, bool Surekli)
        {
            try
            {
                // Yapildi starts as Format.Bit(false), so every new task begins not done. Surekli
                // is passed through from the caller.
                string sorguTxt = string.Format(@"INSERT INTO [frGorev]
                                           ([Gorev]
                                           ,[Yapildi]
                                           ,[Surekli]
                                           ,[FirmaId])
                                     VALUES
                                           ({0}
                                           ,{1}
                                           ,{2}
                                           ,{3})
                                           select SCOPE_IDENTITY()", Format.Str(Gorev), Format.Bit(false), Format.Bit(Surekli), FirmaId);
                return con.Query<int>(sorguTxt).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return 0;

            }
        }
        /// <summary>
        /// Inserts one frFirma row holding the given Anahtar and returns its identity, or 0 on
        /// failure. Each call adds a row even when the same Anahtar already exists.
        /// </summary>
        public static int LisansOlustur(SqlConnection con, string Anahtar)
        {
            try
            {
                // The four flags are plain integer literals rather than Format.Bit output, so the
                // SQL text gets Kullanildi 0, Aktif 1, Aktarim 1 and Silindi 0.
                string sorguTxt = string.Format(@"INSERT INTO [frFirma]
                                           ([Kullanildi]
                                           ,[Aktif]
                                           ,[Aktarim]
                                           ,[Silindi]
                                           ,[Anahtar])
                                     VALUES
                                           ({0}
                                           ,{1}
                                           ,{2}
                                           ,{3}
                                           ,{4})
                                           select SCOPE_IDENTITY()", 0, 1, 1, 0, Format.Str(Anahtar));
                return con.Query<int>(sorguTxt).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return 0;

            }
        }
        /// <summary>
        /// Saves a category from separate arguments instead of an entity. An update changes only Ad
        /// and SiraNo, and an insert starts the category as active; the active flag is switched
        /// later by KategoriAktif and KategoriPasif.
        /// </summary>
        public static int Kategori(SqlConnection con, int Id, string Ad,int SiraNo)
        {
            int Sonuc = 0;
            try
            {
                string sorguTxt = "";
                if (Id > 0)
                {                    
                    // Aktif is not part of this UPDATE, so renaming or reordering a deactivated
                    // category keeps it inactive.
                    sorguTxt = string.Format(@"UPDATE [frKategori]
                                   SET [Ad] = {0}
                                      ,[SiraNo] = {1}
                                     WHERE Id = {2}", Format.Str(Ad),SiraNo, Id);
                    con.Execute(sorguTxt);
                    Sonuc = Id;
                }
                else
                {
                    // The literal 1 for Aktif goes into the text unformatted; Ad and SiraNo fill
                    // {0} and {2}.
                    string Sorgu = string.Format(@"INSERT INTO [frKategori]
                                   ([Ad]
                                   ,[Aktif]
                                   ,[SiraNo])
                             VALUES
                                   ({0}
                                   ,{1}
                                   ,{2}
                                   ) select SCOPE_IDENTITY()", Format.Str(Ad), 1, SiraNo);
                    Sonuc = con.Query<int>(Sorgu).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                Sonuc = 0;
            }
            return Sonuc;
            
        }
        /// <summary>
        /// Records one quantity change on a receipt line in frFisDetayHareket and returns the new
        /// identity, or 0 on failure. The old and new amounts and the saved or printed flags come
        /// from f; the time and the "who and where" text are gathered here.
        /// </summary>
        public static int frFisDetayHareket(SqlConnection con, frFisDetayHareket f)
        {
            try
            {
                
                // The machine name and local IP are read on every call, so each history row
                // describes the computer that made the change.
                string pcAdi = Genel.GetPcAdi(); 
                string locIP = Genel.GetLocalIp(); 
                // Global.AktifKullanici must be set. If it is null, the NullReferenceException is
                // caught below and 0 is returned with nothing inserted.
                string kullaniciid = Global.AktifKullanici.Ad.ToString(); 
                string bilgi = "_Computer Adı : " + pcAdi + "_Local Ip : " + locIP + "_Kullanici : " + kullaniciid + "_KullaniciId : "+Global.AktifKullaniciId.ToString();

                // Tarih comes from DateTime.Now and not from any field of f, so the row records
                // when it was written.
                string Sorgu = string.Format(@"INSERT INTO [dbo].[frFisDetayHareket]
                                           ([FisDetayId]
                                           ,[Tarih]
                                           ,[EskiMiktar]
                                           ,[YeniMiktar]
                                           ,[Kaydedildi]
                                           ,[Yazdirildi]
                                           ,[Bilgi])
                                     VALUES
                                           ({0}
                                           ,{1}
                                           ,{2}
                                           ,{3}
                                           ,{4}
                                           ,{5}
                                           ,{6})
                                           select SCOPE_IDENTITY()",
                                           f.FisDetayId,Format.Trh(DateTime.Now,true),Format.Dec(f.EskiMiktar),Format.Dec(f.YeniMiktar),Format.Bit(f.Kaydedildi),Format.Bit(f.Yazdirildi),Format.Str(bilgi));
                return con.Query<int>(Sorgu).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        /// <summary>
        /// Inserts a link between a receipt line and an extra item, copying the price into the row
        /// so later changes to frIlave.Fiyat do not alter it. Returns the new identity, or 0. Aktif
        /// is always stored as true.
        /// </summary>
        public static int FisDetayIlave(SqlConnection con, frFisDetayIlave fdi)
        {
            try
            {
                string Sorgu = string.Format(@"INSERT INTO [frFisDetayIlave]
                                   ([FisId]
                                   ,[FisDetayId]
                                   ,[IlaveId]
                                   ,[Fiyat]
                                   ,[Aktif])
                             VALUES
                                   ({0}
                                   ,{1}
                                   ,{2}
                                   ,{3}
                                   ,{4}
                                   ) select SCOPE_IDENTITY()",
                                           fdi.FisId, fdi.FisDetayId, fdi.IlaveId, Format.Dec(fdi.Fiyat),Format.Bit(true));
                return con.Query<int>(Sorgu).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        /// <summary>
        /// Saves a salon (room). The update touches only Ad and SiraNo, and the insert starts the
        /// salon active. It follows the same Id convention and return rules as Kategori.
        /// </summary>
        public static int Salon(SqlConnection con, int Id, string Ad, int SiraNo)
        {
            int Sonuc = 0;
            try
            {
                string sorguTxt = "";
                if (Id > 0)
                {
                    // Aktif is left alone on update; SalonAktif and SalonPasif change it.
                    sorguTxt = string.Format(@"UPDATE [frSalon]
                                   SET [Ad] = {0}
                                      ,[SiraNo] = {1}
                                     WHERE Id = {2}", Format.Str(Ad),SiraNo, Id);
                    con.Execute(sorguTxt);
                    Sonuc = Id;
                }
                else
                {
                    // New salons always get Aktif 1, whatever state the caller intended.
                    string Sorgu = string.Format(@"INSERT INTO [frSalon]
                                   ([Ad]
                                   ,[Aktif]
                                   ,[SiraNo])
                             VALUES
                                   ({0}
                                   ,{1}
                                   ,{2}
                                   ) select SCOPE_IDENTITY()", Format.Str(Ad), 1, SiraNo);
                    Sonuc = con.Query<int>(Sorgu).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                Sonuc = 0;
            }
            return Sonuc;
            
        }
        /// <summary>
        /// Saves a table (frMasa) inside a salon. An update can move the table to another salon by
        /// changing SalonId, and an insert starts it as active.
        /// </summary>
        public static int Masa(SqlConnection con, int Id, string Ad, int SiraNo, int SalonId)
        {
            int Sonuc = 0;
            try
            {
                string sorguTxt = "";
                if (Id > 0)
                {
                    // Aktif is not written here, so a table deactivated through MasaPasif stays
                    // inactive when it is edited.
                    sorguTxt = string.Format(@"UPDATE [frMasa]
                                   SET [Ad] = {0}
                                      ,[SalonId] = {1}
                                      ,[SiraNo] = {2}
                                     WHERE Id = {3}", Format.Str(Ad), SalonId, SiraNo, Id);
                    con.Execute(sorguTxt);
                    Sonuc = Id;
                }
                else
                {
                    // Argument order is Ad, SalonId, the literal 1 for Aktif, then SiraNo,
                    // matching the column list.
                    string Sorgu = string.Format(@"INSERT INTO [frMasa]
                                   ([Ad]
                                   ,[SalonId]
                                   ,[Aktif]
                                   ,[SiraNo])
                             VALUES
                                   ({0}
                                   ,{1}
                                   ,{2}
                                   ,{3}
                                   ) select SCOPE_IDENTITY()", Format.Str(Ad), SalonId, 1, SiraNo);
                    Sonuc = con.Query<int>(Sorgu).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                Sonuc = 0;
            }
            return Sonuc;

        }
        /// <summary>
        /// Saves a warehouse. The Aktif argument is written only by the update branch.
        /// </summary>
        public static int Depo(SqlConnection con, int Id, string Ad,bool Aktif)
        {
            int Sonuc = 0;
            try
            {
                string sorguTxt = "";
                if (Id > 0)
                {
                    // On update, Aktif comes from the caller, so this path can both deactivate and
                    // reactivate a warehouse.
                    sorguTxt = string.Format(@"UPDATE [frDepo]
                                   SET [Ad] = {0}
                                    ,[Aktif] = {1}
                                     WHERE Id = {2}", Format.Str(Ad), Format.Bit(Aktif), Id);
                    con.Execute(sorguTxt);
                    Sonuc = Id;
                }
                else
                {
                    // Built by concatenation instead of string.Format. A new warehouse is always
                    // inserted active, whatever Aktif is passed.
                    string Sorgu = @"INSERT INTO [frDepo]
                                   ([Ad]
                                   ,[Aktif])
                             VALUES
                                   (" + Format.Str(Ad) + @"
                                   ,"+ Format.Bit(true) +@"
                                    )select SCOPE_IDENTITY()";
                    Sonuc = con.Query<int>(Sorgu).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                Sonuc = 0;
            }
            return Sonuc;
        }
        /// <summary>
        /// Saves a printer with its name, path (Yol) and active flag. Unlike Depo, both branches
        /// write the caller's Aktif value.
        /// </summary>
        public static int Yazici(SqlConnection con, int Id, string Ad, bool Aktif,string Yol)
        {
            int Sonuc = 0;
            try
            {
                string sorguTxt = "";
                if (Id > 0)
                {
                    sorguTxt = string.Format(@"UPDATE [frYazici]
                                   SET [Ad] = {0}
                                    ,[Yol] = {1}
                                    ,[Aktif] = {2}
                                     WHERE Id = {3}", Format.Str(Ad), Format.Str(Yol), Format.Bit(Aktif), Id);
                    con.Execute(sorguTxt);
                    Sonuc = Id;
                }
                else
                {
                    // Same concatenation pattern as Depo, but here Format.Bit(Aktif) is used, so a
                    // printer can be created inactive.
                    string Sorgu = @"INSERT INTO [frYazici]
                                   ([Ad]
                                   ,[Yol]
                                   ,[Aktif])
                             VALUES
                                   (" + Format.Str(Ad) + @"
                                   ," + Format.Str(Yol) + @"
                                   ," + Format.Bit(Aktif) + @"
                                    )select SCOPE_IDENTITY()";
                    Sonuc = con.Query<int>(Sorgu).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                Sonuc = 0;
            }
            return Sonuc;
        }
        /// <summary>
        /// In restaurant mode, records the time of the last database operation in frBilgi. FisKapat
        /// calls it, and FisDetay and Odeme call it too when Ayar.RestoranModu is set.
        /// </summary>
        public static int SonVtIslem(SqlConnection con)
        {
            try
            {
                // The mode is checked here as well, so callers that skip their own check, such as
                // FisKapat, still write nothing outside restaurant mode.
                if (Ayar.RestoranModu)
                {
                    // frBilgi is handled as a single-row table: the first call inserts the row and
                    // later calls update it.
                    if (con.ExecuteScalar<int>("SELECT COUNT(*) FROM frBilgi") == 0)
                    {
                        string Sorgu = @"INSERT INTO [frBilgi] ([SonVtIslem]) 
                                    VALUES (" + Format.Trh(DateTime.Now, true) + @")";
                        con.Execute(Sorgu);
                    }
                    else
                    {
                        // The UPDATE has no WHERE clause, so every row in frBilgi receives the
                        // timestamp; with the single row the insert branch creates, that is the
                        // same as updating it.
                        string Sorgu = @"UPDATE [frBilgi]
                                    SET [SonVtIslem] = " + Format.Trh(DateTime.Now, true) + "";
                        con.Execute(Sorgu);
                    }
                }     
                // Returns 1 both when the timestamp was written and when restaurant mode is off,
                // so 1 does not mean a row changed.
                return 1;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        /// <summary>
        /// Saves a user account from separate arguments. Both branches store
        /// Genel.ParolaOzet(Parola) instead of the Parola argument as given. PrimYuzde and Tip go
        /// into the SQL as raw integers.
        /// </summary>
        public static int Kullanici(SqlConnection con, int Id, string Ad, string Parola, bool Aktif, int PrimYuzde, string AcilisEkran,int Tip)
        {
            int Sonuc = 0;
            try
            {
                string sorguTxt = "";
                if (Id > 0)
                {
                    // Parola is always rewritten on update, so a caller editing only the name or
                    // flags must still pass the password it wants stored.
                    sorguTxt = string.Format(@"UPDATE [dbo].[frKullanici]
                                   SET [Ad] = {0}
                                      ,[Aktif] = {1}
                                      ,[PrimYuzde] = {2}
                                      ,[Acilisekran] = {3}
                                      ,[Tip] = {4}
                                      ,[Parola] = {5}
                                     WHERE Id = {6}", Format.Str(Ad), Format.Bit(Aktif), PrimYuzde, Format.Str(AcilisEkran), Tip, Format.Str(Genel.ParolaOzet(Parola)), Id);
                    con.Execute(sorguTxt);
                    Sonuc = Id;
                }
                else
                {
                    // The insert uses the same values and the same ParolaOzet step as the update,
                    // so an account saved either way stores its password identically.
                    string Sorgu = string.Format(@"INSERT INTO [dbo].[frKullanici]
                                   ([Ad]
                                   ,[Aktif]
                                   ,[PrimYuzde]
                                   ,[AcilisEkran]
                                   ,[Tip]
                                   ,[Parola])
                             VALUES
                                   ({0}
                                   ,{1}
                                   ,{2}
                                   ,{3}
                                   ,{4}
                                   ,{5}
                                   ) select SCOPE_IDENTITY()", Format.Str(Ad), Format.Bit(Aktif), PrimYuzde, Format.Str(AcilisEkran), Tip, Format.Str(Genel.ParolaOzet(Parola)));
                    Sonuc = con.Query<int>(Sorgu).FirstOrDefault();
                }                
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                Sonuc = 0;
            }
            return Sonuc;
        }
        /// <summary>
        /// Saves a product and, on updates, writes one frTabloLog audit row for each tracked field
        /// whose value changed. Returns the product Id, the new identity, or 0 on failure.
        /// </summary>
        public static int Urun(SqlConnection con, frUrun t)
        {
            #region Tablo Log

            // urun holds the before-image used for the audit comparisons. For new products it
            // stays a blank frUrun and is never compared.
            frUrun urun = new frUrun();
            if (t.Id > 0)
            {
                // This lookup runs before the try block, so an exception from Bilgi.Urun reaches
                // the caller instead of being logged and turned into 0.
                urun = Bilgi.Urun(con, t.Id);
            }

            #endregion

            int Sonuc = 0;
            try
            {
                string sorguTxt = "";
                if (t.Id > 0)
                {
                    // Every editable column is rewritten from t, so fields the caller leaves at
                    // their defaults overwrite what was stored.
                    sorguTxt = string.Format(@"UPDATE [dbo].[frUrun]
                                   SET [Ad] = {0}
                                      ,[Aktif] = {1}
                                      ,[KategoriId] = {2}
                                      ,[Dokunmatik] = {3}
                                      ,[Tartim] = {4}
                                      ,[AlisFiyat] = {5}
                                      ,[SatisFiyat] = {6}
                                      ,[SatisFiyat2] = {7}
                                      ,[Barkod] = {8}
                                      ,[KdvOrani] = {9}
                                      ,[PluNo] = {10}
                                      ,[Minimal] = {11}
                                      ,[SiraNo] = {12}
                                      ,[YaziciId] = {13}
                                      ,[Qr] = {14}
                                      ,[Aciklama] = {15}
                                       WHERE Id = {16}",
                                            Format.Str(t.Ad), Format.Bit(t.Aktif), t.KategoriId, Format.Bit(t.Dokunmatik), Format.Bit(t.Tartim),
                                            Format.Dec(t.AlisFiyat), Format.Dec(t.SatisFiyat), Format.Dec(t.SatisFiyat2), Format.Str(t.Barkod),
                                            t.KdvOrani, t.PluNo, t.Minimal, t.SiraNo, t.YaziciId, Format.Bit(t.Qr), Format.Str(t.Aciklama), t.Id);
                    con.Execute(sorguTxt);
                    Sonuc = t.Id;
                }
                else
                {
                    // SiraNo is listed last in this INSERT and maps to {15}, while the UPDATE uses
                    // {12} for it. When editing, keep each column list and its argument list in
                    // the same order.
                    string Sorgu = string.Format(@"INSERT INTO [dbo].[frUrun]
                                   ([Ad]
                                   ,[Aktif]
                                   ,[KategoriId]
                                   ,[Dokunmatik]
                                   ,[Tartim]
                                   ,[AlisFiyat]
                                   ,[SatisFiyat]
                                   ,[SatisFiyat2]
                                   ,[Barkod]
                                   ,[KdvOrani]
                                   ,[PluNo]
                                   ,[Minimal]
                                   ,[YaziciId]
                                   ,[Qr]
                                   ,[Aciklama]
                                   ,[SiraNo])
                             VALUES
                                   ({0}
                                   ,{1}
                                   ,{2}
                                   ,{3}
                                   ,{4}
                                   ,{5}
                                   ,{6}
                                   ,{7}
                                   ,{8}
                                   ,{9}
                                   ,{10}
                                   ,{11}
                                   ,{12}
                                   ,{13}
                                   ,{14}
                                   ,{15}
                                   ) select SCOPE_IDENTITY()", Format.Str(t.Ad), Format.Bit(t.Aktif), t.KategoriId, Format.Bit(t.Dokunmatik),
                                                        Format.Bit(t.Tartim), Format.Dec(t.AlisFiyat), Format.Dec(t.SatisFiyat), Format.Dec(t.SatisFiyat2), Format.Str(t.Barkod),
                                                        t.KdvOrani, t.PluNo, t.Minimal, t.YaziciId, Format.Bit(t.Qr), Format.Str(t.Aciklama),t.SiraNo);
                    Sonuc = con.Query<int>(Sorgu).FirstOrDefault();
                }
                // The audit only runs for updates, and only when the UPDATE above did not throw.
                // Inserts never produce frTabloLog rows.
                if(t.Id > 0)
                {
                    // The local IP is read once and reused for all log rows of this save. Aktif,
                    // Dokunmatik, Tartim, SatisFiyat2, PluNo, Minimal, SiraNo and YaziciId are not
                    // compared, so changes to them leave no audit row.
                    string localip = Genel.GetLocalIp();
                    #region Tablo Log

                    // String != compares by value, so null against "" counts as a change and is
                    // logged.
                    if (t.Ad != urun.Ad)
                    {
                        // Each TabloLog call takes its own DateTime.Now, so rows from one save can
                        // differ by a few milliseconds. TabloLog catches its own errors, so a
                        // failed audit write does not change Sonuc.
                        TabloLog(con, "frUrun", "Ad", t.Id, urun.Ad, t.Ad, DateTime.Now, localip, Global.AktifKullaniciId, Global.PcAdi);
                    }

                    // Category changes are logged by name, not by id. Moving a product from
                    // category 2 to 5 costs two extra lookups and logs the Ad of category 2 as the
                    // old value and the Ad of category 5 as the new one.
                    if (t.KategoriId != urun.KategoriId)
                    {
                        string urunKAd = Bilgi.Kategori(con, urun.KategoriId).Ad;
                        string tKAd = Bilgi.Kategori(con, t.KategoriId).Ad;
                        TabloLog(con, "frUrun", "Kategori", t.Id, urunKAd, tKAd, DateTime.Now, localip, Global.AktifKullaniciId, Global.PcAdi);
                    }
                    if (t.Barkod != urun.Barkod)
                    {
                        TabloLog(con, "frUrun", "Barkod", t.Id, urun.Barkod, t.Barkod, DateTime.Now, localip, Global.AktifKullaniciId, Global.PcAdi);
                    }

                    if (t.AlisFiyat != urun.AlisFiyat)
                    {
                        // "n2" uses the current culture with two decimals and group separators;
                        // for example, 1234.5 becomes "1,234.50" under en-US.
                        TabloLog(con, "frUrun", "AlisFiyat", t.Id, urun.AlisFiyat.ToString("n2"), t.AlisFiyat.ToString("n2"), DateTime.Now, localip, Global.AktifKullaniciId, Global.PcAdi);
                    }
                    if (t.SatisFiyat != urun.SatisFiyat)
                    {
                        TabloLog(con, "frUrun", "SatisFiyat", t.Id, urun.SatisFiyat.ToString("n2"), t.SatisFiyat.ToString("n2"), DateTime.Now, localip, Global.AktifKullaniciId, Global.PcAdi);
                    }
                    if (t.KdvOrani != urun.KdvOrani)
                    {
                        TabloLog(con, "frUrun", "KdvOrani", t.Id, urun.KdvOrani.ToString("n2"), t.KdvOrani.ToString("n2"), DateTime.Now, localip, Global.AktifKullaniciId, Global.PcAdi);
                    }
                    if (t.Aciklama != urun.Aciklama)
                    {
                        TabloLog(con, "frUrun", "Aciklama", t.Id, urun.Aciklama, t.Aciklama, DateTime.Now, localip, Global.AktifKullaniciId, Global.PcAdi);
                    }
                    if (t.Qr != urun.Qr)
                    {
                        // The bool is written as the text "True" or "False", the same strings
                        // bool.ToString gives.
                        TabloLog(con, "frUrun", "Qr", t.Id, (urun.Qr ? "True" : "False"), (t.Qr ? "True" : "False"), DateTime.Now, localip, Global.AktifKullaniciId, Global.PcAdi);
                    }

                    #endregion
                }
                
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                Sonuc = 0;
            }
            return Sonuc;
        }
        #region Tablo Log
        /// <summary>
        /// Inserts one audit row saying that Sutun of row BirimId in Tablo changed from EskiDeger
        /// to YeniDeger, with the time, machine, IP and user. Returns the new identity, or 0 after
        /// logging the error.
        /// </summary>
        public static int TabloLog(SqlConnection con, string Tablo, string Sutun, int BirimId, string EskiDeger, string YeniDeger, DateTime Tarih, string LocalIp, int KullaniciId, string PcAdi)
        {

            int result;
            try
            {
                // Placeholders follow the column list, not the parameter list: PcAdi fills {7} and
                // KullaniciId fills {8}, although the signature gives KullaniciId first. The
                // explicit object[] passes all nine values in that order, and the trailing comma
                // in the initializer is allowed.
                string sql = string.Format(@"
                                   INSERT INTO [frTabloLog]
                                   ([Tablo]
                                   ,[Sutun]
                                   ,[BirimId]
                                   ,[EskiDeger]
                                   ,[YeniDeger]
                                   ,[Tarih]
                                   ,[LocalIp]
                                   ,[PcAdi]
                                   ,[KullaniciId])
                                    VALUES      
                                   ({0}
                                   ,{1}
                                   ,{2}
                                   ,{3}
                                   ,{4}
                                   ,{5}
                                   ,{6}
                                   ,{7}
                                   ,{8}
                                   ) select SCOPE_IDENTITY()",
                                            new object[]
                                            {
                                                Format.Str(Tablo),
                                                Format.Str(Sutun),
                                                BirimId,
                                                Format.Str(EskiDeger),
                                                Format.Str(YeniDeger),
                                                Format.Trh(Tarih, true),
                                                Format.Str(LocalIp),
                                                Format.Str(PcAdi),
                                                KullaniciId,							
                                            });

                // FirstOrDefault gives 0 when no identity row comes back, the same value the catch
                // returns.
                result = con.Query<int>(sql).FirstOrDefault<int>();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                result = 0;
            }
            return result;
        }
        #endregion
        /// <summary>
        /// Saves a customer or supplier (frCari). Which columns an update may change depends on
        /// Nereden; an insert always writes every field and starts the record active.
        /// </summary>
        public static int Cari(SqlConnection con, int Id, string Ad, int Tip, string Telefon, string Tel1, string Adres, string Yetkili, string VDaire, string Vno, string Il, string Ilce, string Nereden)
        {
            int Sonuc = 0;
            try
            {
                string sorguTxt = "";
                if (Id > 0)
                {
                    // Only the exact, case-sensitive text "Back" takes the full update. Any other
                    // value, including null, takes the short update below.
                    if (Nereden == "Back")
                    {
                        sorguTxt = string.Format(@"UPDATE [dbo].[frCari]
                                   SET [Ad] = {0}
                                      ,[Tip] = {1}
                                      ,[Telefon] = {2}
                                      ,[Tel1] = {3}
                                      ,[Adres] = {4}
                                      ,[Yetkili] = {5}
                                      ,[VDaire] = {6}
                                      ,[VNo] = {7}
                                      ,[Il] = {8}
                                      ,[Ilce] = {9}
                                     WHERE Id = {10}", Format.Str(Ad), Tip, Format.Str(Telefon), Format.Str(Tel1), Format.Str(Adres), Format.Str(Yetkili), Format.Str(VDaire),
                                                            Format.Str(Vno), Format.Str(Il), Format.Str(Ilce), Id);
                        con.Execute(sorguTxt);
                        Sonuc = Id;
                        // Returns here so the short update below does not run again after the full
                        // one.
                        return Sonuc;
                    }
                    // The short update writes only Ad, Tip, Telefon and Adres. Tel1, Yetkili,
                    // VDaire, VNo, Il and Ilce keep their stored values even if different ones
                    // were passed.
                    sorguTxt = string.Format(@"UPDATE [dbo].[frCari]
                                   SET [Ad] = {0}
                                      ,[Tip] = {1}
                                      ,[Telefon] = {2}
                                      ,[Adres] = {3}
                                     WHERE Id = {4}", Format.Str(Ad), Tip, Format.Str(Telefon), Format.Str(Adres), Id);
                    con.Execute(sorguTxt);
                    Sonuc = Id;
                }
                else
                {
                    // Nereden plays no part in inserts. The literal 1 for Aktif takes {0}, and the
                    // other ten arguments follow the column order.
                    string Sorgu = string.Format(@"
                                    INSERT INTO [dbo].[frCari]
                                   ([Aktif]
                                   ,[Ad]
                                   ,[Tip]
                                   ,[Telefon]
                                   ,[Tel1]
                                   ,[Adres]
                                   ,[Yetkili]
                                   ,[VDaire]
                                   ,[VNo]
                                   ,[Il]
                                   ,[Ilce])
                                    VALUES      
                                   ({0}
                                   ,{1}
                                   ,{2}
                                   ,{3}
                                   ,{4}
                                   ,{5}
                                   ,{6}
                                   ,{7}
                                   ,{8}
                                   ,{9}
                                   ,{10}
                                   ) select SCOPE_IDENTITY()", 
                                   1, Format.Str(Ad), Tip,Format.Str(Telefon), Format.Str(Tel1), Format.Str(Adres),
                                   Format.Str(Yetkili), Format.Str(VDaire), Format.Str(Vno), Format.Str(Il), Format.Str(Ilce));
                    Sonuc = con.Query<int>(Sorgu).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                Sonuc = 0;
            }
            return Sonuc;
        }
        /// <summary>
        /// Marks every line of the receipt as saved by copying Miktar into KaydedildiMiktar in one
        /// UPDATE over all frFisDetay rows with that FisId.
        /// </summary>
        public static int FisDetayKaydet(SqlConnection con,frFis Fis)
        {
            try
            {
                // Fis must not be null. Fis.Id would throw, the catch would log it, and 0 would be
                // returned.
                Genel.Sorgu(con, string.Format("Update frFisDetay Set KaydedildiMiktar=Miktar Where FisId={0}", Fis.Id));

                // 1 is returned however many rows matched, including none.
                return 1;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        /// <summary>
        /// Closes a receipt in three separate steps on con: stamp frBilgi, set the receipt's Tarih
        /// to now, and mark all its lines paid. No transaction wraps them here, so if a later step
        /// throws, the earlier ones stay applied and 0 is returned.
        /// </summary>
        public static int FisKapat(SqlConnection con, frFis Fis)
        {
            try
            {
                // SonVtIslem checks restaurant mode itself, so it is called here without checking
                // first.
                SonVtIslem(con);
                // Tarih is overwritten with the closing time. The opening time stays in
                // AcilisTarih, which Fis stored at creation.
                Genel.Sorgu(con, string.Format("Update frFis Set Tarih={0}  Where Id={1}",Format.Trh(DateTime.Now,true),Fis.Id));
                // Odendi is set on every line of the receipt, whatever the payments recorded in
                // frOdeme add up to.
                Genel.Sorgu(con, string.Format("Update frFisDetay Set Odendi=1 Where FisId={0}",Fis.Id));

                return 1;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        /// <summary>
        /// Sets the invoice number of one receipt and returns Execute's row count. That is 1 when
        /// the Id exists, and 0 both when it does not and when an error was logged.
        /// </summary>
        public static int FaturaUpdate(SqlConnection con,int Id,string FaturaNo)
        {
            try
            {
                string Sorgu = string.Format(@"UPDATE [dbo].[frFis]
                                   SET [FaturaNo] = {0}
                                     WHERE Id = {1}", Format.Str(FaturaNo), Id);
                return con.Execute(Sorgu);
                
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        /// <summary>
        /// Inserts a new receipt header and returns its identity, which FisDetay, Odeme and
        /// FisDetayIlave rows then reference as FisId. There is no update path, and Aktif is always
        /// true.
        /// </summary>
        public static int Fis(SqlConnection con, frFis f)
        {
            try
            {
                // Tarih and AcilisTarih both come from the caller's f, unlike the line and payment
                // inserts, which use DateTime.Now.
                string Sorgu = string.Format(@"
                                   INSERT INTO [frFis]
                                   ([Aktif]
                                   ,[KullaniciId]
                                   ,[CariId]
                                   ,[Tip]
                                   ,[Aciklama]
                                   ,[FaturaNo]
                                   ,[AlinanPara]
                                   ,[Tarih]
                                   ,[KaynakId]
                                   ,[HedefId]
                                   ,[MasaId]
                                   ,[AcilisTarih]
                                   ,[PaketciId]
                                   ,[Yazarkasa])
                                    VALUES      
                                   ({0}
                                   ,{1}
                                   ,{2}
                                   ,{3}
                                   ,{4}
                                   ,{5}
                                   ,{6}
                                   ,{7}
                                   ,{8}
                                   ,{9}
                                   ,{10}
                                   ,{11}
                                   ,{12}
                                   ,{13}
                                   ) select SCOPE_IDENTITY()", Format.Bit(true), f.KullaniciId, f.CariId, f.Tip, Format.Str(f.Aciklama),
                                   Format.Str(f.FaturaNo), Format.Dec(f.AlinanPara),
                                   Format.Trh(f.Tarih, true), f.KaynakId,f.HedefId,f.MasaId,Format.Trh(f.AcilisTarih,true),f.PaketciId,Format.Bit(f.Yazarkasa));
                return con.Query<int>(Sorgu).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        /// <summary>
        /// Saves a receipt line. An update changes FisID, Miktar and Fiyat and returns the row
        /// count; an insert returns the new identity and then adjusts stock through StokHesapla
        /// using the Fis argument.
        /// </summary>
        public static int FisDetay(SqlConnection con, frFisDetay f,frFis Fis)
        {
            int Sonuc = 0;
            try
            {
                // The last-operation timestamp is written before the line is saved, so it advances
                // even if the save below fails.
                if (Ayar.RestoranModu)
                {
                    SonVtIslem(con);
                }
                //Siparis
                if (f.Id > 0)
                {
                    //Guncelle
                    string sorguTxt = string.Format(@"UPDATE [dbo].[frFisDetay]
                                   SET [FisID] = {0}
                                      ,[Miktar] = {1}
                                      ,[Fiyat] = {2}
                                     WHERE Id = {3}", f.FisId,Format.Dec(f.Miktar), Format.Dec(f.Fiyat), f.Id);
                    // Here Sonuc is Execute's row count (1 when the line exists), not the line Id
                    // as in the other upserts. Stock is not recalculated on this path, so changing
                    // Miktar does not move frStok.
                    Sonuc = con.Execute(sorguTxt);
                }
                //Hareket
                else
                {
                    // Tarih is taken from the clock, YazdirildiMiktar starts at Format.Dec(0), and
                    // OdendiTarih and YazdirildiTarih are copied from f.
                    string Sorgu = string.Format(@"
                                   INSERT INTO [frFisDetay]
                                   ([Aktif]
                                   ,[FisId]
                                   ,[Tarih]
                                   ,[UrunId]
                                   ,[Fiyat]
                                   ,[Miktar]
                                   ,[CariId]
                                   ,[KdvYuzde]
                                   ,[Odendi]
                                   ,[OdendiTarih]
                                   ,[YazdirildiMiktar]
                                   ,[YazdirildiTarih]
                                   ,[KullaniciId]
                                   ,[YazdirmaServisi]
                                   ,[SaticiId])
                                    VALUES      
                                   ({0}
                                   ,{1}
                                   ,{2}
                                   ,{3}
                                   ,{4}
                                   ,{5}
                                   ,{6}
                                   ,{7}
                                   ,{8}
                                   ,{9}
                                   ,{10}
                                   ,{11}
                                   ,{12}
                                   ,{13}
                                   ,{14}
                                   ) select SCOPE_IDENTITY()", Format.Bit(true), f.FisId, Format.Trh(DateTime.Now,true), f.UrunId, Format.Dec(f.Fiyat), Format.Dec(f.Miktar), f.CariId,f.KdvYuzde,Format.Bit(f.Odendi),
                                   Format.Trh(f.OdendiTarih, true), Format.Dec(0), Format.Trh(f.YazdirildiTarih, true),f.KullaniciId,Format.Bit(f.YazdirmaServisi),f.SaticiId);
                    Sonuc = con.Query<int>(Sorgu).FirstOrDefault();

                    // Stock is adjusted only when the insert returned a positive identity. Fis
                    // supplies the type and depot ids, and StokHesapla's bool result is ignored,
                    // so a stock failure still returns the new line Id.
                    if (Sonuc > 0)
                    {
                        Ekle.StokHesapla(con, Fis, f.UrunId, f.Miktar);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                Sonuc = 0;
            }
            return Sonuc;
        }
        /// <summary>
        /// Applies a quantity change for one product to the frStok rows of the receipt's depots.
        /// The sign and the write mode depend on Fis.Tip. Returns true after the statements run,
        /// and false on the early exits or on a logged error.
        /// </summary>
        public static bool StokHesapla(SqlConnection con, frFis Fis, int UrunId, decimal Miktar)
        {
            try
            {
                // A product id of 0 updates no stock.
                if (UrunId == 0)
                {
                    return false;
                }
                // Checked before Fis.Tip is read; a null receipt returns false without logging
                // anything.
                if (Fis == null)
                {
                    return false;
                }
                // Type 9 is excluded from stock changes altogether.
                if (Fis.Tip == 9)
                {
                    return false;
                }
                // Incoming types leave the quantity positive, so these receipts add to the source
                // depot's stock. Types matched by neither list also keep the sign the caller gave.
                if (Fis.Tip == (int)fisTipi.IadeAlim || Fis.Tip == (int)fisTipi.FaturaGiris || Fis.Tip == (int)fisTipi.Uretim)
                {
                }
                else if (Fis.Tip == (int)fisTipi.UrunSatisi || Fis.Tip == (int)fisTipi.FaturaCikis || Fis.Tip == 14 || Fis.Tip == (int)fisTipi.MasaSatis || Fis.Tip == (int)fisTipi.PaketServis)
                {
                    // Outgoing types negate the quantity; selling 3 units makes Miktar -3, and the
                    // UPDATE then reads "Stok = Stok + -3" once formatted.
                    Miktar = Miktar * -1;
                }
                if (Fis.Tip == (int)fisTipi.DepoTransfer)
                {
                    // A transfer takes stock out of the source depot, so KaynakId receives the
                    // negated amount here and HedefId receives it back below.
                    Miktar = Miktar * -1;
                }
                // A T-SQL upsert keyed on depot and product: if a frStok row exists it is
                // adjusted, otherwise one is created with Miktar as its starting stock. The first
                // sale of 3 in a depot with no row therefore inserts -3.
                string Sorgu = string.Format(@"IF EXISTS (SELECT 1 FROM frStok WHERE DepoId = {0} AND UrunId = {1})
                                BEGIN
                                    UPDATE frStok
                                    SET Stok = Stok + {2}
                                    WHERE UrunId = {3} AND DepoId = {4};
                                END
                                ELSE
                                BEGIN
                                    INSERT INTO frStok (UrunId, DepoId, Stok) VALUES ({5}, {6}, {7});
                                END
                                ", Fis.KaynakId, UrunId, Format.Dec(Miktar), UrunId, Fis.KaynakId, UrunId, Fis.KaynakId,Format.Dec(Miktar));
                // A stock count makes the figure absolute. Replace turns "SET Stok = Stok + 10"
                // into "SET Stok = 10", and the INSERT already writes the value directly. This
                // depends on the template keeping the exact text "= Stok +".
                if (Fis.Tip == (int)fisTipi.Sayim)
                {
                    Sorgu = Sorgu.Replace("= Stok +", "=");
                }
                // Genel.Sorgu runs the statement; the target-depot statement below runs
                // separately, so if it fails the source depot has already been changed and false
                // is returned.
                Genel.Sorgu(con, Sorgu);
                if (Fis.Tip == (int)fisTipi.DepoTransfer)
                {

                    // The target depot gets Miktar*-1, which is the original positive amount. A
                    // transfer of 5 from depot 1 (KaynakId) to depot 2 (HedefId) writes -5 to
                    // depot 1 and +5 to depot 2.
                    string SorguHedef = string.Format(@"IF EXISTS (SELECT 1 FROM frStok WHERE DepoId = {0} AND UrunId = {1})
                                BEGIN
                                    UPDATE frStok
                                    SET Stok = Stok + {2}
                                    WHERE UrunId = {3} AND DepoId = {4};
                                END
                                ELSE
                                BEGIN
                                    INSERT INTO frStok (UrunId, DepoId, Stok) VALUES ({5}, {6}, {7});
                                END
                                ", Fis.HedefId, UrunId, Format.Dec(Miktar*-1), UrunId, Fis.HedefId, UrunId, Fis.HedefId, Format.Dec(Miktar*-1));
                    Genel.Sorgu(con, SorguHedef);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// Resets stored stock after a deletion. Instead of adding a delta, it writes the figure
        /// Bilgi.UrunStokfnc reports for the product in the source depot, and in the target depot
        /// too for transfers. Returns true, or false after logging an error.
        /// </summary>
        public static bool SilinenStokHesapla(SqlConnection con, frFis Fis, int UrunId)
        {
            try
            {
                // Fis must not be null; reading Fis.KaynakId would throw, and the catch would
                // return false.
                frUrun urun = Bilgi.UrunStokfnc(con,UrunId,Fis.KaynakId);

                // Unlike StokHesapla, the UPDATE assigns urun.Stok directly, so the result does
                // not depend on the value stored before.
                string Sorgu = string.Format(@"IF EXISTS (SELECT 1 FROM frStok WHERE DepoId = {0} AND UrunId = {1})
                                BEGIN
                                    UPDATE frStok
                                    SET Stok =  {2}
                                    WHERE UrunId = {3} AND DepoId = {4};
                                END
                                ELSE
                                BEGIN
                                    INSERT INTO frStok (UrunId, DepoId, Stok) VALUES ({5}, {6}, {7});
                                END
                                ", Fis.KaynakId, UrunId,Format.Dec(urun.Stok), UrunId, Fis.KaynakId, urun.Id, Fis.KaynakId, Format.Dec(urun.Stok));
                Genel.Sorgu(con, Sorgu);
                // Only transfers touch a second depot. The target's figure is read with its own
                // UrunStokfnc call for HedefId, because the two depots hold different amounts.
                if (Fis.Tip == (int)fisTipi.DepoTransfer)
                {
                    frUrun urun1 = Bilgi.UrunStokfnc(con, UrunId, Fis.HedefId);
                    string SorguHedef = string.Format(@"IF EXISTS (SELECT 1 FROM frStok WHERE DepoId = {0} AND UrunId = {1})
                                BEGIN
                                    UPDATE frStok
                                    SET Stok =  {2}
                                    WHERE UrunId = {3} AND DepoId = {4};
                                END
                                ELSE
                                BEGIN
                                    INSERT INTO frStok (UrunId, DepoId, Stok) VALUES ({5}, {6}, {7});
                                END
                                ", Fis.HedefId, UrunId, Format.Dec(urun1.Stok), UrunId, Fis.HedefId, urun.Id, Fis.HedefId, Format.Dec(urun1.Stok));
                    Genel.Sorgu(con, SorguHedef);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }
        /// <summary>
        /// Records one payment and returns its identity, or 0 after logging. FisDetayId lets a
        /// payment point at a single line, and OdemeTipiId gives the payment type.
        /// </summary>
        public static int Odeme(SqlConnection con, frOdeme f)
        {
            try
            {
                if (Ayar.RestoranModu)
                {
                    SonVtIslem(con);
                }
                // Tarih is taken from the clock when the row is written and Aktif is always 1; the
                // amount goes through Format.Dec like the other money columns.
                string sorguTxt = string.Format(@"INSERT INTO [dbo].[frOdeme]
                                           ([Aktif]
                                           ,[FisId]
                                           ,[FisDetayId]
                                           ,[Tutar]
                                           ,[CariId]
                                           ,[Tarih]
                                           ,[OdemeTipiId])
                                     VALUES
                                           ({0}
                                           ,{1}
                                           ,{2}
                                           ,{3}
                                           ,{4}
                                           ,{5}
                                           ,{6})
                                           select SCOPE_IDENTITY()", 1, f.FisId, f.FisDetayId, Format.Dec(f.Tutar), f.CariId, Format.Trh(DateTime.Now, true), f.OdemeTipiId);
                return con.Query<int>(sorguTxt).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        /// <summary>
        /// Reactivates one category and returns Execute's row count: 1 when the Id exists, 0 when
        /// it does not or when an error was logged.
        /// </summary>
        public static int KategoriAktif(SqlConnection con, int KategoriId)
        {
            try
            {
                string sorguTxt = string.Format(@"UPDATE [dbo].[frKategori]
                                   SET [Aktif] = {0}  
                                     WHERE Id = {1}", 1, KategoriId);
                return con.Execute(sorguTxt);
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        /// <summary>
        /// Reactivates one salon; it returns the row count with the same meaning as KategoriAktif.
        /// </summary>
        public static int SalonAktif(SqlConnection con, int SalonId)
        {
            try
            {
                string sorguTxt = string.Format(@"UPDATE [dbo].[frSalon]
                                   SET [Aktif] = {0}  
                                     WHERE Id = {1}", 1, SalonId);
                return con.Execute(sorguTxt);
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        /// <summary>
        /// Deactivates a category by setting Aktif to 0; the row is kept, and Kategori can still
        /// edit it.
        /// </summary>
        public static int KategoriPasif(SqlConnection con, int KategoriId)
        {
            try
            {
                string sorguTxt = string.Format(@"UPDATE [dbo].[frKategori]
                                   SET [Aktif] = {0}  
                                     WHERE Id = {1}", 0, KategoriId);
                return con.Execute(sorguTxt);
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        /// <summary>
        /// Deactivates a salon; only the salon row changes, and its tables keep their own Aktif
        /// values.
        /// </summary>
        public static int SalonPasif(SqlConnection con, int SalonId)
        {
            try
            {
                string sorguTxt = string.Format(@"UPDATE [dbo].[frSalon]
                                   SET [Aktif] = {0}  
                                     WHERE Id = {1}", 0, SalonId);
                return con.Execute(sorguTxt);
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        /// <summary>
        /// Deactivates one table. There is no matching MasaAktif here, and Masa does not write
        /// Aktif on update.
        /// </summary>
        public static int MasaPasif(SqlConnection con, int MasaId)
        {
            try
            {
                string sorguTxt = string.Format(@"UPDATE [dbo].[frMasa]
                                   SET [Aktif] = {0}  
                                     WHERE Id = {1}", 0, MasaId);
                return con.Execute(sorguTxt);
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        /// <summary>
        /// Deactivates a customer or supplier by Id and returns the row count.
        /// </summary>
        public static int CariPasif(SqlConnection con,int CariId)
        {
            try
            {
                string sorguTxt = string.Format(@"UPDATE [dbo].[frCari]
                                   SET [Aktif] = {0}  
                                     WHERE Id = {1}", 0, CariId);
                return con.Execute(sorguTxt);
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        /// <summary>
        /// Reactivation matches by Ad instead of Id, so every frCari row with exactly that name
        /// becomes active. The return value is how many rows matched, and 0 when none did.
        /// </summary>
        public static int CariAktif(SqlConnection con,string CariAd)
        {
            try
            {
                string sorguTxt = string.Format(@"UPDATE [dbo].[frCari]
                                   SET [Aktif] = {0}  
                                     WHERE Ad = {1}", 1, Format.Str(CariAd));
                return con.Execute(sorguTxt);
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        /// <summary>
        /// Sends the twelve given values as query-string fields of one HTTP GET and reads the reply
        /// body as a JSON integer. That integer is returned, or 0 when the request or the parsing
        /// fails.
        /// </summary>
        public static int Lisans(string ana, string bi, string fir, string tel, string kod, string cpu, string hd, string an, string cd, string ma, string data, string Md5)
        {
            try
            {
                string result = string.Empty;
                // Values are appended exactly as passed, without URL encoding, so the caller must
                // supply text that is already valid inside a query string.
                HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create("https://api.license-vendor.example/Api/LisansVer?ana=" + ana + "&bi=" + bi + "&fir=" + fir + "&tel=" + tel + "&kod=" + kod + "&cpu=" + cpu + "&hd=" + hd + "&an=" + an + "&cd=" + cd + "&ma=" + ma + "&data=" + data + "&Md5=" + Md5);
                // Lets the response stream be gzip-decompressed transparently before it is read as
                // text.
                myRequest.AutomaticDecompression = DecompressionMethods.GZip;
                // GetResponse throws WebException for error status codes as well as for network
                // failures, so both end in the catch with result 0.
                using (HttpWebResponse response = (HttpWebResponse)myRequest.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            result = reader.ReadToEnd();
                        }
                    }
                }
                // The whole body must parse as an integer; a body of "1" returns 1, and any other
                // shape throws and ends in the catch.
                return JsonConvert.DeserializeObject<int>(result);

            }
            catch (Exception ex)
            {
                // No connection is passed to this method, so the error log opens one through
                // dbHelper.con(90).
                dbHelper dbh = new dbHelper();
                Log.Yzdb(dbh.con(90), ex, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
    }
}
