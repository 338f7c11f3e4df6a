// Stand-in for the Pavo payment terminal (test and development only). It listens on
// 127.0.0.1:4568 and does the terminal's part of the two calls that Lib.Pavo makes:
// /Pairing accepts only the serial number it was started with, and /CompleteSale checks that the
// payments add up to TotalPrice and answers with a sale record and an invoice number of its own.
// Usage: Pavo <serial number> [port]
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

string serial = args.Length > 0 ? args[0] : "PAV00000001";
int port = args.Length > 1 ? int.Parse(args[1]) : 4568;
int invoices = 0;
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Pavo terminal stand-in on 127.0.0.1:{port}, serial {serial}");

while (true)
{
    var ctx = await listener.GetContextAsync();
    JsonObject reply;
    try
    {
        string body = await new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEndAsync();
        var req = JsonNode.Parse(body)!.AsObject();
        var handle = req["TransactionHandle"]?.AsObject();
        string sentSerial = (string)handle?["SerialNumber"];
        string path = ctx.Request.Url!.AbsolutePath.TrimEnd('/');
        if (sentSerial != serial)
            reply = Error(handle, 2, $"Cihaz seri numarası eşleşmiyor: {sentSerial}");
        else if (path.Equals("/Pairing", StringComparison.OrdinalIgnoreCase))
            reply = new JsonObject { ["HasError"] = false, ["ErrorCode"] = 0, ["Message"] = null, ["TransactionHandle"] = handle?.DeepClone() };
        else if (path.Equals("/CompleteSale", StringComparison.OrdinalIgnoreCase))
            reply = Sale(req, handle, ref invoices);
        else
            reply = Error(handle, 404, "Bilinmeyen işlem: " + path);
    }
    catch (Exception e) when (e is JsonException or InvalidOperationException or FormatException)
    {
        reply = Error(null, 1, "Geçersiz istek: " + e.Message);
    }
    var bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
    ctx.Response.ContentType = "application/json; charset=utf-8";
    await ctx.Response.OutputStream.WriteAsync(bytes);
    ctx.Response.Close();
}

static JsonObject Error(JsonObject handle, int code, string message) =>
    new() { ["HasError"] = true, ["ErrorCode"] = code, ["Message"] = message, ["TransactionHandle"] = handle?.DeepClone() };

static JsonObject Sale(JsonObject req, JsonObject handle, ref int invoices)
{
    var sale = req["Sale"]?.AsObject() ?? throw new FormatException("Sale yok");
    decimal total = sale["TotalPrice"]!.GetValue<decimal>();
    decimal gross = sale["GrossPrice"]!.GetValue<decimal>();
    var payments = sale["PaymentInformations"]?.AsArray() ?? new JsonArray();
    decimal paid = payments.Sum(p => p!["Amount"]!.GetValue<decimal>());
    if (payments.Count == 0 || paid != total)
        return Error(handle, 3, $"Ödemeler toplamı ({paid}) satış tutarına ({total}) eşit değil");
    var items = sale["AddedSaleItems"]?.AsArray() ?? new JsonArray();
    int no = Interlocked.Increment(ref invoices);
    string invoiceNo = $"PVS{DateTime.Now:yyyy}{no:D9}";
    return new JsonObject
    {
        ["HasError"] = false,
        ["ErrorCode"] = 0,
        ["Message"] = null,
        ["TransactionHandle"] = handle?.DeepClone(),
        ["Data"] = new JsonObject
        {
            ["Id"] = no,
            ["SaleNumber"] = no.ToString(),
            ["OrderNo"] = (string)sale["OrderNo"],
            ["StatusId"] = 1,
            ["SaleDate"] = DateTime.Now.ToString("s"),
            ["GrossPrice"] = gross,
            ["TotalPrice"] = total,
            ["CurrencyCode"] = (string)sale["CurrencyCode"],
            ["TerminalSerialNo"] = (string)handle?["SerialNumber"],
            ["AddedSaleItems"] = new JsonArray(items.Select(i => (JsonNode)new JsonObject
            {
                ["Name"] = (string)i!["Name"],
                ["ItemQuantity"] = i["ItemQuantity"]!.GetValue<decimal>(),
                ["UnitPriceAmount"] = i["UnitPriceAmount"]!.GetValue<decimal>(),
                ["TotalPriceAmount"] = i["TotalPriceAmount"]!.GetValue<decimal>(),
                ["TaxGroupCode"] = (string)i["TaxGroupCode"]
            }).ToArray()),
            ["AddedPayments"] = new JsonArray(payments.Select(p => (JsonNode)new JsonObject
            {
                ["PaymentMediatorId"] = p!["Mediator"]!.GetValue<int>(),
                ["PaymentAmount"] = p["Amount"]!.GetValue<decimal>()
            }).ToArray()),
            ["FinancialDocuments"] = new JsonArray(new JsonObject { ["Id"] = no, ["InvoiceNo"] = invoiceNo, ["DocumentNo"] = invoiceNo })
        }
    };
}
