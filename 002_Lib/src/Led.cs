using System;
using System.IO.Ports;

namespace Lib
{
    /// <summary>
    /// The port name is read once from Ayar.SatirLedPort, when the class is first used. Changing
    /// the setting later does not move the port.
    /// </summary>
    public class Led
    {
        public static SerialPort ledPort = new SerialPort(Ayar.SatirLedPort);

        public static bool Temizle()
        {
            try
            {
                ledPort.Write(new byte[] { 27 }, 0, 1);
                ledPort.Write(new byte[] { 81 }, 0, 1);
                ledPort.Write(new byte[] { 65 }, 0, 1);
                // The same 3-byte header as Yaz, then 15 spaces, then the terminator byte.
                ledPort.Write(new byte[] { 32 }, 0, 1);
                ledPort.Write(new byte[] { 32 }, 0, 1);
                ledPort.Write(new byte[] { 32 }, 0, 1);
                ledPort.Write(new byte[] { 32 }, 0, 1);
                ledPort.Write(new byte[] { 32 }, 0, 1);
                ledPort.Write(new byte[] { 32 }, 0, 1);
                ledPort.Write(new byte[] { 32 }, 0, 1);
                ledPort.Write(new byte[] { 32 }, 0, 1);
                ledPort.Write(new byte[] { 32 }, 0, 1);
                ledPort.Write(new byte[] { 32 }, 0, 1);
                ledPort.Write(new byte[] { 32 }, 0, 1);
                ledPort.Write(new byte[] { 32 }, 0, 1);
                ledPort.Write(new byte[] { 32 }, 0, 1);
                ledPort.Write(new byte[] { 32 }, 0, 1);
                ledPort.Write(new byte[] { 32 }, 0, 1);
                ledPort.Write(new byte[] { 13 }, 0, 1);

                return true;
            }
            catch (Exception err1)
            {
            Log.YazTxt(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + " " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + err1.Message.ToString());
                return false;
            }
        }
        public static bool Kapat()
        {
            try
            {
                if (ledPort.IsOpen)
                { ledPort.Close(); }
                return true;
            }
            catch (Exception err1)
            {
            Log.YazTxt(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + " " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + err1.Message.ToString());
                return false;
            }
        }
        public static bool Yaz(String metin)
        {
            try
            {
                if (!Ayar.SatirLedPort.StartsWith("COM"))
                {
                    return false;
                }
                // Closing first makes sure the baud rate is set on a closed port before it is
                // opened again.
                Kapat();
                ledPort.BaudRate = 2400;
                ledPort.Open();
                Char[] chars = metin.ToCharArray();

                ledPort.Write(new byte[] { 27 }, 0, 1);
                ledPort.Write(new byte[] { 81 }, 0, 1);
                ledPort.Write(new byte[] { 65 }, 0, 1);

                for (int i = 0; i < chars.Length; i++)
                {
                    ledPort.Write(chars[i].ToString());
                }

                ledPort.Write(new byte[] { 13 }, 0, 1);
                Kapat();
                return true;
            }
            catch (Exception err1)
            {


                Log.YazTxt("led - " + err1.Message.ToString());

                return false;
            }
        }
        public static bool totalYaz()
        {
            try
            {
                ledPort.Write(new byte[] { 12 }, 0, 1);
                ledPort.Write(new byte[] { 27 }, 0, 1);
                ledPort.Write(new byte[] { 115 }, 0, 1);
                ledPort.Write(new byte[] { 50 }, 0, 1);

                return true;
            }
            catch (Exception err1)
            {
            Log.YazTxt(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + " " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + err1.Message.ToString());
                return false;
            }

        }
        public static bool ikonTemile()
        {
            try
            {
                ledPort.Write(new byte[] { 27 }, 0, 1);
                ledPort.Write(new byte[] { 115 }, 0, 1);
                ledPort.Write(new byte[] { 48 }, 0, 1);

                return true;
            }
            catch (Exception err1)
            {
            Log.YazTxt(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + " " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + err1.Message.ToString());
                return false;
            }
        }


    }
}
