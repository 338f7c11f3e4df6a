/*
 * Creates SqlConnection objects without opening them, so the caller opens and disposes them. con()
 * builds from settings cached in Global, loading them from the registry through Reg when
 * Global.DataSource is null and filling in defaults for an empty user, password or server; Local()
 * builds from explicit arguments without touching Global.
 */
using System;
using System.Data.SqlClient;

namespace Lib
{
    public class dbHelper
    {
        /// <summary>
        /// TimeOut is the connect timeout in seconds. After the registry branch has run,
        /// Global.DataSource is non-null, even if only from the default, so later calls reuse the
        /// cached values; an empty catalog stays empty and leaves the database choice to the
        /// login's default.
        /// </summary>
        public SqlConnection con(int TimeOut = 90)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            if (Global.DataSource!=null)
            {
                builder.InitialCatalog = Global.InitialCatalog;
                builder.DataSource = Global.DataSource;
                builder.UserID = Global.UserID;
                builder.Password = Global.Password;
                builder.ConnectTimeout = TimeOut;
                builder.IntegratedSecurity = Global.IntegratedSecurity;
            }
            else
            {
                Global.InitialCatalog = Reg.OkuSQL("SQLData");
                Global.DataSource = Reg.OkuSQL("SQLServer");
                Global.UserID = Reg.OkuSQL("SQLUser");
                Global.Password = Reg.OkuSQL("SQLPass");
                Global.IntegratedSecurity = Reg.OkuSqlAyar("IntegratedSecurity");

                if (Global.UserID == "")
                {
                    Global.UserID = "sa";
                }
                if (Global.Password == "")
                {
                    Global.Password = "YOUR_SQL_PASSWORD";
                }
                if (Global.DataSource == "")
                {
                    Global.DataSource = ".\\SQL2008R2";
                }

                builder.InitialCatalog = Global.InitialCatalog;
                builder.DataSource = Global.DataSource;
                builder.UserID = Global.UserID;
                builder.Password = Global.Password;
                builder.IntegratedSecurity = Global.IntegratedSecurity;
            }

            builder.ConnectTimeout = TimeOut;
            // Records the full string, password included, on every call.
            Global.DataConnection = builder.ToString();
            return new SqlConnection(builder.ToString());
        }
        public SqlConnection Local(string DataSource, string Data, string UserId, string Password)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = Data;
            builder.DataSource = DataSource;
            builder.UserID = UserId;
            builder.Password = Password;
            builder.ConnectTimeout = 60;
            return new SqlConnection(builder.ToString());
        }

        public SqlConnection conBaglantiTest(string Baglanti)
        {
            try
            {
                // Collapses doubled backslashes, then replaces the last three characters with "4",
                // e.g. a string ending "=120" ends "=4"; any exception, such as a null or too
                // short string, yields a connection with no connection string.
                Baglanti = Baglanti.Replace("\\\\", "\\");
                return new SqlConnection(Baglanti.Substring(0, Baglanti.Length - 3) + "4");
            }
            catch (Exception)
            {
                return new SqlConnection();
            }
        }
    }
}
