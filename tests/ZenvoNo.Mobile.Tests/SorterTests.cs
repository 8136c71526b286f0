/*
 * Tests for the sorter's flows: tabs per permission, put-away and pick by bin, assigning scanned
 * orders to a driver, and changing, adding or editing a shipment's address. Steps go through Run,
 * and results are checked both on screen and in the live store. The two helpers read store rows so
 * a test can confirm what the back end recorded. One test turns on the static camera-scanning flag
 * and resets it in a finally block, so later tests start with it off.
 */
using Maui.StandIn;
using Newtonsoft.Json.Linq;
using ZenvoNo.Mobile.Classes;

namespace ZenvoNo.Mobile.Tests;

public class SorterTests : AppSession
{
    /// <summary>
    /// Reads one record of the given entity by its id from the live store.
    /// </summary>
    JObject Row(string entity, int id) => Session.Live.Store.Get(entity, id);

    /// <summary>
    /// Lists the order's history rows in the order the store holds them.
    /// </summary>
    List<JObject> History(int orderId) => Session.Live.Store.Rows("orderhistory").Where(h => (int)h["OrderId"] == orderId).ToList();

    [Fact]
    public void TabsFollowTheSortersPermissions()
    {
        LogIn("sorter.limited@skyline.example", "Limited#1");
        // The limited account gets only the Sorting and My Profile tabs. The full sorter gets two
        // more.
        Assert.Equal(new[] { "Sorting", "My Profile" }, Ui.Tabs.Select(t => t.Title));
        Run("tap My Profile", "tap Log out", "answer Yes");
        LogIn("sorter@skyline.example", "Sorter#1");
        Assert.Equal(new[] { "Sorting", "Assign Order", "Change Address", "My Profile" }, Ui.Tabs.Select(t => t.Title));
    }

    [Fact]
    public void SortingPutsAnOrderAwayIntoItsBinThenPicksIt()
    {
        LogIn("sorter@skyline.example", "Sorter#1");
        var screen = Run("scan SKY2007-1");
        Assert.Contains("Beirut - Beirut Central - Standard", screen);
        Assert.Contains("Main Warehouse: Zone A - Beirut - A-01", screen);
        Assert.Contains("Scan Bin: A-01", Run("tap Put-away"));
        // Bin 2 is refused because the prompt asked for bin A-01, the bin scanned as 1.
        Assert.Contains("Please scan the correct Bin", Run("scan 2"));
        Assert.Contains("Done, you can continue scanning.", Run("answer OK", "scan 1"));
        // Once the order is put away, scanning it again offers Pick in place of Put-away.
        Assert.Contains("[button] Pick", Run("scan SKY2007-1"));
        Run("tap Pick", "scan 1");
        // Order 29 must have two history rows, one with status 1 and one with status 2, both in
        // bin 1.
        Assert.Equal(new[] { (1, 1), (2, 1) }, History(29).Select(h => ((int)h["InOutStatusId"], (int)h["BinsId"])));
        Assert.Contains("[button] Put-away", Run("scan SKY2007-1"));
    }

    [Fact]
    public void SortingShowsAnUnknownCodeAsNotFoundAndIgnoresAnEmptyOne()
    {
        LogIn("sorter@skyline.example", "Sorter#1");
        Assert.Contains("Order not found!", Run("scan NOPE-1"));
        // An empty scan is ignored, so the previous unknown code stays on screen.
        Assert.Contains("NOPE-1", Run("scan "));
        // The history count is unchanged, so neither scan wrote a history row.
        Assert.Equal(26, Session.Live.Store.Rows("orderhistory").Count);
    }

    [Fact]
    public void AssignOrderGivesTheOrdersScannedByCameraToTheDriver()
    {
        LogIn("sorter@skyline.example", "Sorter#1");
        try
        {
            // Camera scanning is switched on in the profile first, so Scan opens the camera.
            // Picker index 3 chooses the driver.
            Run("tap My Profile", "select ScanByCamera 1", "tap Sorting", "tap Assign Order", "select LocationPicker 0", "select EmployeePicker 3", "tap Scan");
            // SKY2007-1 is scanned twice but counted once, which gives 2.
            Assert.Contains("Scanned Barcodes: 2", Run("scan SKY2007-1", "scan SKY5001-1", "scan SKY2007-1"));
            Assert.Contains("Orders assigned to Maya Khoury", Run("tap Done"));
        }
        finally { SharedClass.ScanByCamera = false; }
        // Existing task 16 must move to employee 4 with status 1. Order 47 must get a new task of
        // type 2 for that employee.
        Assert.Equal(4, (int)Row("pickupdelivery", 16)["EmployeeId"]);
        Assert.Equal(1, (int)Row("pickupdelivery", 16)["PickupDeliveryStatusId"]);
        Assert.Contains(Session.Live.Store.Rows("pickupdelivery"), t => (int)t["OrderId"] == 47 && (int)t["EmployeeId"] == 4 && (int)t["PickupDeliveryTypeId"] == 2);
    }

    [Fact]
    public void AssignOrderRefusesAnUnknownCodeAndAnEmptyList()
    {
        LogIn("sorter@skyline.example", "Sorter#1");
        Run("tap Assign Order", "select LocationPicker 0", "select EmployeePicker 3", "tap Scan");
        // The empty scan adds nothing, so Done has an empty list to refuse.
        Assert.Contains("No barcodes scanned or employee not selected.", Run("scan ", "tap Done"));
        // One unknown code makes the whole list fail.
        Assert.Contains("Failed to assign barcodes. Try again.", Run("answer OK", "tap Scan", "scan SKY2007-1", "scan NOPE-1", "tap Done"));
        // After the failure the two scanned codes are still listed.
        Assert.Contains("Scanned Barcodes: 2", Run("answer OK"));
        // Task 16 keeps employee 2, so nothing was assigned.
        Assert.Equal(2, (int)Row("pickupdelivery", 16)["EmployeeId"]);
    }

    [Fact]
    public void ChangeAddressPutsAnotherAddressAndContactOnTheShipment()
    {
        LogIn("sorter@skyline.example", "Sorter#1");
        Assert.Contains("No order information found for this code.", Run("tap Change Address", "scan NOPE-1"));
        var screen = Run("answer OK", "scan SKY2001-1");
        Assert.Contains("Rania Haddad", screen);
        Assert.Contains("Assigned to: Lina Saad", screen);
        Assert.Contains("Address and Contact updated successfully.", Run("select addressPicker 1", "select contactPicker 1", "tap Save"));
        // Index 1 in each picker maps to address 4 and contact 4 on order 14.
        Assert.Equal((4, 4), ((int)Row("order", 14)["ConsigneeAddressId"], (int)Row("order", 14)["ConsigneeContactId"]));
    }

    [Fact]
    public void ChangeAddressIsReadOnlyOnceTheOrderIsOutForDelivery()
    {
        LogIn("sorter@skyline.example", "Sorter#1");
        var screen = Run("tap Change Address", "scan SKY2003-1");
        Assert.Contains("Joelle Karam", screen);
        // This order is out for delivery, so the page shows no Save button.
        Assert.DoesNotContain("[button] Save", screen);
    }

    [Fact]
    public void AddAddressAddsTheConsigneesAddressWithItsContact()
    {
        LogIn("sorter@skyline.example", "Sorter#1");
        // Add is refused until a city has been chosen.
        Assert.Contains("Please select a valid city.", Run("tap Change Address", "scan SKY2001-1", "tap +", "tap Add"));
        // The wait lets the city search return results before index 0 is picked.
        Run("answer OK", "type citySearchEntry Trip", "wait 1", "select cityPicker 0", "type streetEntry Mina Road", "type floorEntry 3",
            "type contactNameEntry Rania at the port", "type contactPhoneEntry +96176000111");
        Assert.Contains("Address added successfully.", Run("tap Add"));
        var screen = Run("answer OK");
        // The empty building field shows as nothing between two commas.
        Assert.Contains("Tripoli, Mina Road, , Floor 3", screen);
        Assert.Contains("Rania at the port (+96176000111)", screen);
        var address = Session.Live.Store.Rows("clientaddress").Last();
        // The new address belongs to client 3 and city 3. The latest contact must point at that
        // new address.
        Assert.Equal((3, 3), ((int)address["ClientId"], (int)address["CityId"]));
        Assert.Equal((int)address["ClientAddressId"], (int)Session.Live.Store.Rows("clientcontact").Last()["ClientAddressId"]);
    }

    [Fact]
    public void EditAddressChangesTheAddressAndItsContact()
    {
        LogIn("sorter@skyline.example", "Sorter#1");
        // btnEdit opens the editor for the address and contact chosen in the pickers.
        Run("tap Change Address", "scan SKY2001-1", "select addressPicker 1", "select contactPicker 1", "tap btnEdit");
        Run("type citySearchEntry Zah", "wait 1", "tap Zahle", "type floorEntry 8", "type contactEmailEntry rania.work@mail.example");
        Assert.Contains("Address updated successfully.", Run("tap Save"));
        Assert.Contains("Zahle, Kaslik Road, Marina Tower, Floor 8", Run("answer OK"));
        // Floor is stored as the string "8", not as a number.
        Assert.Equal((5, "8"), ((int)Row("clientaddress", 4)["CityId"], (string)Row("clientaddress", 4)["Floor"]));
        Assert.Equal("rania.work@mail.example", (string)Row("clientcontact", 4)["Email"]);
    }
}
