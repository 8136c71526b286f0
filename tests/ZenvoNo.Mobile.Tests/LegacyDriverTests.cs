/*
 * Drives the earlier driver shell with scripted taps, scans and location fixes against a seeded
 * backend store, then checks both the rendered screen text and the stored rows. Setup is deferred:
 * the test-time InitializeAsync does nothing, and each test calls Start, which writes the saved
 * login preferences and only then runs the base initialization. Assertions read pickupdelivery and
 * order rows by id through Row and StatusOf. Some tests also edit rows directly through
 * Store.Update between Run steps to set up a case the screens cannot reach.
 */
using Maui.StandIn;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Storage;
using Newtonsoft.Json.Linq;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Views;

namespace ZenvoNo.Mobile.Tests;

// The earlier generation's driver shell (AppShell's tabs) and the pages it opens, started from a driver's saved login of that version.
public class LegacyDriverTests : AppSession
{
    /// <summary>
    /// Returning a completed task skips the base initialization at test setup, so every test must
    /// call Start before any Run or Ui access.
    /// </summary>
    public override Task InitializeAsync() => Task.CompletedTask;

    string Start(string user, string password)
    {
        // This is set before base.InitializeAsync runs, so anything started there sees this test's
        // AppData path.
        Environment.SetEnvironmentVariable("ZENVONO_APPDATA", AppData);
        // The login flag is stored as the string "True", not as a bool.
        Preferences.Set("IsLoggedIn", "True");
        Preferences.Set("Username", user + "@skyline.example");
        Preferences.Set("Password", password);
        (SharedClass.DoNotLoad, SharedClass.OrderToReturnId) = (false, 0); // a fresh process: no page of an earlier test waits to be reloaded
        // Blocks on the async base initialization because Start is a plain method called from
        // synchronous test bodies.
        base.InitializeAsync().GetAwaiter().GetResult();
        return Session.Show();
    }

    /// <summary>
    /// Reads a row from the backend store by entity name and id, so assertions see stored state
    /// rather than screen text.
    /// </summary>
    JObject Row(string entity, int id) => Session.Live.Store.Get(entity, id);

    /// <summary>
    /// Statuses are compared as raw numbers from this column; for example, 2 after Accept and 5
    /// after Reject.
    /// </summary>
    int StatusOf(int task) => (int)Row("pickupdelivery", task)["PickupDeliveryStatusId"];

    /// <summary>
    /// Each row pairs a driver account with its expected opening page, title fragment and visible
    /// tab titles in order; "driver.both" shows two tabs but opens on Pickup.
    /// </summary>
    [Theory]
    [InlineData("driver.pickup", "Pickup#1", typeof(PickupPage), "Pickup - New", new[] { "Pickup" })]
    [InlineData("driver.delivery", "Delivery#1", typeof(DeliveryPage), "Delivery - New", new[] { "Delivery" })]
    [InlineData("driver.transfer", "Transfer#1", typeof(TransferPage), "Transfer - New", new[] { "Transfer" })]
    [InlineData("driver.both", "Both#1", typeof(PickupPage), "Pickup - New", new[] { "Pickup", "Delivery" })]
    public void SavedLoginOpensTheTabOfTheDriversTaskAndHidesTheOthers(string user, string password, Type page, string title, string[] tabs)
    {
        Assert.Contains(title, Start(user, password));
        Assert.IsType<AppShell>(Ui.CurrentShell);
        Assert.IsType(page, Ui.CurrentPage);
        Assert.Equal(tabs, Ui.Tabs.Select(t => t.Title));
    }

    [Fact]
    public void PickupsAreGroupedByShipperWithCountsAndAcceptedOneByOne()
    {
        // Each status button is followed by its count on the next line; accepting one task moves
        // New from 3 to 2 and Pickup from 1 to 2.
        Assert.Contains("[button] New\n3\n[button] Pickup\n1\n[button] Check In\n2\n", Start("driver.pickup", "Pickup#1"));
        var screen = Run("tap Orders", "tap Accept");
        Assert.Contains("[button] New\n2\n[button] Pickup\n2\n", screen);
        Assert.Equal(2, StatusOf(1));
        Assert.Contains("Order: 102-REF-1007-1 Parcel", screen);
    }

    [Fact]
    public void AGroupIsRejectedAndAllTheDaysNewTasksAccepted()
    {
        Start("driver.pickup", "Pickup#1");
        // Rejecting the group removes Cedar Books from the screen and sets tasks 1 and 101 to 5;
        // Accept All then leaves New with no count line.
        Assert.DoesNotContain("Cedar Books", Run("tap Reject"));
        Assert.Equal(new[] { 5, 5 }, new[] { StatusOf(1), StatusOf(101) });
        Assert.Contains("[button] New\n[button] Pickup\n2\n", Run("tap Accept All"));
        Assert.Equal(2, StatusOf(102));
    }

    [Fact]
    public void FailingATaskAsksTheReasonAndARescheduleAsksTheDate()
    {
        Start("driver.pickup", "Pickup#1");
        // Failing a task opens the reason list; reason index 1 stores status 6 with failure reason
        // 3, while index 2 (Reschedule) shows a date picker defaulting to tomorrow.
        var screen = Run("tap Pickup", "tap Orders", "tap Failed");
        Assert.Contains("Select Failure Reason\nConsignee not available\nShipment not ready\nReschedule", screen);
        Run("select FailureList 1");
        Assert.Equal((6, 3), (StatusOf(2), (int)Row("pickupdelivery", 2)["PickupDeliveryFailureStatusId"]));
        Assert.Contains($"[date ScheduleDate] {DateTime.Today.AddDays(1):yyyy-MM-dd}", Run("tap Check In", "tap Failed", "select FailureList 2"));
        // Date option 2 stores a reschedule date two days ahead on task 3.
        Run("select ScheduleDate 2", "tap Save");
        Assert.Equal(DateTime.Today.AddDays(2), (DateTime)Row("pickupdelivery", 3)["RescheduleDate"]);
    }

    [Fact]
    public void CallAndChatGoToTheShippersPhone()
    {
        Start("driver.pickup", "Pickup#1");
        // Both the dial and the WhatsApp launch are read from the screen's device lines and use
        // the shipper's number.
        Assert.Contains("device: Dial: +96171100001", Run("tap Orders", "tap btnCall"));
        Assert.Contains("device: Launch: whatsapp://send/?phone=+96171100001", Run("tap btnChat"));
    }

    [Fact]
    public void TheMapPinsTheDriverAndTheShippersAddressAndShowsTheWay()
    {
        Start("driver.pickup", "Pickup#1");
        // The first fix becomes the driver's pin and the second, which carries a street, becomes
        // the shipper's pin, as the pin order below shows; the two points are 2.2 km apart.
        Run("location 33.8938 35.5018", "location 33.8959 35.4784 Hamra Street");
        var page = Run("tap Orders", "tap btnGeoLocation");
        Assert.Contains("Cedar Books: Nadim Saba\nBeirut, Hamra Street, Cedar Building", page);
        Assert.Contains("Distance: 2.2 km", page);
        var map = Ui.CurrentPage.FindByName<Map>("myMap");
        Assert.Equal(new[] { 33.8938, 33.8959 }, map.Pins.Select(p => p.Location.Latitude));
        // The route's single polyline runs in the same order as the pins: driver first, shipper
        // second.
        Assert.Equal(new[] { 33.8938, 33.8959 }, map.MapElements.OfType<Polyline>().Single().Geopath.Select(p => p.Latitude));
        // The task id is read from the open MapPage because the screen, not the test, picks which
        // shipper's task is mapped.
        int task = ((MapPage)Ui.CurrentPage).PickupDelivery.PickupDeliveryId;
        Run("tap On My Way");
        Assert.Equal((int)SharedClass.PickupDeliveryStatus.OnMyWay, StatusOf(task));
    }

    [Fact]
    public void DeliveryAllMarksTheListedDeliveriesOnTheirWay()
    {
        Start("driver.delivery", "Delivery#1");
        Run("tap Delivery", "tap More", "tap Delivery All");
        // Delivery All sets each listed task (12, 201 and 202) to 7.
        Assert.Equal(new[] { 7, 7, 7 }, new[] { StatusOf(12), StatusOf(201), StatusOf(202) });
    }

    [Fact]
    public void ScanningPicksUpTheOrderAndRefusesAnUnknownCode()
    {
        Start("driver.pickup", "Pickup#1");
        // An unknown code raises a message that "Click to continue" dismisses before the real
        // scan.
        Assert.Contains("Order does not exist!", Run("tap Pickup", "tap Orders", "tap Scan", "scan NOPE"));
        Run("tap Click to continue", "scan SKY1002-1");
        Assert.Equal(3, StatusOf(2));
        Assert.IsType<PickupPage>(Ui.CurrentPage);
        // Gives order 104 a reference containing a double quote and forces its task to accepted
        // (2), so the scan must match the quoted reference; it then moves to 3.
        var order = Row("order", 104); // an accepted pickup whose reference holds a quote
        order["OrderReference"] = "REF-1008\"1";
        Session.Live.Store.Update("order", order);
        var task = Row("pickupdelivery", 102);
        task["PickupDeliveryStatusId"] = 2;
        Session.Live.Store.Update("pickupdelivery", task);
        Run("tap Pickup", "tap Orders", "tap Scan", "scan REF-1008\"1");
        Assert.Equal(3, StatusOf(102));
    }

    [Fact]
    public void CheckInOneThenTheRestInABulkScan()
    {
        Start("driver.pickup", "Pickup#1");
        // A single scan checks in task 3 (status 4), and Bulk Scan shows its running count and
        // checks in task 4.
        Run("tap Check In", "tap Scan", "scan SKY1003-1");
        Assert.Equal(4, StatusOf(3));
        Assert.Contains("Scan 1", Run("tap Bulk Scan", "scan SKY1003-2"));
        Assert.Equal(4, StatusOf(4));
    }

    [Fact]
    public void CheckOutNeedsASortedOrderAndCountsMissingPieces()
    {
        Start("driver.delivery", "Delivery#1");
        // An unsorted order is refused; the first piece of a three-piece order is accepted but
        // reported with two pieces still missing.
        Assert.Contains("Order not sorted yet!", Run("tap Check Out", "tap Bulk Scan", "scan SKY2007-1"));
        Assert.Contains("2 Missing Pieces", Run("tap Click to continue", "scan SKY2002-1"));
        Assert.Equal(3, StatusOf(9));
        Assert.Contains("2\nMissing Pieces", Run("tap Close"));
        // Scanning the two remaining pieces moves tasks 10 and 11 to 3 as well.
        Run("tap Scan", "scan SKY2002-2", "scan SKY2002-3", "tap Close");
        Assert.Equal(new[] { 3, 3 }, new[] { StatusOf(10), StatusOf(11) });
        Assert.IsType<DeliveryPage>(Ui.CurrentPage);
    }

    [Fact]
    public void TheMissingPiecesListReturnsAPieceToTheWarehouse()
    {
        Start("driver.delivery", "Delivery#1");
        Assert.Contains("2 Missing Pieces", Run("tap Check Out", "tap Orders", "tap Scan", "scan SKY2002-1"));
        var screen = Run("back", "tap More", "tap Missing Pieces");
        // The list shows checked-out pieces against the total, plus each piece with its state and
        // bin; returning the scanned piece sets task 9 back to 1 and leaves no orderhistory row
        // for order 17.
        Assert.Contains("Checked Out: 1 of 3\n- SKY2002-1 / REF-2002-1 (Checked Out) | B-01\n- SKY2002-2 / REF-2002-2 (Missing) | B-01", screen);
        Run("tap Return", "scan SKY2002-1");
        Assert.Equal(1, StatusOf(9));
        Assert.DoesNotContain(Session.Live.Store.Rows("orderhistory"), h => (int)h["OrderId"] == 17);
    }

    [Fact]
    public void DeliveringAPlainOrderEndsIt()
    {
        Start("driver.delivery", "Delivery#1");
        Run("tap Delivery", "tap Scan", "scan SKY2003-1");
        Assert.Equal(4, StatusOf(12));
        Assert.IsType<DeliveryPage>(Ui.CurrentPage);
    }

    [Fact]
    public void DeliveringAnOrderWithARefundWaitsForItsConfirmation()
    {
        Start("driver.delivery", "Delivery#1");
        // A refund order stays at 3 after scanning until Confirm Refund moves it to 4.
        Assert.Contains("Refund\n- USD 15.00\n[button] Confirm Refund", Run("tap Delivery", "tap Scan", "scan SKY2010-1"));
        Assert.Equal(3, StatusOf(201));
        Run("tap Confirm Refund");
        Assert.Equal(4, StatusOf(201));
    }

    [Fact]
    public void DeliveringAnExchangeScansTheReturnLabelAndCollectsTheReturn()
    {
        Start("driver.delivery", "Delivery#1");
        // Scanning RET-77 as the return label sets order 205's reference, ends task 202, records
        // employee 2 as COD collector on order 203 and creates order 205's pickup task with status
        // 3, category 5 and employee 2.
        Assert.Contains("Scan Label For Return Order", Run("tap Delivery", "tap Scan", "scan SKY2011-1"));
        Run("scan RET-77");
        Assert.Equal("RET-77", (string)Row("order", 205)["OrderReference"]);
        Assert.Equal((4, 2), (StatusOf(202), (int)Row("order", 203)["CODCollectedEmployeeId"]));
        var pickup = Session.Live.Store.Rows("pickupdelivery").Single(t => (int)t["OrderId"] == 205);
        Assert.Equal((3, 5, 2), ((int)pickup["PickupDeliveryStatusId"], (int)pickup["PickupDeliveryCategoryId"], (int)pickup["EmployeeId"]));
    }

    [Fact]
    public void UndeliveredItemsAreCheckedBackIn()
    {
        Start("driver.delivery", "Delivery#1");
        // Checking in an undelivered piece sets task 17 to 4 and lists it under Returned.
        Run("tap More", "tap Check In", "tap Scan", "scan SKY2008-1");
        Assert.Equal(4, StatusOf(17));
        Assert.Contains("SKY2008-1", Run("tap More", "tap Returned"));
    }

    [Fact]
    public void TransfersAreCheckedOutThenCheckedIn()
    {
        Start("driver.transfer", "Transfer#1");
        // Transfer tasks move to 3 on check out and to 4 on check in.
        Run("tap Check Out", "tap Orders", "tap Scan", "scan SKY4002-1");
        Assert.Equal(3, StatusOf(22));
        Run("tap Check In", "tap Scan", "scan SKY4003-1");
        Assert.Equal(4, StatusOf(23));
    }
}
