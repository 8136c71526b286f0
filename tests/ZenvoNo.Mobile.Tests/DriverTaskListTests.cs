/*
 * Tests of the newer driver pages. Each test logs in as a driver, sends text commands through Run,
 * and checks the rendered screen text. Where a change must persist, it also reads the stored
 * pickupdelivery rows through StatusOf. Status tiles are compared with the lists they open.
 * Shipper groups, search, accept, reject, fail and bulk check-out are then traced through the
 * counts they change and the status each task ends with.
 */
using System.Text.RegularExpressions;
using Maui.StandIn;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Newtonsoft.Json.Linq;
using ZenvoNo.Mobile.Pages.Driver;

namespace ZenvoNo.Mobile.Tests;

// The driver's task lists (pickups, deliveries, transfers, returns): tiles with counts, groups, search, accept, reject and fail.
public class DriverTaskListTests : AppSession
{
    /// <summary>
    /// Reads the status straight from the live store rather than from the screen, so a test can
    /// tell a persisted change from one that was only displayed.
    /// </summary>
    int StatusOf(int task) => (int)Session.Live.Store.Get("pickupdelivery", task)["PickupDeliveryStatusId"];

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        // Fixes the device position after the base session has started, so every status change in
        // these tests runs with the same known position.
        DeviceState.Location = new Microsoft.Maui.Devices.Sensors.Location(33.89, 35.5);
    }

    [Fact]
    public void DeliveryDriverSeesTheTabsOfTheTask()
    {
        // LogIn returns the first screen as text. The starred tab name is the current one, which
        // the page type check below confirms.
        Assert.Contains("tabs: *Delivery* | RTS | My Profile", LogIn("driver.delivery", "Delivery#1"));
        Assert.IsType<DeliveryPage>(Ui.CurrentPage);
    }

    [Fact]
    public void TilesCountTheTasksAndTheListShowsTheSelectedStatus()
    {
        var screen = LogIn("driver.pickup", "Pickup#1");
        // Each tile renders as a button line followed by its count on the next line. This driver's
        // seed gives New 3, Pickup 1, Check In 2, Done 1, Rejected 1 and Failed 1.
        Assert.Contains("[button] New\n3\n[button] Pickup\n1\n[button] Check In\n2\n[button] Done\n1\n[button] Rejected\n1\n[button] Failed\n1", screen);
        // Tapping a tile filters the list to that status: both pieces of SKY1003 are shown, while
        // SKY1001-1, which sits under New, is not.
        screen = Run("tap Check In");
        Assert.Contains("SKY1003-1\nSKY1003-2\n", screen);
        Assert.DoesNotContain("SKY1001-1", screen);
    }

    [Theory]
    [InlineData("driver.pickup", "Pickup#1")]
    [InlineData("driver.delivery", "Delivery#1")]
    [InlineData("driver.transfer", "Transfer#1")]
    public void EveryTileCountsTheTasksItLists(string user, string password)
    {
        LogIn(user, password);
        // Every tab except My Profile is visited. ToList takes the items before SelectTab starts
        // changing the shell.
        foreach (var tab in Ui.Tabs.SelectMany(s => s.Items).Where(c => c.Title != "My Profile").ToList())
        {
            Ui.SelectTab(tab);
            // Declared dynamic because each tab's page has its own model type.
            // StatusChangedCommand, IsItemsVisible, ListItems and ListGroup are resolved at run
            // time, so a model lacking one fails with a binder error.
            dynamic model = Ui.CurrentPage.BindingContext;
            // Tiles are told apart from other buttons, such as accept or scan, by being bound to
            // the model's StatusChangedCommand.
            foreach (var tile in Buttons(Ui.CurrentPage).Where(b => b.Command == model.StatusChangedCommand).ToList())
            {
                Ui.Tap(tile);
                // The count is read back from the screen after the tap. For "[button] Check
                // In\n2\n" the group captures 2. Regex.Escape keeps tile text with dots or
                // brackets literal, and a tile that does not render a count gives an empty group,
                // which makes int.Parse throw.
                var count = int.Parse(Regex.Match(Session.Show(), $@"\[button\] {Regex.Escape(tile.Text)}\n(\d+)\n").Groups[1].Value);
                // A flat list is counted by its items. A grouped list sums each group's Count,
                // read through JObject.FromObject because the group type is not known here.
                int listed = model.IsItemsVisible ? model.ListItems.Count : ((IEnumerable<object>)model.ListGroup).Sum(g => (int)JObject.FromObject(g)["Count"]);
                // Tab title and tile text sit in both tuples, so a failing assert names the tile
                // whose count and list disagree.
                Assert.Equal((tab.Title, tile.Text, count), (tab.Title, tile.Text, listed));
            }
        }
    }

    /// <summary>
    /// Walks the visual tree depth-first and yields the element itself first if it is a Button,
    /// then every descendant button. OfType drops the null that Prepend adds for non-buttons.
    /// </summary>
    static IEnumerable<Button> Buttons(Element element) =>
        ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().SelectMany(Buttons).Prepend(element as Button).OfType<Button>();

    [Fact]
    public void GroupsByShipperOpenAndCloseAndRefreshReloads()
    {
        LogIn("driver.pickup", "Pickup#1");
        // Opening the Cedar Books group lists only that shipper's tasks under a Back button;
        // SKY1008-1 is not among them.
        var screen = Run("tap Cedar Books");
        Assert.Contains("[button] Back\nSKY1001-1\nSKY1007-1\n", screen);
        Assert.DoesNotContain("SKY1008-1", screen);
        Assert.Contains("Phoenicia Electronics", Run("tap Back"));
        // Task 102 is Phoenicia's only listed task. Writing status 4 into the store and refreshing
        // removes the group, which shows that refresh reloads from the store instead of reusing
        // the shown list.
        var task = Session.Live.Store.Get("pickupdelivery", 102);
        task["PickupDeliveryStatusId"] = 4;
        Session.Live.Store.Update("pickupdelivery", task);
        Assert.DoesNotContain("Phoenicia Electronics", Run("refresh"));
    }

    [Fact]
    public void SearchFindsTasksByOrderCode()
    {
        LogIn("driver.delivery", "Delivery#1");
        // Run executes the commands in order and returns the screen after the last one. "2002-3"
        // matches part of the order code.
        var screen = Run("tap Check Out", "search txtSearch 2002-3");
        Assert.Contains("[button] Back\nSKY2002-3 Georges Aoun\n", screen);
        Assert.DoesNotContain("SKY2002-1", screen);
    }

    [Fact]
    public void SearchWithNoMatchSaysSo()
    {
        LogIn("driver.pickup", "Pickup#1");
        Assert.Contains("No task matches \"ZZZ\".", Run("search txtSearch ZZZ"));
    }

    [Fact]
    public void AcceptingOneTaskMovesItToTheNextStatus()
    {
        LogIn("driver.pickup", "Pickup#1");
        // Accept acts on the one task opened, SKY1007-1 (task 101). New drops from 3 to 2 and
        // Pickup rises from 1 to 2, while SKY1001-1 (task 1) stays at 1 and remains in the group.
        var screen = Run("tap Cedar Books", "tap SKY1007-1", "tap AcceptButton");
        Assert.Contains("[button] New\n2\n[button] Pickup\n2\n", screen);
        Assert.Contains("[button] Back\nSKY1001-1\n[button]", screen);
        Assert.Equal(2, StatusOf(101));
        Assert.Equal(1, StatusOf(1));
    }

    [Fact]
    public void RejectingAShippersGroupRejectsItsTasks()
    {
        LogIn("driver.pickup", "Pickup#1");
        // Rejecting the whole group after confirming moves Phoenicia's new task to 5: New 3→2,
        // Rejected 1→2. The view then falls back to the group list, so no Back button remains.
        var screen = Run("tap Phoenicia Electronics", "tap RejectButton", "answer Yes");
        Assert.Contains("[button] New\n2\n", screen);
        Assert.Contains("[button] Rejected\n2\n", screen);
        Assert.Equal(5, StatusOf(102));
        Assert.DoesNotContain("[button] Back", screen);
    }

    [Fact]
    public void FailingAListedTaskRecordsTheReasonAndReloads()
    {
        LogIn("driver.pickup", "Pickup#1");
        Assert.Contains("Consignee not available\nShipment not ready\nReschedule", Run("tap Pickup", "tap Cedar Books", "tap SKY1002-1", "tap FailedButton"));
        // Index 1 picks the second reason listed above. Pickup drops from 1 to 0 and Failed rises
        // from 1 to 2, and the other tiles keep their counts.
        Assert.Contains("[button] Pickup\n0\n[button] Check In\n2\n[button] Done\n1\n[button] Rejected\n1\n[button] Failed\n2\n", Run("select FailureStatusListView 1"));
        var task = Session.Live.Store.Get("pickupdelivery", 2);
        Assert.Equal((6, 3), ((int)task["PickupDeliveryStatusId"], (int)task["PickupDeliveryFailureStatusId"]));
        Assert.IsType<PickupPage>(Ui.CurrentPage);
    }

    [Fact]
    public void TheMissingPiecesTileListsThePiecesLeftBehindAtCheckOut()
    {
        LogIn("driver.delivery", "Delivery#1");
        // Scanning one of the three pieces of SKY2002 at check-out and finishing leaves two pieces
        // counted under Missing Pieces.
        Assert.Contains("[button] Missing Pieces\n2\n", Run("tap Check Out", "tap ScanButton", "scan SKY2002-1", "wait 1", "tap Done"));
        // EndsWith checks that the two missing pieces are the last lines of the list, with nothing
        // after them.
        Assert.EndsWith("[search txtSearch] (Search ...)\nSKY2002-2 Georges Aoun\nSKY2002-3 Georges Aoun", Run("tap Missing Pieces"));
    }

    [Fact]
    public void AcceptingAllTasksAsksFirst()
    {
        LogIn("driver.transfer", "Transfer#1");
        // With no task opened, Accept offers to accept every new task; this driver has one.
        Assert.Contains("Do you want to accept all 1 tasks?", Run("tap AcceptButton"));
        Run("answer No");
        // Answering No leaves task 21 at status 1.
        Assert.Equal(1, StatusOf(21));
        var screen = Run("tap AcceptButton", "answer Yes");
        // After Yes, New falls to 0 and Checkout shows 2, so one task was already there.
        Assert.Contains("[button] New\n0\n[button] Checkout\n2\n", screen);
        Assert.Equal(2, StatusOf(21));
        // A second Accept with nothing left under New only reports that there is nothing to
        // accept.
        Assert.Contains("There is no task to accept.", Run("tap AcceptButton"));
    }

    [Fact]
    public void ReturnsToTheShipperAreListedByShipperAndByBin()
    {
        LogIn("driver.delivery", "Delivery#1");
        var screen = Run("tap RTS");
        // The RTS tab keeps its own tiles. Under Check Out the list is grouped by bin, and bin
        // A-02 holds SKY3002-1 of Phoenicia Electronics.
        Assert.Contains("[button] New\n1\n[button] Check Out\n1\n", screen);
        Assert.Contains("Cedar Books\n1\n", screen);
        Assert.Contains("SKY3002-1\nPhoenicia Electronics\n", Run("tap Check Out", "tap A-02"));
    }

    [Fact]
    public void ReturnsToTheShipperAreCheckedOutInBulk()
    {
        LogIn("driver.delivery", "Delivery#1");
        Assert.Contains("Scanned Barcodes: 1", Run("tap RTS", "tap Check Out", "tap ScanButton", "scan SKY3002-1"));
        // Finishing the bulk scan moves task 20 to status 3, which moves it from the Check Out
        // tile to the Delivery tile.
        Assert.Contains("[button] Check Out\n0\n[button] Delivery\n1\n", Run("wait 1", "tap Done"));
        Assert.Equal(3, StatusOf(20));
    }

    [Fact]
    public void QuickScanAndReturnButtonsOpenTheirPages()
    {
        LogIn("driver.delivery", "Delivery#1");
        // The icon button F0072 opens the QuickScan page.
        Assert.Contains("== QuickScan: Quick Scan ==", Run("tap icon F0072"));
        Run("back");
        // ReturnButton sits under the Check In tile and leads to ReturnPage.
        Run("tap Check In", "tap ReturnButton", "wait 1");
        Assert.IsType<ReturnPage>(Ui.CurrentPage);
    }
}
