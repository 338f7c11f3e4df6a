/*
 * Holds the signed-in user record in one process-wide static property.
 */
using Dapper;
using System.Data.SqlClient;

namespace Lib
{
    public static class Login
    {
        public static frKullanici Kullanicim { get; set; }
    }
}
