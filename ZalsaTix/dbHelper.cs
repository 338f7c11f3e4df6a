/*
 * Each call builds a new, unopened SqlConnection from the "con" connection string with a 60-second
 * connect timeout; callers own and dispose it.
 */
using System.Data.SqlClient;
using System.Web;
using System.Configuration;
using System.Web.UI.WebControls;

namespace ZalsaTix
{
    public class dbHelper
    {
        public SqlConnection con()
        {
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["con"].ConnectionString);
            csb.ConnectTimeout = 60;
            return new SqlConnection(csb.ToString());
        }
    }
}
