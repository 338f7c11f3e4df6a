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
            string a = ConfigurationManager.ConnectionStrings["con"].ConnectionString; 
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(a);
            csb.ConnectTimeout = 60;
            return new SqlConnection(csb.ToString());
        }
    }
}
