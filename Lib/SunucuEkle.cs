/*
 * Writes new values into one row of the frFirma table, matched by Id, through a Dapper
 * parameterised UPDATE on the connection the caller passes in. A successful run returns the id
 * that was passed in. Any exception is logged and turned into 0 instead of reaching the caller, so
 * callers check the result rather than catching.
 */
using System;
using System.Data.SqlClient;
using Dapper;
using System.Reflection;

namespace Lib
{
    public class SunucuEkle
    {
        public static int FirmaUpdate(SqlConnection con, int FirmaId, string FirmaAdi, string KullaniciAdi, string Sifre,
                                       string AktarimGun, bool Aktarim, string Tel, bool Aktif, bool Guncelleme, bool InternetZorunlu)
        {
            try
            {
                string query = @"UPDATE [frFirma]
                                   SET [FirmaAdi] = @FirmaAdi
                                      ,[KullaniciAdi] = @KullaniciAdi
                                      ,[Sifre] = @Sifre
                                      ,[Aktarim] = @Aktarim
                                      ,[AktarimGun] = @AktarimGun
                                      ,[Tel] = @Tel
                                      ,[Aktif] = @Aktif
                                      ,[Guncelleme] = @Guncelleme
                                      ,[InternetZorunlu] = @InternetZorunlu
                                     WHERE Id = @FirmaId";
                // Dapper binds each property of the anonymous object to the @ parameter with the
                // same name, so renaming a property here or a placeholder in the query needs the
                // same change in the other place.
                con.Execute(query, new { FirmaAdi, KullaniciAdi, Sifre, Aktarim, AktarimGun, Tel, Aktif, Guncelleme, InternetZorunlu, FirmaId });
                // Execute's affected-row count is not checked, so an Id that matches no row still
                // returns that same Id.
                return FirmaId;
            }
            catch (Exception ex)
            {
                dbHelper dbH = new dbHelper();
                // Failures are written to the log database through a new connection with a
                // 90-second timeout rather than thrown.
                Log.Yzdb(dbH.con(90), ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                // A successful call returns FirmaId, so 0 is how the caller learns that the update
                // failed.
                return 0;
            }
        }
    }
}
