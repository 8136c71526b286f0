// Stands in for ZXing.Net.Mobile.Forms (ZXingScannerView): the host plays the camera and hands the view the code it reads (Scan).
using Microsoft.Maui.Controls;
using ZXing;

namespace ZXing.Net.Mobile.Forms;

public class ZXingScannerView : View
{
    public delegate void ScanResultDelegate(Result result);

    public bool IsScanning { get; set; }
    public bool IsAnalyzing { get; set; } = true;
    public bool IsTorchOn { get; set; }
    public event ScanResultDelegate OnScanResult;

    // A code in front of the camera: reported while the view scans and analyzes.
    public void Scan(string code)
    {
        if (IsScanning && IsAnalyzing) OnScanResult?.Invoke(new Result(code, null, null, BarcodeFormat.CODE_128));
    }
}
