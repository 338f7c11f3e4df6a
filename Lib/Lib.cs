/*
 * Opens a cash drawer and fills WinForms combo boxes from the database. The drawer is opened in
 * one of two ways, chosen by Ayar.CekmecePort: by launching an external executable, or by writing
 * to a serial port. The serial case keeps the port in a static field that each call replaces.
 * Combo runs one Dapper query per DoldurTipi and binds the rows to the box. Every public method
 * reports success as a bool and logs exceptions instead of rethrowing them.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json;
using Dapper;
using System.IO.Ports;
using System.Data;

namespace Lib
{
    public class Cekmece
    {
        /// <summary>
        /// Shared by every serial call; each call to Ac() closes and disposes whatever is here
        /// before creating a new port.
        /// </summary>
        public static SerialPort mySerialPort;
        /// <summary>
        /// Returns true only when CekmecePort is exactly "YZC" and yzc differs from ""; a null yzc
        /// also passes that test. The value of yzc is not used otherwise. The executable is
        /// launched from path plus "\kasaac.exe", so path "C:\Pos" gives "C:\Pos\kasaac.exe", and
        /// the method does not wait for the process to finish.
        /// </summary>
        public static bool Ac(string path,string yzc)
        {
            try
            {
                if(Ayar.CekmecePort == "YZC" && yzc !="")
                {
                    Log.YazTxt("Cekmece : " + path);
                    Process.Start(path + "\\kasaac.exe");
                    return true;
                }
                else
                {
                    return false;
                }                
            }
            catch (Exception ex)
            {
                Log.YazTxt("cekmeceAc - " + ex.Message.ToString());
                return false;
            }
        }
        /// <summary>
        /// Handles only port names starting with "COM", for example "COM3". "YZC" or any other
        /// setting returns false without touching a port, and a null setting throws inside the try
        /// and is logged.
        /// </summary>
        public static bool Ac()
        {
            try
            {                
                if (!Ayar.CekmecePort.StartsWith("COM"))
                {
                    return false;
                }

                // Releases any port left over from an earlier call before a new port object is
                // created for the same name.
                if (mySerialPort != null && mySerialPort.IsOpen)
                {
                    mySerialPort.Close();
                }

                if(mySerialPort != null)
                {                   
                    mySerialPort.Dispose();                    
                }

                // The port is set to 9600 baud, 8 data bits, no parity, one stop bit and no
                // handshake. ReadBufferSize is also set to 9600, although nothing is read from the
                // port.
                mySerialPort = new SerialPort(Ayar.CekmecePort);
                mySerialPort.BaudRate = 9600;
                mySerialPort.ReadBufferSize = 9600;
                mySerialPort.Parity = Parity.None;
                mySerialPort.StopBits = StopBits.One;
                mySerialPort.DataBits = 8;
                mySerialPort.Handshake = Handshake.None;
                mySerialPort.Open();                
                // Writes the single byte 27, then closes and disposes the port right away, so the
                // port is held only for this write. The field still refers to the disposed object
                // until the next call replaces it.
                mySerialPort.Write(new byte[1] { 27 }, 0, 1);                
                mySerialPort.Close();
                mySerialPort.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                // If opening or writing fails, for example because the port is busy or absent, the
                // error is logged and cekmeceKapat tries to release the port.
                Log.YazTxt("cekmeceAc - " + ex.Message.ToString());
                cekmeceKapat();
                return false;
            }
        }
        /// <summary>
        /// Closes and disposes the shared port only if it is still open. It returns true when there
        /// was nothing to close, and false, with a log entry, if closing throws.
        /// </summary>
        private static bool cekmeceKapat()
        {
            try
            {
                if (mySerialPort.IsOpen)
                {
                    mySerialPort.Close();
                    mySerialPort.Dispose();
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.YazTxt("cekmeceKapat - " + ex.Message.ToString());
                return false;
            }
        }
    }

    public class DoldurCombo
    {
        /// <summary>
        /// Queries the active rows of the table chosen by tip and binds them with Ad as the display
        /// text and Id as the value. Some cases add a synthetic row with Id 0, shown as "Hepsi",
        /// "Seçiniz" or "YOK". A tip with no case leaves cbb untouched and still returns true.
        /// </summary>
        public static bool Combo(SqlConnection con,ComboBox cbb,DoldurTipi tip,int SalonId = 0)
        {
            try
            {
                switch (tip)
                {
                    case DoldurTipi.Kullanici:

                        // The synthetic "Hepsi" row has Id 0, so ordering by Id puts it first
                        // whenever the real Ids are positive.
                        List<frKullanici> frKullanicilar = con.Query<frKullanici>("select * from frKullanici where Aktif = 1").ToList();
                        frKullanici frKullanicix = new frKullanici();
                        frKullanicix.Id = 0;                       
                        frKullanicix.Aktif = true;
                        frKullanicix.Ad = "Hepsi";
                        frKullanicilar.Add(frKullanicix);
                        cbb.DisplayMember = "Ad";
                        cbb.ValueMember = "Id";
                        cbb.DataSource = frKullanicilar.OrderBy(u => u.Id).ToList();
                        break;
                    case DoldurTipi.Satici:
                        // Satici leaves out Id 1 as well as inactive users, and it has no "Hepsi"
                        // row.
                        List<frKullanici> frSaticilar = con.Query<frKullanici>("select * from frKullanici where Aktif = 1 and Id >1").ToList();
                        cbb.DisplayMember = "Ad";
                        cbb.ValueMember = "Id";
                        cbb.DataSource = frSaticilar.OrderBy(u => u.Id).ToList();
                        break;
                    case DoldurTipi.Kategori:
                        List<frKategori> frKategorilar = con.Query<frKategori>("select * from frKategori where Aktif = 1").ToList();
                        frKategori frKategorix = new frKategori();
                        frKategorix.Id = 0;
                        frKategorix.Aktif = true;
                        frKategorix.Ad = "Hepsi";
                        // A SiraNo of -1 sorts this row ahead of every category whose SiraNo is -1
                        // or higher.
                        frKategorix.SiraNo = -1;
                        frKategorilar.Add(frKategorix);
                        cbb.DisplayMember = "Ad";
                        cbb.ValueMember = "Id";
                        cbb.DataSource = frKategorilar.OrderBy(u => u.SiraNo).ToList();
                        break;
                    case DoldurTipi.Cari:
                        // frCari rows are mapped into frKullanici; Dapper fills only the
                        // properties whose names match the returned columns.
                        List<frKullanici> frCariler = con.Query<frKullanici>("select * from frCari where Aktif = 1").ToList();
                        frKullanici frCarix = new frKullanici();
                        frCarix.Id = 0;
                        frCarix.Aktif = true;
                        frCarix.Ad = "Hepsi";
                        frCariler.Add(frCarix);
                        cbb.DisplayMember = "Ad";
                        cbb.ValueMember = "Id";
                        cbb.DataSource = frCariler.OrderBy(u => u.Id).ToList();
                        break;
                    case DoldurTipi.CariHepsisiz:
                        List<frKullanici> frCarilar = con.Query<frKullanici>("select * from frCari where Aktif = 1").ToList();
                        cbb.DisplayMember = "Ad";
                        cbb.ValueMember = "Id";
                        // This case sorts alphabetically by Ad, unlike the Id-ordered Cari cases.
                        cbb.DataSource = frCarilar.OrderBy(u => u.Ad).ToList();
                        break;
                    case DoldurTipi.CariSeciniz:
                        List<frKullanici> frCarilars = con.Query<frKullanici>("select * from frCari where Aktif = 1").ToList();                        
                        frKullanici frCarililers = new frKullanici();
                        frCarililers.Id = 0;
                        frCarililers.Aktif = true;
                        frCarililers.Ad = "Seçiniz";                       
                        frCarilars.Add(frCarililers);
                        cbb.DisplayMember = "Ad";
                        cbb.ValueMember = "Id";
                        cbb.DataSource = frCarilars.OrderBy(u => u.Id).ToList();
                        break;
                    case DoldurTipi.Depo:
                        List<frKullanici> frDepolar = con.Query<frKullanici>("select * from frDepo Where Aktif = 1").ToList();
                        cbb.DisplayMember = "Ad";
                        cbb.ValueMember = "Id";
                        cbb.DataSource = frDepolar.OrderBy(u => u.Id).ToList();
                        break;
                    case DoldurTipi.Salon:
                        List<frSalon> frSalonlar = con.Query<frSalon>("select * from frSalon Where Aktif = 1").ToList();
                        // SiraNo is not set on this row, so where "Hepsi" lands depends on that
                        // property's default compared with the real rows.
                        frSalon frSalonx = new frSalon();
                        frSalonx.Id = 0;
                        frSalonx.Aktif = true;
                        frSalonx.Ad = "Hepsi";
                        frSalonlar.Add(frSalonx);
                        cbb.DisplayMember = "Ad";
                        cbb.ValueMember = "Id";
                        cbb.DataSource = frSalonlar.OrderBy(u => u.SiraNo).ToList();
                        break;
                    case DoldurTipi.SalonHepsisiz:
                        List<frSalon> frSalonlarx = con.Query<frSalon>("select * from frSalon Where Aktif = 1").ToList();                        
                        cbb.DisplayMember = "Ad";
                        cbb.ValueMember = "Id";
                        cbb.DataSource = frSalonlarx.OrderBy(u => u.SiraNo).ToList();
                        break;
                    case DoldurTipi.Masa:
                        // SalonId is written into the query text. With the default of 0, only
                        // tables whose SalonId is 0 are returned. The frMasa rows are loaded as
                        // frSalon objects.
                        List<frSalon> frMasalar = con.Query<frSalon>("select * from frMasa Where Aktif = 1 and SalonId="+ SalonId).ToList();
                        cbb.DisplayMember = "Ad";
                        cbb.ValueMember = "Id";
                        cbb.DataSource = frMasalar.OrderBy(u => u.SiraNo).ToList();
                        break;
                    case DoldurTipi.DoluMasa:
                        // Left-joins each table to its fis rows that are active and have a null
                        // Tarih. The f.Id>0 filter then drops tables with no such fis, so only
                        // occupied tables remain. A table with two open fis rows appears twice.
                        // The _FisId and KullaniciId columns map to frMasa properties of those
                        // names.
                        List<frMasa> frMasalarx = con.Query<frMasa>(string.Format(@"SELECT 
                                m.*,
                                f.Id as _FisId,
                                f.KullaniciId
                                FROM frMasa m
                                LEFT JOIN frFis f on f.MasaId = m.Id and f.Aktif=1 and f.Tarih IS NULL
                                WHERE m.Aktif = 1 and SalonId={0} and f.Id>0",SalonId)).ToList();

                        cbb.DisplayMember = "Ad";
                        cbb.ValueMember = "Id";
                        cbb.DataSource = frMasalarx.OrderBy(u => u.SiraNo).ToList();
                        break;
                    case DoldurTipi.Yazici:
                        List<frYazici> frYazicilar = con.Query<frYazici>("select * from frYazici Where Aktif = 1").ToList();
                        frYazici frYazicix = new frYazici();
                        frYazicix.Id = 0;
                        frYazicix.Aktif = true;
                        // The "YOK" row has Id 0, so it sorts first and gives the box a choice for
                        // no printer.
                        frYazicix.Ad = "YOK";
                        frYazicilar.Add(frYazicix);
                        cbb.DisplayMember = "Ad";
                        cbb.ValueMember = "Id";
                        cbb.DataSource = frYazicilar.OrderBy(u => u.Id).ToList();
                        break;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Logs through Log.Yzdb on a connection from dbHelper.con(90), naming the class
                // and method through reflection. It returns false, and cbb keeps whatever binding
                // it had before.
                dbHelper db = new dbHelper();
                Log.Yzdb(db.con(90), ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return false;
            }
        }

    }
}
