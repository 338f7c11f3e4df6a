-- Database of the point-of-sale system: the tables, columns and routines that Lib and ZalsaTix use.
CREATE TABLE [dbo].[frKullanici] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frKullanici] PRIMARY KEY,
    [Aktif] BIT NOT NULL DEFAULT 1,
    [Ad] NVARCHAR(100) NULL,
    [Parola] NVARCHAR(50) NULL,
    [Tip] INT NOT NULL DEFAULT 0,
    [PrimYuzde] INT NOT NULL DEFAULT 0,
    [AcilisEkran] NVARCHAR(50) NULL,
    [Ver] INT NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[frYetki] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frYetki] PRIMARY KEY,
    [Aktif] BIT NOT NULL DEFAULT 1,
    [Ad] NVARCHAR(100) NULL,
    [KullaniciId] INT NOT NULL DEFAULT 0,
    [Durum] BIT NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[frKategori] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frKategori] PRIMARY KEY,
    [Aktif] BIT NOT NULL DEFAULT 1,
    [Ad] NVARCHAR(100) NULL,
    [SiraNo] INT NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[frUrun] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frUrun] PRIMARY KEY,
    [Aktif] BIT NOT NULL DEFAULT 1,
    [Ad] NVARCHAR(200) NULL,
    [KategoriId] INT NOT NULL DEFAULT 0,
    [Dokunmatik] BIT NOT NULL DEFAULT 0,
    [Tartim] BIT NOT NULL DEFAULT 0,
    [AlisFiyat] DECIMAL(18,2) NOT NULL DEFAULT 0,
    [SatisFiyat] DECIMAL(18,2) NOT NULL DEFAULT 0,
    [SatisFiyat2] DECIMAL(18,2) NOT NULL DEFAULT 0,
    [Barkod] NVARCHAR(50) NULL,
    [KdvOrani] INT NOT NULL DEFAULT 0,
    [PluNo] INT NOT NULL DEFAULT 0,
    [Minimal] INT NOT NULL DEFAULT 0,
    [SiraNo] INT NOT NULL DEFAULT 0,
    [YaziciId] INT NOT NULL DEFAULT 0,
    [Qr] BIT NOT NULL DEFAULT 0,
    [Aciklama] NVARCHAR(500) NULL,
    [CariId] INT NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[frStok] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frStok] PRIMARY KEY,
    [UrunId] INT NOT NULL,
    [DepoId] INT NOT NULL,
    [Stok] DECIMAL(18,3) NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[frCari] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frCari] PRIMARY KEY,
    [Aktif] BIT NOT NULL DEFAULT 1,
    [Ad] NVARCHAR(200) NULL,
    [Tip] INT NOT NULL DEFAULT 0,
    [Telefon] NVARCHAR(50) NULL,
    [Tel1] NVARCHAR(50) NULL,
    [Adres] NVARCHAR(500) NULL,
    [Yetkili] NVARCHAR(100) NULL,
    [VDaire] NVARCHAR(100) NULL,
    [VNo] NVARCHAR(50) NULL,
    [Il] NVARCHAR(50) NULL,
    [Ilce] NVARCHAR(50) NULL
)
GO
CREATE TABLE [dbo].[frDepo] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frDepo] PRIMARY KEY,
    [Aktif] BIT NOT NULL DEFAULT 1,
    [Ad] NVARCHAR(100) NULL
)
GO
-- Depot 1 is the till (Enums.Depo.Kasa).
IF NOT EXISTS (SELECT 1 FROM frDepo WHERE Id = 1)
    INSERT INTO frDepo (Ad) VALUES (N'Kasa')
GO
CREATE TABLE [dbo].[frSalon] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frSalon] PRIMARY KEY,
    [Aktif] BIT NOT NULL DEFAULT 1,
    [Ad] NVARCHAR(100) NULL,
    [SiraNo] INT NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[frMasa] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frMasa] PRIMARY KEY,
    [Aktif] BIT NOT NULL DEFAULT 1,
    [Ad] NVARCHAR(100) NULL,
    [SalonId] INT NOT NULL DEFAULT 0,
    [SiraNo] INT NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[frFis] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frFis] PRIMARY KEY,
    [Aktif] BIT NOT NULL DEFAULT 1,
    [KullaniciId] INT NOT NULL DEFAULT 0,
    [CariId] INT NOT NULL DEFAULT 0,
    [Tip] INT NOT NULL DEFAULT 0,
    [Aciklama] NVARCHAR(500) NULL,
    [FaturaNo] NVARCHAR(50) NULL,
    [AlinanPara] DECIMAL(18,2) NOT NULL DEFAULT 0,
    [Tarih] DATETIME NULL,
    [KaynakId] INT NOT NULL DEFAULT 0,
    [HedefId] INT NOT NULL DEFAULT 0,
    [MasaId] INT NOT NULL DEFAULT 0,
    [AcilisTarih] DATETIME NULL,
    [PaketciId] INT NOT NULL DEFAULT 0,
    [Yazarkasa] BIT NOT NULL DEFAULT 0,
    [SilinmeTarihi] DATETIME NULL,
    [SilinmeAciklama] NVARCHAR(500) NULL
)
GO
CREATE TABLE [dbo].[frFisDetay] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frFisDetay] PRIMARY KEY,
    [Aktif] BIT NOT NULL DEFAULT 1,
    [FisId] INT NOT NULL,
    [Tarih] DATETIME NULL,
    [UrunId] INT NOT NULL DEFAULT 0,
    [Fiyat] DECIMAL(18,2) NOT NULL DEFAULT 0,
    [Miktar] DECIMAL(18,3) NOT NULL DEFAULT 0,
    [CariId] INT NOT NULL DEFAULT 0,
    [KdvYuzde] INT NOT NULL DEFAULT 0,
    [Odendi] BIT NOT NULL DEFAULT 0,
    [OdendiTarih] DATETIME NULL,
    [YazdirildiMiktar] DECIMAL(18,3) NOT NULL DEFAULT 0,
    [YazdirildiTarih] DATETIME NULL,
    [KaydedildiMiktar] DECIMAL(18,3) NOT NULL DEFAULT 0,
    [KullaniciId] INT NOT NULL DEFAULT 0,
    [YazdirmaServisi] BIT NOT NULL DEFAULT 0,
    [SaticiId] INT NOT NULL DEFAULT 0,
    [Ikram] BIT NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[frFisDetayIlave] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frFisDetayIlave] PRIMARY KEY,
    [Aktif] BIT NOT NULL DEFAULT 1,
    [FisId] INT NOT NULL,
    [FisDetayId] INT NOT NULL,
    [IlaveId] INT NOT NULL,
    [Fiyat] DECIMAL(18,2) NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[frFisDetayHareket] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frFisDetayHareket] PRIMARY KEY,
    [FisDetayId] INT NOT NULL,
    [Tarih] DATETIME NULL,
    [EskiMiktar] DECIMAL(18,3) NOT NULL DEFAULT 0,
    [YeniMiktar] DECIMAL(18,3) NOT NULL DEFAULT 0,
    [Kaydedildi] BIT NOT NULL DEFAULT 0,
    [Yazdirildi] BIT NOT NULL DEFAULT 0,
    [Bilgi] NVARCHAR(500) NULL
)
GO
CREATE TABLE [dbo].[frOdeme] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frOdeme] PRIMARY KEY,
    [Aktif] BIT NOT NULL DEFAULT 1,
    [FisId] INT NOT NULL,
    [FisDetayId] INT NOT NULL DEFAULT 0,
    [Tutar] DECIMAL(18,2) NOT NULL DEFAULT 0,
    [CariId] INT NOT NULL DEFAULT 0,
    [Tarih] DATETIME NULL,
    [OdemeTipiId] INT NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[frIlave] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frIlave] PRIMARY KEY,
    [Aktif] BIT NOT NULL DEFAULT 1,
    [UrunId] INT NOT NULL,
    [Ad] NVARCHAR(100) NULL,
    [Fiyat] DECIMAL(18,2) NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[frYazici] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frYazici] PRIMARY KEY,
    [Aktif] BIT NOT NULL DEFAULT 1,
    [Ad] NVARCHAR(100) NULL,
    [Yol] NVARCHAR(300) NULL
)
GO
CREATE TABLE [dbo].[frLog] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frLog] PRIMARY KEY,
    [Detay] NVARCHAR(MAX) NULL,
    [Form] NVARCHAR(100) NULL,
    [Tarih] DATETIME NULL,
    [Kullanici] INT NOT NULL DEFAULT 0,
    [Islem] NVARCHAR(100) NULL,
    [Exc] NVARCHAR(MAX) NULL,
    [LocalIp] NVARCHAR(50) NULL,
    [Gon] BIT NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[frBilgi] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frBilgi] PRIMARY KEY,
    [SonVtIslem] DATETIME NULL
)
GO
CREATE TABLE [dbo].[frGorev] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frGorev] PRIMARY KEY,
    [Gorev] NVARCHAR(500) NULL,
    [Yapildi] BIT NOT NULL DEFAULT 0,
    [Surekli] BIT NOT NULL DEFAULT 0,
    [FirmaId] INT NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[frFirma] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frFirma] PRIMARY KEY,
    [Aktif] BIT NOT NULL DEFAULT 1,
    [Anahtar] NVARCHAR(100) NULL,
    [Kullanildi] BIT NOT NULL DEFAULT 0,
    [Silindi] BIT NOT NULL DEFAULT 0,
    [Aktarim] BIT NOT NULL DEFAULT 0,
    [AktarimGun] INT NOT NULL DEFAULT 0,
    [FirmaAdi] NVARCHAR(200) NULL,
    [KullaniciAdi] NVARCHAR(100) NULL,
    [Sifre] NVARCHAR(100) NULL,
    [Tel] NVARCHAR(50) NULL,
    [Guncelleme] BIT NOT NULL DEFAULT 0,
    [InternetZorunlu] BIT NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[frSatisLog] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frSatisLog] PRIMARY KEY,
    [UrunId] INT NOT NULL,
    [KullaniciId] INT NOT NULL,
    [Tarih] DATETIME NULL,
    [Aciklama] NVARCHAR(500) NULL,
    [EskiMiktar] DECIMAL(18,3) NOT NULL DEFAULT 0,
    [YeniMiktar] DECIMAL(18,3) NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[frTabloLog] (
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frTabloLog] PRIMARY KEY,
    [Tablo] NVARCHAR(100) NULL,
    [Sutun] NVARCHAR(100) NULL,
    [BirimId] INT NOT NULL DEFAULT 0,
    [EskiDeger] NVARCHAR(500) NULL,
    [YeniDeger] NVARCHAR(500) NULL,
    [Tarih] DATETIME NULL,
    [LocalIp] NVARCHAR(50) NULL,
    [PcAdi] NVARCHAR(100) NULL,
    [KullaniciId] INT NOT NULL DEFAULT 0
)
GO
-- Stock of a product in a depot from its receipt lines, with the signs of Ekle.StokHesapla:
-- types 1, 4, 14, 16 and 17 lower it, 11 moves it from KaynakId to HedefId, 9 leaves it alone,
-- 8 (a count) sets it, and the other types raise it. Only lines after the last count are added.
CREATE FUNCTION [dbo].[fnc_Stok] (@UrunId INT, @DepoId INT)
RETURNS DECIMAL(18,3)
AS
BEGIN
    RETURN (
        SELECT ISNULL(SUM(CASE
                    WHEN f.Tip = 8 THEN fd.Miktar
                    WHEN f.Tip IN (1, 4, 14, 16, 17) THEN -fd.Miktar
                    WHEN f.Tip = 11 THEN (CASE WHEN f.HedefId = @DepoId THEN fd.Miktar ELSE 0 END)
                                       - (CASE WHEN f.KaynakId = @DepoId THEN fd.Miktar ELSE 0 END)
                    ELSE fd.Miktar END), 0)
        FROM frFisDetay fd
        INNER JOIN frFis f ON f.Id = fd.FisId
        WHERE fd.Aktif = 1 AND f.Aktif = 1 AND f.Tip <> 9 AND fd.UrunId = @UrunId
          AND (f.KaynakId = @DepoId OR (f.Tip = 11 AND f.HedefId = @DepoId))
          AND fd.Id >= ISNULL((SELECT MAX(s.Id) FROM frFisDetay s
                               INNER JOIN frFis sf ON sf.Id = s.FisId
                               WHERE s.Aktif = 1 AND sf.Aktif = 1 AND sf.Tip = 8
                                 AND s.UrunId = @UrunId AND sf.KaynakId = @DepoId), 0)
    )
END
GO
-- Open tasks of a firm.
CREATE PROCEDURE [dbo].[sp_ListGorev] @FirmaId INT
AS
BEGIN
    SELECT * FROM frGorev WHERE FirmaId = @FirmaId AND Yapildi = 0 ORDER BY Id
END
GO
-- Till: the active lines of the active receipts closed between the two dates.
CREATE PROCEDURE [dbo].[sp_ListKasa] @BasTarih DATETIME, @BitTarih DATETIME
AS
BEGIN
    SELECT fd.*, u.Ad AS UrunAd, f.Tip AS Tip, (fd.Miktar * fd.Fiyat) AS Tutar, f.Tarih AS Tarih,
           f.KaynakId, f.HedefId, f.MasaId
    FROM frFisDetay fd
    INNER JOIN frFis f ON f.Id = fd.FisId
    LEFT JOIN frUrun u ON u.Id = fd.UrunId
    WHERE fd.Aktif = 1 AND f.Aktif = 1 AND f.Tarih >= @BasTarih AND f.Tarih <= @BitTarih
    ORDER BY f.Tarih, fd.Id
END
GO
-- Deletes a product with its stock rows and extras; returns the number of products deleted.
CREATE PROCEDURE [dbo].[sp_SilUrun] @Id INT
AS
BEGIN
    DELETE FROM frStok WHERE UrunId = @Id
    DELETE FROM frIlave WHERE UrunId = @Id
    DELETE FROM frUrun WHERE Id = @Id
    SELECT @@ROWCOUNT
END
GO
