/*
 * Holds fields for the scan page's controls: camera and manual-entry frames, a ZXing scanner view,
 * the code entry, a loading overlay, task action buttons and labels for order, shipper, consignee
 * and error details.
 */
namespace ZenvoNo.Mobile.Views;

// The controls the page's C# InitializeComponent makes (XAML compilation's generated part).
public partial class ScanOrderPage
{
    Frame CameraFrame, ManualScan, ScanArea;
    ZXing.Net.Mobile.Forms.ZXingScannerView BarcodeScanner;
    Entry txtCode;
    ScrollView MainView;
    AbsoluteLayout Loading;
    Image WithReturn;
    Button btnAcceptTask, btnCall, btnCallConsignee, btnChat, btnChatConsignee, btnFailedTask, btnGeoLocation, btnRejectTask, btnScanTask;
    Label CityName, ConsigneeContactMobileNumber, ConsigneeName, DeliverySpecialInstructions, OrderNumber, PickupDeliveryFailureStatusName, PickupDeliveryType,
        PickupSpecialInstructions, ShipperContactMobileNumber, ShipperName, lblBinName, lblDate, lblErrorMessage, lblScannedCode, lblTitle, lblTransferName;
}
