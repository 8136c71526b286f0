/*
 * Drives the driver pages through scripted taps, scans, typing and dialog answers, signing in with
 * LogIn and reaching orders through the quick scan icon. InitializeAsync runs the base setup, then
 * fixes the device position and writes a small PNG for the camera, so status changes carry a
 * position and proof steps have an image. Tests seed task statuses with SetStatus, then assert on
 * screen text and on pickupdelivery, order, tracking, geolocation, COD, POD and POF rows.
 */
using Maui.StandIn;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using ZenvoNo.Mobile.Pages;
using ZenvoNo.Mobile.Pages.Driver;

namespace ZenvoNo.Mobile.Tests;

// The driver's order flow: quick scan, order detail and its actions, scanning pieces through their statuses (singly and in bulk),
// delivery with COD, refund, proofs and signature, failures, missing and returned pieces; each change tracked with the position.
public class OrderFlowTests : AppSession
{
    /// <summary>
    /// Every helper reads the live store afresh, so rows written by the app during Run are visible.
    /// </summary>
    Backend.Store Store => Session.Live.Store;
    int Status(int task) => (int)Store.Get("pickupdelivery", task)["PickupDeliveryStatusId"];
    /// <summary>
    /// Where keeps the store's row order, which assertions rely on when they take Last or compare
    /// sequences.
    /// </summary>
    List<JObject> Rows(string entity, int orderId) => Store.Rows(entity).Where(r => (int)r["OrderId"] == orderId).ToList();

    /// <summary>
    /// Writes statuses straight into the store, bypassing the app, to seed a state before or
    /// between steps; for example, SetStatus(3, 9, 10, 11) marks those three tasks as 3.
    /// </summary>
    void SetStatus(int status, params int[] tasks)
    {
        foreach (var task in tasks.Select(t => Store.Get("pickupdelivery", t)))
        {
            task["PickupDeliveryStatusId"] = status;
            Store.Update("pickupdelivery", task);
        }
    }

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        // Latitude 33.89 is what the geolocation row is later checked against.
        DeviceState.Location = new Microsoft.Maui.Devices.Sensors.Location(33.89, 35.5);
        DeviceState.PhotoFile = Path.Combine(AppData, "photo.png");
        // A solid orange 40×30 PNG gives the camera a real image file to return when proof is
        // captured.
        using var bitmap = new SKBitmap(40, 30);
        bitmap.Erase(SKColors.Orange);
        using var file = File.Create(DeviceState.PhotoFile);
        bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
    }

    /// <summary>
    /// Logs in, opens the quick scan page through its icon glyph and returns the screen text after
    /// the scan.
    /// </summary>
    string Open(string user, string password, string code)
    {
        LogIn(user, password);
        return Run("tap icon F0072", $"scan {code}");
    }

    [Fact]
    public void QuickScanOpensTheOrderOrSaysWhyNot()
    {
        LogIn("driver.delivery", "Delivery#1");
        // An unknown code and an unsorted order each raise a dialog that must be answered OK
        // before the next scan.
        Assert.Contains("No order found for the scanned barcode", Run("tap icon F0072", "scan NOPE-1"));
        Assert.Contains("Order Not Sorted Yet", Run("answer OK", "scan SKY2007-1"));
        var screen = Run("answer OK", "scan SKY2003-1");
        Assert.IsType<OrderDetailPage>(Ui.CurrentPage);
        Assert.Contains("Shipment: SKY2003\nPieces: 1\nShipper: Cedar Books\nConsignee: Joelle Karam\nCity: Byblos\n", screen);
        Assert.Contains("COD: 75.00 USD Cash\n[button] FailedButton\n[button] ScanButton", screen);
    }

    [Fact]
    public void AcceptingFromTheDetailTracksTheChangeWithThePosition()
    {
        var screen = Open("driver.delivery", "Delivery#1", "SKY2001-1");
        // A task not yet accepted shows Accept and Reject but no Scan button.
        Assert.Contains("[button] AcceptButton\n[button] RejectButton", screen);
        Assert.DoesNotContain("ScanButton", screen);
        Run("tap AcceptButton");
        Assert.IsType<QuickScan>(Ui.CurrentPage);
        Assert.Equal(2, Status(8));
        // Accepting writes one tracking row for the order and one geolocation row that points back
        // to it with the fixed latitude.
        var track = Assert.Single(Rows("ordertrackinghistory", 15));
        var geo = Assert.Single(Store.Rows("geolocation"));
        Assert.Equal((33.89, (int)track["OrderTrackingHistoryId"]), ((double)geo["Latitude"], (int)geo["OrderTrackingHistoryId"]));
    }

    [Fact]
    public void AStatusChangeWithoutAPositionSaysSo()
    {
        // With no position, the reject still goes through (status 5), but the location error is
        // shown.
        DeviceState.Location = null;
        Open("driver.delivery", "Delivery#1", "SKY2001-1");
        Assert.Contains("Location Error: Unable to get the current location.", Run("tap RejectButton"));
        Assert.Equal(5, Status(8));
    }

    [Fact]
    public void PickingUpAnOrderTakesItsOwnLabel()
    {
        Open("driver.pickup", "Pickup#1", "SKY1002-1");
        // Only the open order's labels are accepted; after SKY1002-1 picks up task 2, the previous
        // screen shows Pickup 0 and Check In 3.
        Assert.Contains("You can only scan labels for the current order.", Run("tap ScanButton", "scan SKY1001-1"));
        Run("answer OK", "scan SKY1002-1");
        Assert.Equal(3, Status(2));
        Assert.IsType<QuickScan>(Ui.CurrentPage);
        Assert.Contains("[button] Pickup\n0\n[button] Check In\n3\n", Run("back"));
    }

    [Fact]
    public void CheckingInPickedUpOrdersInBulkRefusesARepeatedBarcode()
    {
        LogIn("driver.pickup", "Pickup#1");
        // The third scan repeats a barcode, so the count stays at 2 and a dialog names it; Done
        // then checks in tasks 3 and 4.
        var screen = Run("tap Check In", "tap ScanButton", "scan SKY1003-1", "scan SKY1003-2", "scan SKY1003-2");
        Assert.Contains("Scanned Barcodes: 2", screen);
        Assert.Contains("This barcode was already scanned : SKY1003-2", screen);
        Assert.Contains("[button] Check In\n0\n[button] Done\n3\n", Run("answer OK", "tap Done"));
        Assert.Equal((4, 4), (Status(3), Status(4)));
    }

    [Fact]
    public void CheckingOutDeliveriesInBulkCountsTheMissingPieces()
    {
        LogIn("driver.delivery", "Delivery#1");
        // One piece of a three-piece order leaves two missing; a code outside the delivery list
        // and an unsorted one are both reported as not found.
        var screen = Run("tap Check Out", "tap ScanButton", "scan SKY2002-1", "scan SKY2001-1");
        Assert.Contains("Missing pieces: 2", screen);
        Assert.Contains("Delivery barcode not found SKY2001-1", screen);
        Assert.Contains("Delivery barcode not found SKY2007-1", Run("answer OK", "scan SKY2007-1"));
        Assert.Contains("SKY2002-2\nREF-2002-2\nMissing\n", Run("answer OK", "tap Missing pieces: 2"));
        Run("tap Close", "scan SKY2002-2", "scan SKY2002-3", "tap Done");
        Assert.Equal(new[] { 3, 3, 3 }, new[] { Status(9), Status(10), Status(11) });
        // The last orderhistory row for order 17 carries InOutStatusId 2 after the bulk check out.
        Assert.Equal(2, (int)Rows("orderhistory", 17).Last()["InOutStatusId"]);
    }

    [Fact]
    public void DeliveringAShipmentTakesEveryPieceTheCodInTwoCurrenciesProofAndSignature()
    {
        // Seeds all three pieces as checked out so the detail page offers delivery.
        SetStatus(3, 9, 10, 11);
        Assert.Contains("COD: 1,500,000.00 LBP Cash", Open("driver.delivery", "Delivery#1", "SKY2002-2"));
        Assert.Contains("Please enter a name", Run("tap ScanButton", "tap Save"));
        // A receiver name is required before scanning; once every piece is scanned, the COD form
        // defaults to the order's LBP amount.
        var screen = Run("answer OK", "type ReceiverEntry Georges Aoun", "tap Save", "scan SKY2002-1", "scan SKY2002-2", "scan SKY2002-3");
        Assert.Contains("[picker CurrencyPicker] Currency: USD | *LBP*\n[entry txtAmount] 1500000.00", screen);
        // Paying 10 USD in cash and switching back to LBP leaves 600000.00, which is 1,500,000
        // less 10 at 90,000 per USD.
        Run("select CurrencyPicker 0", "wait 1", "type txtAmount 10", "tap Cash", "select CurrencyPicker 1", "wait 1");
        Assert.Contains("[entry txtAmount] 600000.00", Session.Show());
        // The remainder goes to CCM; finishing proof needs at least one image, and the signature
        // step refuses an empty pad until a stroke is drawn.
        Assert.Contains("Please capture at least one image before finishing.", Run("tap CCM", "tap Save", "tap Done"));
        Assert.Contains("No signature to save.", Run("answer OK", "tap icon F0100", "tap Done", "tap Save Signature"));
        Run("answer OK", "draw 5,5 60,30", "tap Save Signature", "answer OK");
        Assert.IsType<QuickScan>(Ui.CurrentPage);
        Assert.Equal(new[] { 4, 4, 4 }, new[] { Status(9), Status(10), Status(11) });
        Assert.Equal("Georges Aoun", (string)Store.Get("order", 16)["ReceiverName"]);
        // COD rows hold one entry per payment in the order paid, and the two captured proofs are
        // named 1 and 2.
        Assert.Equal(new[] { "10 USD Cash", "600000 LBP CCM" }, Rows("ordercod", 16).Select(c => $"{c["Amount"]} {c["CurrencyCode"]} {c["PaymentMethodName"]}"));
        Assert.Equal(new[] { "1", "2" }, Rows("orderpod", 16).Select(p => (string)p["OrderPODAttachmentName"]));
    }

    [Fact]
    public void AnExchangeTakesANewReturnLabelAndShowsItsRefund()
    {
        Open("driver.delivery", "Delivery#1", "SKY2012-1");
        Assert.Contains("Collect the old phone in its box", Run("tap ScanButton", "type ReceiverEntry Hiba Mansour", "tap Save", "scan SKY2012-1"));
        Assert.Contains("Order Reference already exists", Run("scan REF-2002"));
        // After order 16's reference is given a double quote, that reference is also refused as a
        // return label.
        var taken = Store.Get("order", 16); // a reference with a quote in it is found taken too
        taken["OrderReference"] = "REF-2002\"B";
        Store.Update("order", taken);
        Assert.Contains("Order Reference already exists", Run("answer OK", "scan REF-2002\"B"));
        Assert.Contains("Refund Amount: 20.00  USD", Run("answer OK", "scan RET-7001"));
        Run("tap Confirm", "tap icon F0100", "tap Done", "draw 1,1 9,9", "tap Save Signature", "answer OK");
        // The accepted label becomes order 60's reference, and the exchange task 34 ends at 4.
        Assert.Equal("RET-7001", (string)Store.Get("order", 60)["OrderReference"]);
        Assert.Equal(4, Status(34));
    }

    [Fact]
    public void CancellingTheDeliveryPartWayLeavesTheOrderAsItWas()
    {
        Open("driver.delivery", "Delivery#1", "SKY2003-1");
        Run("tap ScanButton", "type ReceiverEntry Joelle Karam", "tap Save", "scan SKY2003-1", "wait 1", "tap Cash", "tap Save");
        Assert.IsType<PoDPage>(Ui.CurrentPage);
        // Cancelling at proof of delivery and answering Yes returns to the detail page with task
        // 12 still at 3 and no barcodes scanned.
        Run("tap Cancel", "answer Yes");
        Assert.IsType<OrderDetailPage>(Ui.CurrentPage);
        Assert.Equal(3, Status(12));
        Assert.Contains("Scanned Barcodes: 0", Run("tap ScanButton"));
    }

    [Fact]
    public void FailingATaskReschedulesItWithProofOfFailure()
    {
        Open("driver.delivery", "Delivery#1", "SKY2003-1");
        Assert.Contains("Consignee not available\nWrong address\nReschedule", Run("tap FailedButton"));
        // Reason index 2 is Reschedule; with date option 2, Done asks for confirmation, and proof
        // of failure then needs an image.
        Assert.Contains("Proceed with 'Reschedule' on", Run("select FailureStatusListView 2", "select FailureDatePicker 2", "tap Done"));
        Assert.Contains("Please capture at least one image before finishing.", Run("answer Yes", "tap Done"));
        Assert.DoesNotContain("dialog", Run("answer OK", "tap icon F0100", "tap Done"));
        var task = Store.Get("pickupdelivery", 12);
        // Stores failure reason 19, a reschedule date two days ahead and one orderpof row for
        // order 20.
        Assert.Equal((6, 19), ((int)task["PickupDeliveryStatusId"], (int)task["PickupDeliveryFailureStatusId"]));
        Assert.StartsWith(DateTime.Today.AddDays(2).ToString("yyyy-MM-dd"), (string)task["RescheduleDate"]);
        Assert.Single(Rows("orderpof", 20));
        Assert.IsType<DeliveryPage>(Ui.CurrentPage);
    }

    [Fact]
    public void ReturningAHeldPieceTakesItsOwnLabel()
    {
        SetStatus(3, 9);
        LogIn("driver.delivery", "Delivery#1");
        Assert.Contains("REF-2002-1\nSKY2002-1\n", Run("tap Check In", "tap ReturnButton", "wait 1"));
        // Tapping the held piece expects its own label and rejects any other.
        Assert.Contains("Scanned label does not match expected label.", Run("tap SKY2002-1", "scan SKY2002-2"));
        SetStatus(4, 9);
        // With task 9 forced to 4 the return is refused and the status kept; back at 3, the return
        // succeeds and sets it to 2.
        Assert.Contains("Order : SKY2002-1 was not returned", Run("answer Retry", "scan SKY2002-1"));
        Assert.Equal(4, Status(9));
        SetStatus(3, 9);
        Assert.Contains("Order : SKY2002-1 returned", Run("answer Retry", "scan SKY2002-1"));
        Assert.Equal(2, Status(9));
    }

    [Fact]
    public void ReturningAnOrderToTheDriverUndoesTheReturnPickup()
    {
        Assert.Contains("[button] ReturnToDriver", Open("driver.delivery", "Delivery#1", "SKY2013-1"));
        // ReturnToDriver deletes return pickup task 36 and sets task 35 back to 3.
        Run("tap ReturnToDriver", "answer Yes");
        Assert.Null(Store.Get("pickupdelivery", 36));
        Assert.Equal(3, Status(35));
    }
}
