/*
 * Reads SQL connection settings (server, user, password, database) from the current user's
 * registry key Software\Bs\SQL into static fields. When the key path is missing, it logs the
 * error, creates the key with an empty value and uses an empty string instead.
 */
using Microsoft.Win32;
using System;

namespace Lib
{
    public class LibReg
    {
  
         /// <summary>
         /// These initializers run in textual order the first time the class is used, so each field
         /// calls OkuSQL once.
         /// </summary>
         public static string sqlsunucu=OkuSQL("SQLServer");
         public static string sqlkullanici = OkuSQL("SQLUser"); 
         public static string sqlparola = OkuSQL("SQLPass"); 
         public static string sqldata = OkuSQL("SQLData"); 
             
        public static string OkuSQL(string anahtar)
        {
            try
            {
                return Convert.ToString(Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("Bs").OpenSubKey("SQL").GetValue(anahtar));
            }
            catch (Exception ex)
            {
                Log.YazTxt("Reg OkuSQL - " + ex.Message.ToString());
               Registry.CurrentUser.CreateSubKey("Software").CreateSubKey("Bs").CreateSubKey("SQL").SetValue(anahtar, "");
                return "";
            }

        }

        
    }
}
