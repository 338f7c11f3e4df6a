/*
 * Every method closes any port still open before setting PortName, because SerialPort refuses a
 * name change on an open port, and the catch blocks close it too so a write that fails midway does
 * not block the next call. Methods report true or false and write failures to the text log.
 */
using System;
using System.IO.Ports;

namespace Lib
{
    /// <summary>
    /// Each write opens the port named by Ayar.SatirLedPort at 2400 baud and closes it afterwards.
    /// </summary>
    public class Led
    {
        /// <summary>
        /// The one instance all methods reuse; its PortName changes only while it is closed.
        /// </summary>
        public static SerialPort ledPort = new SerialPort();

        public static bool Temizle()
        {
            try
            {
                // Unlike Yaz, this does not check that the port name starts with COM; a bad name
                // fails at Open and returns false.
                Kapat();
                ledPort.PortName = Ayar.SatirLedPort;
                ledPort.BaudRate = 2400;
                ledPort.Open();
                // Sends the same three-byte prefix Yaz sends, then fifteen copies of one byte,
                // then the closing byte Yaz also ends with.
                ledPort.Write(new byte[] { 27 }, 0, 1);
                ledPort.Write(new byte[] { 81 }, 0, 1);
                ledPort.Write(new byte[] { 65 }, 0, 1);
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

                Kapat();
                return true;
            }
            catch (Exception err1)
            {
                Kapat();
            Log.YazTxt(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + " " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + err1.Message.ToString());
                return false;
            }
        }
        /// <summary>
        /// Returns true also when the port was already closed; only an error from Close gives
        /// false.
        /// </summary>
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
                // Names that do not start with "COM" return false before the port is touched; a
                // null Ayar.SatirLedPort throws here and is caught.
                if (!Ayar.SatirLedPort.StartsWith("COM"))
                {
                    return false;
                }
                Kapat();
                ledPort.PortName = Ayar.SatirLedPort;
                ledPort.BaudRate = 2400;
                ledPort.Open();
                Char[] chars = metin.ToCharArray();

                ledPort.Write(new byte[] { 27 }, 0, 1);
                ledPort.Write(new byte[] { 81 }, 0, 1);
                ledPort.Write(new byte[] { 65 }, 0, 1);

                for (int i = 0; i < chars.Length; i++)
                {
                    // SerialPort.Write(string) encodes with the port's Encoding, ASCII by default,
                    // so characters outside ASCII, such as Turkish letters, arrive as '?'.
                    ledPort.Write(chars[i].ToString());
                }

                ledPort.Write(new byte[] { 13 }, 0, 1);
                Kapat();
                return true;
            }
            catch (Exception err1)
            {
                // The port may have been opened before the failure, so it is closed before
                // logging.
                Kapat();


                Log.YazTxt("led - " + err1.Message.ToString());

                return false;
            }
        }
        public static bool totalYaz()
        {
            try
            {
                Kapat();
                ledPort.PortName = Ayar.SatirLedPort;
                ledPort.BaudRate = 2400;
                ledPort.Open();
                // A fixed four-byte command, written one byte at a time, with no text and no
                // closing byte.
                ledPort.Write(new byte[] { 12 }, 0, 1);
                ledPort.Write(new byte[] { 27 }, 0, 1);
                ledPort.Write(new byte[] { 115 }, 0, 1);
                ledPort.Write(new byte[] { 50 }, 0, 1);

                Kapat();
                return true;
            }
            catch (Exception err1)
            {
                Kapat();
            Log.YazTxt(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + " " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + err1.Message.ToString());
                return false;
            }

        }
        public static bool ikonTemile()
        {
            try
            {
                Kapat();
                ledPort.PortName = Ayar.SatirLedPort;
                ledPort.BaudRate = 2400;
                ledPort.Open();
                // Three bytes; the first two match the second and third bytes totalYaz sends, and
                // the last differs.
                ledPort.Write(new byte[] { 27 }, 0, 1);
                ledPort.Write(new byte[] { 115 }, 0, 1);
                ledPort.Write(new byte[] { 48 }, 0, 1);

                Kapat();
                return true;
            }
            catch (Exception err1)
            {
                Kapat();
            Log.YazTxt(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + " " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + err1.Message.ToString());
                return false;
            }
        }


    }
}
