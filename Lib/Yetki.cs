/*
 * Loads a user's permission flags from the frYetki table into process-wide static booleans, and
 * makes sure each permission name has a row for that user. Toparla reads the user's rows and hands
 * each of the 25 names that has no row to Ekle.Yetki with a preset Durum. YetkiCek reads the rows
 * again and copies each named row's Durum into the matching property. Both match rows only by
 * exact Ad text, so the names in the two methods must stay identical. Both log any exception
 * through Log.Yzdb and return a failure value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Dapper;

namespace Lib
{
    /// <summary>
    /// Every flag is static, so one set of values serves the whole process. A later YetkiCek call
    /// for another user overwrites them, and until the first successful call each flag is false.
    /// </summary>
    public static class Yetki
    {
        /// <summary>
        /// YetkiCek sets each property from the frYetki row whose Ad is the text mapped to it
        /// there. The public setters let other code change a flag in memory without touching the
        /// table.
        /// </summary>
        public static bool FiyatDegistirme { get; set; }
        public static bool FisSil { get; set; }
        public static bool SatisFisSil { get; set; }
        public static bool Iskonto { get; set; }
        public static bool UrunYonetimi { get; set; }
        public static bool Ayarlar { get; set; }
        public static bool ZRaporu { get; set; }
        public static bool KullaniciIslemleri { get; set; }
        public static bool SatisLog { get; set; }
        public static bool Menu { get; set; }
        public static bool Iade { get; set; }
        public static bool FaturaIslemleri { get; set; }
        public static bool FaturaGuncelle { get; set; }
        public static bool FaturaSil { get; set; }
        public static bool UretimIslemleri { get; set; }
        public static bool SayimIslemleri { get; set; }
        public static bool DepoIslemleri { get; set; }
        public static bool MasaTasi { get; set; }
        public static bool SatisEkraniMiktarDusur { get; set; }
        public static bool Ikram { get; set; }
        public static bool SatisFisleri { get; set; }
        public static bool UrunSatislari { get; set; }
        public static bool OdemeAlNakit { get; set; }
        public static bool OdemeAlKart { get; set; }
        public static bool OdemeAlHesap { get; set; }
        /// <summary>
        /// Returns true only when all 25 names were found and copied. If a name has no row,
        /// FirstOrDefault returns null, reading Durum on it throws, and the catch returns false.
        /// Flags assigned before that name then hold the new user's values, while later ones keep
        /// whatever they held before.
        /// </summary>
        public static bool YetkiCek(SqlConnection con, int kullaniciId)
        {
            try
            {
                // Dapper binds the anonymous object's kullaniciId to @kullaniciId, so the value
                // goes in as a parameter rather than into the SQL text.
                var query = "select * from frYetki where KullaniciId = @kullaniciId";
                var model = con.Query<frYetki>(query, new { kullaniciId }).ToList();
                // The == comparison is an exact, ordinal, case-sensitive string match. When
                // several rows share an Ad, FirstOrDefault takes the first one in the order the
                // query returned them.
                FiyatDegistirme = model.Where(u => u.Ad == "Fiyat Değiştirme").FirstOrDefault().Durum;
                FisSil = model.Where(u => u.Ad == "Fiş Sil").FirstOrDefault().Durum;
                Iskonto = model.Where(u => u.Ad == "İskonto").FirstOrDefault().Durum;
                UrunYonetimi = model.Where(u => u.Ad == "Ürün Yönetimi").FirstOrDefault().Durum;
                Ayarlar = model.Where(u => u.Ad == "Ayarlara Giriş").FirstOrDefault().Durum;
                ZRaporu = model.Where(u => u.Ad == "Z Raporu").FirstOrDefault().Durum;
                KullaniciIslemleri = model.Where(u => u.Ad == "Kullanıcı İşlemleri").FirstOrDefault().Durum;
                SatisLog = model.Where(u => u.Ad == "Satış Logları").FirstOrDefault().Durum;
                Menu = model.Where(u => u.Ad == "Menü").FirstOrDefault().Durum;
                Iade = model.Where(u => u.Ad == "İade Alımı").FirstOrDefault().Durum;
                FaturaIslemleri = model.Where(u => u.Ad == "Fatura İşlemleri").FirstOrDefault().Durum;
                FaturaGuncelle = model.Where(u => u.Ad == "Fatura Güncelle").FirstOrDefault().Durum;
                FaturaSil = model.Where(u => u.Ad == "Fatura Sil").FirstOrDefault().Durum;
                UretimIslemleri = model.Where(u => u.Ad == "Üretim İşlemleri").FirstOrDefault().Durum;
                SayimIslemleri = model.Where(u => u.Ad == "Sayım İşlemleri").FirstOrDefault().Durum;
                DepoIslemleri = model.Where(u => u.Ad == "Depo İşlemleri").FirstOrDefault().Durum;
                // The assignment order here differs from Toparla's seeding order; only the Ad text
                // links each property to its row.
                SatisFisSil = model.Where(u => u.Ad == "Satış Sayfası Fiş Sil").FirstOrDefault().Durum;
                MasaTasi = model.Where(u => u.Ad == "Masa Tasi").FirstOrDefault().Durum;
                SatisEkraniMiktarDusur = model.Where(u => u.Ad == "Satış Ekranı Miktar Düşür").FirstOrDefault().Durum;
                // This name is written with a plain capital I, unlike İskonto or İade Alımı, and
                // must stay so to match the row Toparla seeds.
                Ikram = model.Where(u => u.Ad == "Ikram").FirstOrDefault().Durum;
                SatisFisleri = model.Where(u => u.Ad == "Satış Fişleri Giriş").FirstOrDefault().Durum;
                UrunSatislari = model.Where(u => u.Ad == "Ürün Satışları").FirstOrDefault().Durum;
                OdemeAlNakit = model.Where(u => u.Ad == "Ödeme Al Nakit").FirstOrDefault().Durum;
                OdemeAlKart = model.Where(u => u.Ad == "Ödeme Al Kart").FirstOrDefault().Durum;
                // The text ends in Parcalı, with a plain c and a dotless ı, and must match
                // Toparla's seed character for character.
                OdemeAlHesap = model.Where(u => u.Ad == "Ödeme Al Parcalı").FirstOrDefault().Durum;
                // Reached only after all 25 lookups succeeded.
                return true;
            }
            catch (Exception ex)
            {
                // The class and method names come from reflection, so the values passed are Yetki
                // and YetkiCek; the last argument is passed empty.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return false;
            }
        }
        /// <summary>
        /// Returns the user's rows as they were read before any additions, so names handed to
        /// Ekle.Yetki during this call are absent from the result. A later call returns them only
        /// if Ekle.Yetki stored them.
        /// </summary>
        public static List<frYetki> Toparla(SqlConnection con, int kullaniciId)
        {
            try
            {
                var query = "select * from frYetki where KullaniciId = @kullaniciId";
                var model = con.Query<frYetki>(query, new { kullaniciId }).ToList();
                // One object is reused for every missing name: Id stays 0 and KullaniciId stays
                // the given user. Each branch sets Ad and Durum just before calling Ekle.Yetki, so
                // the Durum from this initializer never reaches that call.
                frYetki yetki = new frYetki()
                {
                    Id = 0,
                    KullaniciId = kullaniciId,
                    Durum = false
                };
                // Each check looks for any row with exactly this Ad. An existing row is left
                // untouched whatever its Durum, so this method itself changes no existing
                // permission.
                if (model.Where(u => u.Ad == "Fiyat Değiştirme").FirstOrDefault() == null)
                {
                    yetki.Ad = "Fiyat Değiştirme";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Fiş Sil").FirstOrDefault() == null)
                {
                    yetki.Ad = "Fiş Sil";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "İskonto").FirstOrDefault() == null)
                {
                    yetki.Ad = "İskonto";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Ürün Yönetimi").FirstOrDefault() == null)
                {
                    yetki.Ad = "Ürün Yönetimi";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Ayarlara Giriş").FirstOrDefault() == null)
                {
                    yetki.Ad = "Ayarlara Giriş";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                // Z Raporu is one of five names seeded as granted. The others are Satış Fişleri
                // Giriş and the three Ödeme Al names; the remaining twenty start denied.
                if (model.Where(u => u.Ad == "Z Raporu").FirstOrDefault() == null)
                {
                    yetki.Ad = "Z Raporu";
                    yetki.Durum = true;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Satış Fişleri Giriş").FirstOrDefault() == null)
                {
                    yetki.Ad = "Satış Fişleri Giriş";
                    yetki.Durum = true;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Ürün Satışları").FirstOrDefault() == null)
                {
                    yetki.Ad = "Ürün Satışları";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Kullanıcı İşlemleri").FirstOrDefault() == null)
                {
                    yetki.Ad = "Kullanıcı İşlemleri";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Satış Logları").FirstOrDefault() == null)
                {
                    yetki.Ad = "Satış Logları";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Menü").FirstOrDefault() == null)
                {
                    yetki.Ad = "Menü";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "İade Alımı").FirstOrDefault() == null)
                {
                    yetki.Ad = "İade Alımı";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Fatura İşlemleri").FirstOrDefault() == null)
                {
                    yetki.Ad = "Fatura İşlemleri";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Fatura Güncelle").FirstOrDefault() == null)
                {
                    yetki.Ad = "Fatura Güncelle";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Fatura Sil").FirstOrDefault() == null)
                {
                    yetki.Ad = "Fatura Sil";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Üretim İşlemleri").FirstOrDefault() == null)
                {
                    yetki.Ad = "Üretim İşlemleri";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Sayım İşlemleri").FirstOrDefault() == null)
                {
                    yetki.Ad = "Sayım İşlemleri";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Depo İşlemleri").FirstOrDefault() == null)
                {
                    yetki.Ad = "Depo İşlemleri";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Satış Sayfası Fiş Sil").FirstOrDefault() == null)
                {
                    yetki.Ad = "Satış Sayfası Fiş Sil";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Masa Tasi").FirstOrDefault() == null)
                {
                    yetki.Ad = "Masa Tasi";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Satış Ekranı Miktar Düşür").FirstOrDefault() == null)
                {
                    yetki.Ad = "Satış Ekranı Miktar Düşür";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Ikram").FirstOrDefault() == null)
                {
                    yetki.Ad = "Ikram";
                    yetki.Durum = false;
                    Ekle.Yetki(con, yetki);
                }
                // All three payment names are seeded as true, so a user who gets them from this
                // method starts with all three granted.
                if (model.Where(u => u.Ad == "Ödeme Al Nakit").FirstOrDefault() == null)
                {
                    yetki.Ad = "Ödeme Al Nakit";
                    yetki.Durum = true;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Ödeme Al Kart").FirstOrDefault() == null)
                {
                    yetki.Ad = "Ödeme Al Kart";
                    yetki.Durum = true;
                    Ekle.Yetki(con, yetki);
                }
                if (model.Where(u => u.Ad == "Ödeme Al Parcalı").FirstOrDefault() == null)
                {
                    yetki.Ad = "Ödeme Al Parcalı";
                    yetki.Durum = true;
                    Ekle.Yetki(con, yetki);
                }
                return model;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                // An empty list is also what a user with no rows would get back, so a caller
                // cannot tell a failure from that case by the result alone.
                return new List<frYetki>();
            }
        }
    }
}
