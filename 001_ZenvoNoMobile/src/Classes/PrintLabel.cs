namespace ZenvoNo.Mobile.Classes;

// The fields of a printed package label (PackingPage).
public class PrintLabel
{
    public string MainCompanyLogo { get; set; }
    /// <summary>
    /// Every field is text, counts and weights included, so values are formatted before they reach
    /// the label.
    /// </summary>
    public string Barcode { get; set; }
    public string FromName { get; set; }
    public string ToName { get; set; }
    public string ShipmentType { get; set; }
    public string Date { get; set; }
    public string Reference { get; set; }
    public string NumberOfPieces { get; set; }
    public string ActualWeightKG { get; set; }
    public string VolumeWeightCBM { get; set; }
    public string DeliverySpecialInstructions { get; set; }
}

// The device's printing (DependencyService): a web view on the device's printer, or words on the receipt printer at ipAddress.
public interface IPrintService
{
    void Print(WebView webView, string ipAddress, List<string> wordsArray);
}

// The device's barcode drawing (DependencyService): an image of the text's barcode.
public interface IBarcodeService
{
    Stream ConvertImageStream(string text, int width, int height);
}

// Task types of the sorter's transfer packages: a confirmed package is carried like a transfer.
public enum PickupDeliveryType
{
    /// <summary>
    /// Only Package is defined; its 3 equals Transfer in Enums.PickupDeliveryTypeEnum.
    /// </summary>
    Package = 3
}
