/*
 * Reads weights from a serial scale. Dinle opens the port named in Ayar.TeraziPort through
 * teraziDinle, which subscribes DataReceivedHandler. Each line received then goes to Dinledim,
 * which parses it by Ayar.TeraziModel and stores the weight as text in Oku. The flags devam and
 * okuyalim gate the handler and are shared between the caller's thread and the serial event
 * thread.
 */
using System;
using System.IO.Ports;
using System.Reflection;

namespace Lib
{
    public class Tem
    {
        /// <summary>
        /// Made anew from Ayar.TeraziPort each time teraziDinle opens the scale.
        /// </summary>
        public static SerialPort mySerialPort = new SerialPort();
        /// <summary>
        /// Last parsed weight as text. Negative readings are stored as "0.000", and lines that no
        /// rule accepts leave the previous value in place.
        /// </summary>
        public static string Oku { get; set; }
        /// <summary>
        /// The handler reads a line only while this and devam are both true. Every assignment in
        /// this class sets it to true.
        /// </summary>
        public static bool okuyalim = false;
        /// <summary>
        /// Cleared when opening the port fails, which stops the handler from reading until Dinle
        /// succeeds again.
        /// </summary>
        public static bool devam = false;
        public static decimal Dara { get; set; }
        public static decimal TartimTutar { get; set; }


        /// <summary>
        /// Only port names starting with "COM" are opened. The flags are set only when teraziDinle
        /// opened the port.
        /// </summary>
        public static bool Dinle()
        {
            try
            {
                if (Ayar.TeraziPort.StartsWith("COM"))
                {
                    if (!teraziDinle())
                    {
                        return false;
                    }
                    okuyalim = true;
                    devam = true;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.YazTxt("Dinle - " + ex.Message.ToString());
                devam = false;
                return false;
            }
        }
        /// <summary>
        /// Parses one line using the exact model name in Ayar.TeraziModel, so an unlisted model
        /// leaves Oku unchanged. Fixed-position Substring calls throw on short lines; the catch
        /// logs the error, sets both flags to true and returns false.
        /// </summary>
        private static bool Dinledim(String indata)
        {
            try
            {
                // NT 
                string s = "";

                if (Ayar.TeraziModel == "TEM EGE NT")
                {
                    // A signed line is cut before "kg" and stripped of signs and spaces, so "+
                    // 1.250kg" gives "1.250". A leading minus gives "0.000" instead.
                    if (indata.StartsWith("+") || indata.StartsWith("-"))
                    {
                        int indxKg = indata.IndexOf("kg");
                        if (indxKg != -1)
                        {
                            s = indata.Substring(0, indxKg);

                            s = s.Replace("+", "");
                            s = s.Replace("-", "");
                            s = s.Trim();

                            if (indata.StartsWith("-"))
                            {
                                s = "0.000";
                            }

                            Oku = s;
                        }
                    }
                }

                //TNT 15
                if (Ayar.TeraziModel == "TEM TNT015")
                {
                    if (indata.StartsWith("ST"))
                    {
                        // Lines starting with "ST" carry the weight in the six characters at
                        // positions 9 to 14. Any other line resets the reading to zero.
                        s = indata.Substring(9, 6);
                        Oku = s;
                    }
                    else
                    {
                        s = "0.000";
                        Oku = s;
                    }
                }

                //Wintec
                if (Ayar.TeraziModel == "WINTEC" && indata.StartsWith("WGT:") && indata.Contains(".") && indata.Contains("P"))
                {
                    // Only lines containing "WGT:", a decimal point and "P" get here. A minus sign
                    // anywhere in the line counts as a negative weight.
                    if (indata.Contains("-"))
                    {
                        s = "0.000";
                        Oku = s;
                    }
                    else
                    {
                        if (indata.IndexOf("P") != -1)
                        {
                            int indxWGT = indata.IndexOf(":");
                            if (indxWGT != -1)
                            {
                                int indxStart = indxWGT + 2;
                                // Takes six characters starting two places after the colon and
                                // removes the spaces inside them. The value is kept only if a
                                // decimal point falls within that window.
                                string gelenKg = indata.Substring(indxStart, 6);
                                if (gelenKg.Contains("."))
                                {
                                    s = gelenKg.Replace(" ", "");
                                    s = s.Trim();
                                    Oku = s;
                                }
                            }
                        }
                    }
                }

                //Cas
                if (Ayar.TeraziModel == "CAS ER JR")
                {
                    // Lines that contain "FFF", lack "kg" or are eight characters or shorter are
                    // logged and leave Oku unchanged.
                    if (!indata.Contains("FFF"))
                    {
                        if (indata.Contains("kg"))
                        {
                            if (indata.Length > 8)
                            {
                                if (indata.Contains("-"))
                                {
                                    s = "0.000";
                                    Oku = s;
                                }
                                else
                                {
                                    // Drops the first character and removes "kg" and any minus
                                    // signs; the trimmed rest becomes the weight.
                                    s = indata.Substring(1, indata.Length - 1).Replace("kg", "").Replace("-", "").Trim();
                                    Oku = s;
                                }
                            }
                            else
                            {
                                Log.YazTxt("Cas indata < 8 : " + indata);
                            }
                        }
                        else
                        {
                            Log.YazTxt("Cas Kg içermiyor : " + indata);
                        }
                    }
                    else
                    {
                        Log.YazTxt("Cas Kg Sınırı Aşımı : " + indata);
                    }
                }
                if (Ayar.TeraziModel == "SELES")
                {
                    if (indata.Contains("kg"))
                    {
                        // 011.340 kg
                        s = indata.Substring(6, 7);
                        // Seven characters from index 6 are taken before the sign check, so a
                        // short line containing "kg" throws and ends in the catch.
                        if (indata.Contains("-"))
                        {
                            s = "0.000";
                        }
                        Oku = s;

                    }
                    else
                    {
                        s = "0.000";
                        Oku = s;
                    }
                }

                // Reopens the gate so the next DataReceived event reads another line.
                okuyalim = true;
                devam = true;
                return true;
            }
            catch (Exception ex)
            {
                Log.YazTxt("Dinledim - " + ex.Message.ToString());
                okuyalim = true;
                devam = true;
                return false;
            }

        }
        /// <summary>
        /// Runs on the serial port's event thread, not the caller's thread, whenever bytes arrive.
        /// </summary>
        private static void DataReceivedHandler(object sender, SerialDataReceivedEventArgs e)
        {
            if (devam)
            {
                if (okuyalim)
                {
                    try
                    {
                        // ReadLine blocks until a full line has arrived, so one event may wait for
                        // text beyond the bytes that triggered it. A closed port or a read error
                        // ends in the catch.
                        Dinledim((((SerialPort)sender).ReadLine()));
                        okuyalim = true;
                    }
                    catch (Exception ex)
                    {
                        Log.YazTxt("DataReceivedHandler - " + ex.Message.ToString());
                    }
                }

            }
        }
        /// <summary>
        /// Closes the port if it is open; failures are logged to the database instead of being
        /// thrown.
        /// </summary>
        private static bool teraziKapat()
        {
            try
            {
                if (mySerialPort.IsOpen)
                {
                    mySerialPort.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                dbHelper dbH = new dbHelper();
                Log.Yzdb(dbH.con(90), ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return false;
            }
        }
        private static bool teraziDinle()
        {
            try
            {
                if (!Ayar.TeraziPort.StartsWith("COM"))
                {
                    return false;
                }

                // The old port is closed and disposed, and a new one for the current setting is
                // configured and opened, with one DataReceived subscription.
                if (mySerialPort != null && mySerialPort.IsOpen)
                {
                    mySerialPort.Close();
                }

                if (mySerialPort != null)
                {
                    mySerialPort.Dispose();
                }
                mySerialPort = new SerialPort(Ayar.TeraziPort);

                // Uses 9600 baud, 8 data bits, no parity, one stop bit and no handshake; the scale
                // must be set to match.
                mySerialPort.BaudRate = 9600;
                mySerialPort.Parity = Parity.None;
                mySerialPort.StopBits = StopBits.One;
                mySerialPort.DataBits = 8;
                mySerialPort.Handshake = Handshake.None;
                // The handler is attached to this new port object, so no subscription carries over
                // from the disposed one.
                mySerialPort.DataReceived += new SerialDataReceivedEventHandler(DataReceivedHandler);
                mySerialPort.Open();
                return true;

            }
            catch (Exception ex)
            {
                dbHelper dbH = new dbHelper();
                Log.Yzdb(dbH.con(90), ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                // Closes a half-opened port and clears devam so the handler stops reading after a
                // failed open.
                teraziKapat();
                devam = false;
                return false;
            }
        }

    }
}
