/*
 * Sends a sales record to a payment device on the local network and returns the device's raw
 * reply. Sat loads the record, its lines and its payments. It builds the request body as
 * single-quoted JSON text with string concatenation, then swaps every single quote for a double
 * quote before posting. Pair must answer "OK" before CompleteSale is called, and both read the
 * target device from Ayar. The nested classes give the shape of the pairing and sale responses.
 * TransactionHandle is shared by both response roots.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using RestSharp;

namespace Lib
{
	/// <summary>
	/// Every member is static, so the only state between calls is the Ayar settings and the
	/// process-wide ServicePointManager protocol that both requests set.
	/// </summary>
	public class Pavo
	{
		// adisyon yazılıyor...
		public static string Sat(SqlConnection con, int FisId,
			string tc, string ad, string sehir, string ilce)
		{
			// Sonuc is assigned only in the catch block; every other path returns from inside the
			// try.
			string Sonuc;

			try
			{
				// An id below 1 returns before any database read. The message does not start with
				// "Hata", unlike the other failure results.
				if(FisId < 1) return "Fis Id Hatalı";
				// The 11-character default tax number later makes CustomerType "1", so an
				// anonymous sale is always sent as that customer type.
				if(string.IsNullOrEmpty(tc)) tc = "11111111111";
				if(string.IsNullOrEmpty(ad)) ad = "NİHAİ TÜKETİCİ";
				if(string.IsNullOrEmpty(sehir)) sehir = "İzmir";
				if(string.IsNullOrEmpty(ilce)) ilce = "Konak";

				// Iskonto is later taken from the rows in lDetay whose UrunId is -1, so the detail
				// list needs those rows to carry any discount.
				frFis mFis = Bilgi.Fis(con, FisId, false, false);
				List<frFisDetay> lDetay = Liste.FisDetay(con, FisId, 0, 0, true, false, DateTime.Today, DateTime.Today);
				List<frOdeme> lOdeme = Liste.Odeme(con, FisId, 0, true, false, DateTime.Today, DateTime.Today);

				// fiş kalemlerinden iskontoyu toplar
				decimal Iskonto = lDetay.Where(u => u.UrunId == -1)
					.Sum(u => u.Tutar);

				// ödemelerden toplamı toplar
				decimal Nakit = lOdeme.Where(u => u.OdemeTipiId == (int)Enums.OdemeTipi.Nakit)
					.Sum(u => u.Tutar);
				// Only the two OdemeTipi values Nakit and KrediKarti count. A payment of any other
				// type is left out of both Toplam and the PaymentInformations array.
				decimal KrediKarti = lOdeme.Where(u => u.OdemeTipiId == (int)Enums.OdemeTipi.KrediKarti)
					.Sum(u => u.Tutar);
				// Toplam is the amount paid, not the sum of the lines. For example, Nakit 30 plus
				// KrediKarti 70 gives Toplam 100, which is sent as TotalPrice.
				decimal Toplam = Nakit + KrediKarti;
				double dNakit = Convert.ToDouble(Nakit);
				double dKrediKarti = Convert.ToDouble(KrediKarti);
				double dToplam = Convert.ToDouble(Toplam);
				// ClientSeqId is the record id times ten, so id 57 gives 570. It is used both as
				// TransactionSequence and inside OrderNo.
				int ClientSeqId = mFis.Id * 10;

				// Discount rows may hold a negative Tutar, so -15 becomes 15 here. The value is
				// then added to build GrossPrice and sent as a positive PriceEffect amount.
				if(Iskonto < 0) Iskonto *= -1;

				string Odeme = "";
				if (Nakit > 0)
				{
					// double.ToString uses the current culture, so "30,5" becomes "30.5" to keep
					// the number valid in JSON. The default format has no group separators, so
					// only the decimal mark changes.
					Odeme += @"{'Mediator': 1, 'Amount': " + dNakit.ToString().Replace(",", ".") +
						", 'CurrencyCode': 'TRY', 'ExchangeRate': 1},";
				}
				if (KrediKarti > 0)
				{
					Odeme += @"{'Mediator': 2, 'Amount': " + dKrediKarti.ToString().Replace(",", ".") +
						", 'CurrencyCode': 'TRY', 'ExchangeRate': 1},";
				}
				// Each entry ends with a comma, so the last one is trimmed to keep the array
				// valid. If neither amount is positive, Odeme stays empty and the array is sent
				// empty.
				if(Odeme.EndsWith(","))
					Odeme = Odeme.Substring(0, Odeme.Length - 1);

				// urunleri topluyor
				string Urun = "";
				// Declared outside the loop, but it is set again on every line, so no code carries
				// over from the previous product.
				string TaxGroupCode = "";
				// OrderNo is "PV", then the ten digits of month, day, hour, minute and second,
				// then "F" plus FisId and "P" plus ClientSeqId. For example, FisId 57 ends the
				// string with "F57P570".
				string Id = "PV" + DateTime.Now.ToString("MMddHHmmss") +
					"F" + FisId + "P" + ClientSeqId;
				foreach (frFisDetay mDetay in lDetay)
				{
					string UrunAd = JsonMetin(mDetay.UrunAd);
					
					// iskonto satırlarını ve fiyatı 0 olan
					// kayıtları almıyoruz
					if (mDetay.UrunId < 1 ||
						mDetay.Fiyat == 0) continue;

					// Each line takes the code of its own VAT rate: KDV1, KDV10, KDV20 and so on.
					TaxGroupCode = "KDV" + mDetay.KdvYuzde;
					// A rate of 0 maps to "805". Every other rate keeps "KDV" plus the rate, so 20
					// gives "KDV20".
					if(mDetay.KdvYuzde == 0) TaxGroupCode = "805"; // kdv exempt
					if(mDetay.KdvYuzde == 1) TaxGroupCode = "KDV1"; // KDV %1
					if(mDetay.KdvYuzde == 10) TaxGroupCode = "KDV10"; // KDV %10

					double ItemQty = Convert.ToDouble(mDetay.Miktar);
					double UnitPrice = Convert.ToDouble(mDetay.Fiyat);
					// Both GrossPriceAmount and TotalPriceAmount receive the line's Tutar, while
					// UnitPriceAmount receives Fiyat.
					double Total = Convert.ToDouble(mDetay.Tutar);

					// advisyon yaz
					Urun += @"{
                                            'Name': '" + UrunAd + @"',
                                            'IsGeneric': false,
                                            'UnitCode': 'C62',
                                            'TaxGroupCode': '" + TaxGroupCode + @"',
                                            'ItemQuantity': " + ItemQty.ToString().Replace(",", ".") + @",
                                            'UnitPriceAmount': " + UnitPrice.ToString().Replace(",", ".") + @",
                                            'GrossPriceAmount': " + Total.ToString().Replace(",", ".") + @",
                                            'TotalPriceAmount': " + Total.ToString().Replace(",", ".") + @",
                                            'ReservedText': ''
                                          },";
				}

				// Removes the trailing comma left by the last product so that AddedSaleItems
				// parses. If every line was skipped, the array is sent empty.
				if(Urun.EndsWith(","))
					Urun = Urun.Substring(0, Urun.Length - 1);

				// Pairing runs again on every sale. Any reply other than exactly "OK" skips the
				// sale, including "Hata…" text and the empty string Pair returns after an
				// exception.
				string RetPair = Pair();
				Log.YazTxt("pairle : " + RetPair);

				if(RetPair == "OK")
				{
					// GrossPrice adds the discount back onto what was paid. Payments of 85 with a
					// 15 discount give GrossPrice 100 and TotalPrice 85. CustomerType is "1" only
					// for an 11-character tc and "2" for any other length.
					double Grand = Convert.ToDouble(Toplam + Iskonto);

					// 1 tüketiciye kesilir, 2 kurumsala
					string CustomerType = tc.Length == 11 ? "1" : "2";

					// ana kayit
					string Veri = @"{
                                      'TransactionHandle': {
                                        'SerialNumber':'" + Ayar.PavoSeriNo + @"',
                                        'TransactionDate':'" + DateTime.Now.ToString("yyyy-MM-dd") + @"T" + DateTime.Now.ToString("HH:mm:ss") + @".310773',
                                        'TransactionSequence': " + ClientSeqId + @",
                                        'Fingerprint': 'test1'
                                      },
                                      'Sale': {
                                        'RefererApp': 'ENDERPOS',
                                        'RefererAppVersion': '1.0.0',
                                        'OrderNo': '" + Id + @"',
                                        'MainDocumentType': 1,
                                        'GrossPrice': " + Grand.ToString().Replace(",", ".") + @",
                                        'TotalPrice': " + dToplam.ToString().Replace(",", ".") + @",
                                        'CurrencyCode': 'TRY',
                                        'ExchangeRate': 1,
                                        #isk#
                                        'SendPhoneNotification': false,
                                        'SendEMailNotification': false,
                                        'NotificationPhone': '',
                                        'NotificationEMail': 'bildirim@pos.example',
                                        'ShowCreditCardMenu': false,
                                        'SelectedSlots': [
                                          'rf',
                                          'icc',
                                          'manual',
                                          'qr'
                                        ],
                                        'AllowDismissCardRead': false,
                                        'CardReadTimeout': 30,
                                        'SkipAmountCash': true,
                                        'CancelPaymentLater': true,
                                        'AskCustomer': false,
                                        'SendResponseBeforePrint': true,
                                        'TryAgainOnPaymentFailure': true,
                                        'AddedSaleItems': [
                                          " + Urun + @"
                                        ],
                                        'PaymentInformations': [
                                          " + Odeme + @"
                                        ],
                                        'ReceiptInformation': {
                                          'ReceiptImageEnabled': true,
                                          'ReceiptWidth': '58mm',
                                          'PrintCustomerReceipt': true,
                                          'PrintCustomerReceiptCopy': false,
                                          'PrintMerchantReceipt': true,
                                          'EnableExchangeRateField': true
                                        },
                                        'CustomerParty': {
                                          'CustomerType': " + CustomerType + @",
                                          'FirstName': '" + JsonMetin(ad) + @"',
                                          'MiddleName': '',
                                          'FamilyName': '.',
                                          'CompanyName': '" + JsonMetin(ad) + @"',
                                          'TaxOfficeCode': '',
                                          'TaxNumber': '" + JsonMetin(tc) + @"',
                                          'Phone': '',
                                          'EMail': '',
                                          'Country': 'Türkiye',
                                          'City': '" + JsonMetin(sehir) + @"',
                                          'District': '" + JsonMetin(ilce) + @"',
                                          'Neighborhood': '',
                                          'Address': ''
                                        }
                                      }
                                    }";

					// The #isk# placeholder becomes a PriceEffect only when both the discount and
					// the paid total are positive. The entry carries its own trailing comma
					// because the next key follows it.
					if(Iskonto > 0 && Toplam > 0)
					{
						double dIskonto = Convert.ToDouble(Iskonto);

						// iskonto
						string Isk = @"'PriceEffect': {'Type': 2, 'Rate': 0, 'Amount': " + dIskonto.
							ToString().Replace(",", ".") + @"},";
						Veri = Veri.Replace("#isk#", Isk);
					}

					// This clears the placeholder when no discount was inserted. After a
					// replacement it finds nothing and changes nothing.
					Veri = Veri.Replace("#isk#", "");

					// The logged body still uses single quotes, since the swap happens only when
					// the body is attached to the request.
					Log.YazTxt(Veri);

					// connect
					ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
					// The sale request targets port 4568 over plain http and gives up after 5000
					// ms. Pair sets no timeout, so its client default applies.
					RestClient client = new RestClient("http://" + Ayar.PavoIp + ":4568/CompleteSale");
					client.Timeout = 5000;
					var request = new RestRequest(Method.POST);
					request.AddHeader("Accept", "application/json");
					// The list is cleared so that the body is the only parameter. The quote swap
					// on the whole text is why every inserted value must already have its own
					// single quotes escaped.
					request.Parameters.Clear();
					request.AddParameter("application/json", Veri.Replace("'", "\""), ParameterType.RequestBody);
					string Ret = client.Execute(request).Content;
					Log.YazTxt("cevap : " + Ret);

					// Only a reply that contains InvoiceNo is parsed. If parsing fails, the text
					// and the error are logged and null comes back.
					if(Ret.Contains("InvoiceNo"))
						PavoCevap(Ret);

					// The raw response text goes back to the caller whether or not the device
					// reported an error.
					return Ret;
				}

				return "Hata : PAVO ile bağlantı kurulamadı!";
			}
			catch (Exception ex)
			{
				// Any exception, including a failed database read or conversion, becomes "Hata : "
				// followed by its message.
				Sonuc = "Hata : " + ex.Message.ToString();
			}

			return Sonuc;
		}

		// metni JSON dizesi içeriği olarak kaçışlar; tek tırnak da \u0027 olur
		private static string JsonMetin(string deger)
		{
			string q = JsonConvert.ToString(deger ?? "", '"', StringEscapeHandling.EscapeHtml);
			return q.Substring(1, q.Length - 2);
		}

		private static RootPavoCevap PavoCevap(string txt)
		{
			try
			{
				// The response classes are nested and private, so only this class reads the parsed
				// sale.
				return JsonConvert.DeserializeObject<RootPavoCevap>(txt);
			}
			catch (Exception ex)
			{
				Log.YazTxt(txt);
				Log.YazTxt(ex.Message.ToString());
				return null;
			}

		}

		// cihaz ile eşlenir
		public static string Pair()
		{
			try
			{
				// The settings are read on each call, so a changed address or serial number takes
				// effect on the next pairing.
				string Seri = Ayar.PavoSeriNo;
				string Ip = Ayar.PavoIp + ":4568";

				// Pairing always sends TransactionSequence 1, unlike the sale, which sends
				// ClientSeqId.
				string Veri = @"{
                               'TransactionHandle':{
                                    'SerialNumber' :'" + Seri + @"',
                                    'TransactionDate':'" + DateTime.Now.ToString("yyyy-MM-dd") + @"T" + DateTime.Now.ToString("HH:mm:ss") + @".310773',
                                    'TransactionSequence':1,
                                    'Fingerprint':'test1'
                                }
                            }";

				// connect
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
				RestClient client = new RestClient("http://" + Ip + "/Pairing");
				var request = new RestRequest(Method.POST);
				request.AddHeader("Accept", "application/json");
				request.Parameters.Clear();
				request.AddParameter("application/json", Veri.Replace("'", "\""), ParameterType.RequestBody);
				string Ret = client.Execute(request).Content;

				// An empty reply or a null parse gives plain "Hata". A parsed reply gives "OK"
				// unless HasError is set, in which case its Message is appended.
				if(!string.IsNullOrEmpty(Ret))
				{
					var Rt = JsonConvert.DeserializeObject<RootPair>(Ret);
					if(Rt != null)
					{
						if(Rt.HasError) return "Hata : " + Rt.Message;
						else return "OK";
					}
				}

				return "Hata";
			}
			catch (Exception ex)
			{
				// After an exception the method returns an empty string, which Sat treats like any
				// other failed pairing.
				Log.YazTxt("Pavo Pair - " + ex.Message);
			}

			return "";
		}

		/// <summary>
		/// Pair reads only HasError and Message from this class. The other properties are filled in
		/// when present but are not used here.
		/// </summary>
		public class RootPair
		{
			public bool HasError { get; set; }
			public int ErrorCode { get; set; }
			public string Message { get; set; }
			public TransactionHandle TransactionHandle { get; set; }
			public List<string> Errors { get; set; }
		}

		/// <summary>
		/// Newtonsoft parses TransactionDate as a DateTime, so a date text it cannot read makes the
		/// whole response fail to parse.
		/// </summary>
		public class TransactionHandle
		{
			public string SerialNumber { get; set; }
			public string Fingerprint { get; set; }
			public int TransactionSequence { get; set; }
			public DateTime TransactionDate { get; set; }
		}

		class AddedPayment
		{
			public int Id { get; set; }
			public int SaleId { get; set; }
			public int StatusId { get; set; }
			public int MerchantId { get; set; }
			public double PaymentAmount { get; set; }
			public int PaymentTypeId { get; set; }
			public int PaymentMediatorId { get; set; }
			public int OperationTypeId { get; set; }
			public bool IsExternal { get; set; }
			public CashPayment CashPayment { get; set; }
			public string CurrencyCode { get; set; }
			public double ExchangeRate { get; set; }
			public double ConvertedTotal { get; set; }
			public string MediatorPaymentReference { get; set; }
		}

		class AddedSaleItem
		{
			public int Id { get; set; }
			public int StatusId { get; set; }
			public string Name { get; set; }
			public double ItemQuantity { get; set; }
			public double UnitPriceAmount { get; set; }
			public double GrossPriceAmount { get; set; }
			public double TotalPriceAmount { get; set; }
			public double VATAmount { get; set; }
			public double VATRate { get; set; }
			public string ReservedText { get; set; }
			public string UnitName { get; set; }
			public int TaxGroupId { get; set; }
			public bool IsGeneric { get; set; }
			public double ConvertedTotal { get; set; }
		}

		class CashPayment
		{
			public int Id { get; set; }
			public int PaymentId { get; set; }
			public int SaleId { get; set; }
			public double GivenAmount { get; set; }
			public double ChangeAmount { get; set; }
		}

		class CustomerParty
		{
			public int Id { get; set; }
			public int CustomerTypeId { get; set; }
			public string TaxNumber { get; set; }
			public string FirstName { get; set; }
			public string MiddleName { get; set; }
			public string FamilyName { get; set; }
			public string PhoneNo { get; set; }
			public string EMail { get; set; }
			public string Country { get; set; }
			public string City { get; set; }
			public string District { get; set; }
			public string Neighborhood { get; set; }
			public string Address { get; set; }
			public bool IsRegistered { get; set; }
		}

		class Data
		{
			public int Id { get; set; }
			public string SaleNumber { get; set; }
			public bool IsOffline { get; set; }
			public string OrderNo { get; set; }
			public int TypeId { get; set; }
			public int StatusId { get; set; }
			public DateTime SaleDate { get; set; }
			public double GrossPrice { get; set; }
			public double TotalPrice { get; set; }
			public string CurrencyCode { get; set; }
			public double ExchangeRate { get; set; }
			public double TotalVATAmount { get; set; }
			public int MerchantId { get; set; }
			public int TerminalId { get; set; }
			public string TerminalSerialNo { get; set; }
			public int ApplicationId { get; set; }
			public bool MultiPayment { get; set; }
			public bool MultiDocument { get; set; }
			public string GMUVersion { get; set; }
			public string RefererApp { get; set; }
			public string RefererAppVersion { get; set; }
			public string NotificationPhone { get; set; }
			public bool SendPhoneNotification { get; set; }
			public string NotificationEMail { get; set; }
			public bool SendEMailNotification { get; set; }
			public List<AddedSaleItem> AddedSaleItems { get; set; }
			public List<object> AddedPriceEffects { get; set; }
			public List<AddedPayment> AddedPayments { get; set; }
			public CustomerParty CustomerParty { get; set; }
			public List<FinancialDocument> FinancialDocuments { get; set; }
			public string CustomerReceiptImage { get; set; }
			public string SaleUid { get; set; }
			public bool IsInFlightSale { get; set; }
			public bool CancelRequested { get; set; }
			/// <summary>
			/// The attribute binds this property to a JSON key that ends with a space, so a key
			/// spelled without the space is not matched.
			/// </summary>
			[JsonProperty("SaleInquieryLink ")]
			public string SaleInquieryLink { get; set; }
			public bool IsSuspendedSale { get; set; }
			public double RemainingPaymentAmount { get; set; }
			public List<Taxis> Taxes { get; set; }
		}

		class FinancialDocument
		{
			public int Id { get; set; }
			public string InvoiceNo { get; set; }
			public string DocumentNo { get; set; }
			/// <summary>
			/// Type here resolves to the nested class Type below, not System.Type, because nested
			/// names take precedence over the using directive.
			/// </summary>
			public Type Type { get; set; }
		}

		class RootPavoCevap
		{
			public bool HasError { get; set; }
			/// <summary>
			/// Declared as object so that a number, a string or null in the response can all bind
			/// without a conversion error.
			/// </summary>
			public object ErrorCode { get; set; }
			public object Message { get; set; }
			public TransactionHandle TransactionHandle { get; set; }
			public Data Data { get; set; }
		}

		/// <summary>
		/// One entry per tax rate in Data.Taxes, giving the tax and the total amount at that rate.
		/// </summary>
		class Taxis
		{
			public double TaxRate { get; set; }
			public double TotalTaxAmount { get; set; }
			public double TotalAmount { get; set; }
		}

		class Type
		{
			public int Id { get; set; }
			public string Name { get; set; }
			public bool Cancellable { get; set; }
		}
	}
}
