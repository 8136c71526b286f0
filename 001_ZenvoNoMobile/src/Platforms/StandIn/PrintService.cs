using System.Net.Sockets;
using System.Text;
using Maui.StandIn;
using ZenvoNo.Mobile.Classes;
using ZXing;

[assembly: Dependency(typeof(ZenvoNo.Mobile.Platforms.StandIn.PrintService))]
[assembly: Dependency(typeof(ZenvoNo.Mobile.Platforms.StandIn.BarcodeService))]

namespace ZenvoNo.Mobile.Platforms.StandIn;

// The stand-in platform's printing: words go to the receipt printer at "host[:port]" (raw ESC/POS, port 9100 unless named);
// a web view goes to the device's printer, which the device log shows.
public class PrintService : IPrintService
{
    public void Print(WebView webView, string ipAddress, List<string> wordsArray)
    {
        // Without an address, nothing is sent to a network printer; only the HTML length is
        // recorded.
        if (string.IsNullOrEmpty(ipAddress))
        {
            DeviceState.Record($"Print: a web page of {(webView.Source as HtmlWebViewSource)?.Html?.Length ?? 0} characters");
            return;
        }
        // "host:9101" gives port 9101, while a bare "host" uses 9100. A non-numeric port makes
        // int.Parse throw.
        var address = ipAddress.Split(':');
        using var printer = new TcpClient(address[0], address.Length > 1 ? int.Parse(address[1]) : 9100);
        // ESC @ resets the printer, and each word ends with a line feed. Two extra feeds come
        // before GS V 1 cuts the paper.
        printer.GetStream().Write(Encoding.ASCII.GetBytes("\x1B@" + string.Concat(wordsArray.Select(w => w + "\n")) + "\n\n\x1DV\x01"));
    }
}

// The stand-in platform's barcode drawing: a Code 128 barcode as a 32-bit BMP image.
public class BarcodeService : IBarcodeService
{
    public Stream ConvertImageStream(string text, int width, int height)
    {
        // Width and height are requested sizes. The written BMP uses the image's actual Width and
        // Height.
        var image = new BarcodeWriterPixelData { Format = BarcodeFormat.CODE_128, Options = new() { Width = width, Height = height } }.Write(text);
        var bmp = new MemoryStream();
        var w = new BinaryWriter(bmp);
        // The data offset is 54: a 14-byte file header plus a 40-byte info header. For example,
        // 200×50 pixels at 4 bytes each give 40000 bytes, so the file is 40054 bytes.
        w.Write("BM"u8.ToArray()); w.Write(54 + image.Pixels.Length); w.Write(0); w.Write(54);
        // Negative height marks top-down rows, so Pixels can be written in order. At 32 bits per
        // pixel rows need no padding, and compression is 0. The 16 zero bytes are resolution and
        // palette counts.
        w.Write(40); w.Write(image.Width); w.Write(-image.Height); w.Write((short)1); w.Write((short)32); w.Write(0); w.Write(image.Pixels.Length); w.Write(new byte[16]);
        w.Write(image.Pixels);
        // Rewound so the caller reads from the "BM" signature.
        bmp.Position = 0;
        return bmp;
    }
}
