/*
 * Shows the current employee's pickups and deliveries assigned for today on a map, puts them in a
 * nearest-next visiting order, and lets the user draw that route or step through it one leg at a
 * time. ShowPinsOnMap queries the server and geocodes each order's address. It pins every order
 * that geocodes and fills pickupDeliveryLocationList, then sorts those entries greedily into
 * pickupDeliveryLocationListOrderByNearest, starting from the device position. ShowDirections and
 * ShowNextOrder read only that ordered list, so they draw nothing until a load has produced at
 * least one geocoded order. Tapping a pin's info window reloads that order, then either opens its
 * details or removes it from the map and both lists.
 */
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage
    {
        /// <summary>
        /// Turns each order's text address into coordinates; when geocoding fails for one order,
        /// only that order is skipped.
        /// </summary>
        readonly Geocoder geocoder = new Geocoder();
        /// <summary>
        /// Serves every paged query on this page: the day's list, the single-order lookup behind a
        /// pin, and the on-the-way lookup.
        /// </summary>
        PickupDeliveryModel pickupDeliveryModel = new PickupDeliveryModel();
        /// <summary>
        /// Holds the typed result of the last day query in ShowPinsOnMap; if deserializing throws,
        /// it keeps its previous contents and those orders are pinned again.
        /// </summary>
        List<PickupDelivery> pickupDeliveryList = new List<PickupDelivery>();

        /// <summary>
        /// Orders that geocoded, in server order, each paired with the coordinates used for its
        /// pin.
        /// </summary>
        List<PickupDeliveryLocation> pickupDeliveryLocationList = new List<PickupDeliveryLocation>();

        public PickupDelivery SelectedPickupDeliveryTemp = new PickupDelivery();
        /// <summary>
        /// The same entries as pickupDeliveryLocationList in visiting order; ShowDirections and
        /// ShowNextOrder read only this list, and pin taps remove entries from it.
        /// </summary>
        List<PickupDeliveryLocation> pickupDeliveryLocationListOrderByNearest = new List<PickupDeliveryLocation>();
        /// <summary>
        /// Position in the ordered list of the stop that ShowNextOrder draws next; ShowPinsOnMap
        /// resets it to 0.
        /// </summary>
        int LocationIndex = 0;

        public DashboardPage()
        {
            InitializeComponent();
            // InitializeAsync is async void, so the constructor returns before the map is loaded;
            // the buttons are hidden synchronously, before its first await.
            InitializeAsync();
        }

        public async void InitializeAsync()
        {
            // Both buttons stay hidden until ShowPinsOnMap finds at least one geocoded order,
            // because they act only on the ordered list.
            btnDirections.IsVisible = false;
            btnNextOrder.IsVisible = false;
            await ShowPinsOnMap();
        }

        protected override void OnAppearing()
        {
            // Reads the employee from shared state each time the page appears, so CurrentEmployee
            // must be set before this page is shown.
            this.Title = SharedClass.CurrentEmployee.EmployeeName;
        }

        #region Async
        /// <summary>
        /// Rebuilds everything from scratch: it clears pins and map elements, centres on the
        /// device, fetches and geocodes today's assigned orders, then orders them. It always
        /// returns true, so callers cannot tell an empty day from a failed request.
        /// </summary>
        async Task<bool> ShowPinsOnMap()
        {
            // Reset before reloading so an index from the previous route cannot point past the new
            // list.
            LocationIndex = 0;
            pickupDeliveryLocationList = new List<PickupDeliveryLocation>();
            pickupDeliveryLocationListOrderByNearest = new List<PickupDeliveryLocation>();
            Location MyLocation = await SharedClass.GetCurrentLocation();
            grdMap.IsVisible = true;
            myMap.Pins.Clear();
            myMap.MapElements.Clear();
            Pin MyPin = new Pin()
            {
                Type = PinType.Place,
                Label = "Me",
                Location = new Location(MyLocation.Latitude, MyLocation.Longitude)
            };
            myMap.Pins.Add(MyPin);
            // Centres a 1 km radius view on the device before any order pins are added.
            myMap.MoveToRegion(MapSpan.FromCenterAndRadius(
                new Location(MyLocation.Latitude, MyLocation.Longitude), Distance.FromKilometers(1)));

            // A page size of 0 is replaced with 100 before the request is sent.
            Pagination pagination = new Pagination();
            if (pagination.perpage == 0)
                pagination.perpage = 100;
            // Filters on status Assigned, this employee, and an assignment date whose
            // day-month-year text matches the device's local date in the same format.
            pagination.AdditionalSearch = "PickupDeliveryStatusId = " + (int)PickupDeliveryStatusEnum.Assigned +
                " AND EmployeeId = " + SharedClass.CurrentEmployee.EmployeeId +
                " AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + DateTime.Now.Date.ToString("dd-MM-yyyy") + "\") ";
            var pageinateRecord = await pickupDeliveryModel.GetPagination(pagination);
            if (pageinateRecord != null && pageinateRecord.Count > 0)
            {
                // The record's "data" value is serialized back to JSON and deserialized as a typed
                // list, whatever object form the model returned it in.
                object data = pageinateRecord["data"];
                if (data != null)
                {
                    try
                    {
                        pickupDeliveryList = JsonConvert.DeserializeObject<List<PickupDelivery>>(JsonConvert.SerializeObject(data));
                    }
                    catch (Exception ex)
                    {
                        var ExceptionMessage = ex.Message;
                    }

                    string DestinationName, DestinationAddress;
                    Location DestinationLocation;

                    // Each order's address and label depend on its type: deliveries use the
                    // shipper fields, pickups use the consignee fields. Any other type leaves the
                    // address empty and gets no pin.
                    foreach (PickupDelivery pickupDelivery in pickupDeliveryList)
                    {
                        DestinationName = "";
                        DestinationAddress = "";
                        DestinationLocation = new Location();
                        if (pickupDelivery.PickupDeliveryTypeId == (int)DeliveryOrderTypeEnum.Delivery)
                        {
                            // The geocoder query is city, street and building joined with ", ".
                            DestinationAddress = pickupDelivery.ShipperAddressCity + ", " + pickupDelivery.ShipperAddressStreet + ", " + pickupDelivery.ShipperAddressBuilding;
                            DestinationName = pickupDelivery.ShipperName + ": " + pickupDelivery.ShipperContactName;
                        }
                        else if (pickupDelivery.PickupDeliveryTypeId == (int)DeliveryOrderTypeEnum.Pickup)
                        {
                            DestinationAddress = pickupDelivery.ConsigneeAddressCity + ", " + pickupDelivery.ConsigneeAddressStreet + ", " + pickupDelivery.ConsigneeAddressBuilding;
                            DestinationName = pickupDelivery.ConsigneeName + ": " + pickupDelivery.ConsigneeContactName;
                        }

                        if (DestinationAddress != "")
                        {
                            try
                            {
                                // Only the first geocoder candidate is used; when there is none,
                                // First throws, the catch below runs, and that order gets no pin
                                // and no list entry.
                                var approximateLocations = await geocoder.GetPositionsForAddressAsync(DestinationAddress);
                                DestinationLocation.Latitude = approximateLocations.First().Latitude;
                                DestinationLocation.Longitude = approximateLocations.First().Longitude;

                                PickupDeliveryLocation pickupDeliveryLocation = new PickupDeliveryLocation();
                                pickupDeliveryLocation.PickupDelivery = pickupDelivery;
                                pickupDeliveryLocation.Location = DestinationLocation;
                                pickupDeliveryLocationList.Add(pickupDeliveryLocation);

                                // AutomationId carries the order id as text so the tap handler can
                                // look the order up again by id.
                                var AddFirstPoint = new Pin()
                                {
                                    AutomationId = pickupDelivery.PickupDeliveryId.ToString(),
                                    Label = DestinationName,
                                    Location = new Location(DestinationLocation.Latitude, DestinationLocation.Longitude),
                                    Type = PinType.Place,
                                    Address = DestinationAddress
                                };
                                myMap.Pins.Add(AddFirstPoint);
                                // The handler gets its pin from the sender and queries the server
                                // again by id, so its choice rests on the order's current status
                                // rather than the one loaded with the pins.
                                AddFirstPoint.InfoWindowClicked += async (s, args) =>
                                {
                                    var SelectedPin = (s as Pin);
                                    var SelectedPinLabel = SelectedPin.Label;
                                    var SelectedPickupDeliveryId = SelectedPin.AutomationId;
                                    Pagination pagination = new Pagination();
                                    if (pagination.perpage == 0)
                                        pagination.perpage = 100;
                                    pagination.AdditionalSearch = "PickupDeliveryId = " + SelectedPickupDeliveryId;
                                    var pageinateRecord = await pickupDeliveryModel.GetPagination(pagination);
                                    if (pageinateRecord != null && pageinateRecord.Count > 0)
                                    {
                                        object data = pageinateRecord["data"];
                                        if (data != null)
                                        {
                                            try
                                            {
                                                var pickupDeliveryList = JsonConvert.DeserializeObject<List<PickupDelivery>>(JsonConvert.SerializeObject(data));

                                                if (pickupDeliveryList.Count > 0)
                                                {
                                                    // An order still Assigned or OnMyWay opens its
                                                    // detail page with the Scan and Failed actions. Any
                                                    // other status counts as finished here, so it is
                                                    // dropped from both lists and the map, and later
                                                    // routes skip it.
                                                    if (pickupDeliveryList[0].PickupDeliveryStatusId == (int)PickupDeliveryStatusEnum.Assigned ||
                                                        pickupDeliveryList[0].PickupDeliveryStatusId == (int)PickupDeliveryStatusEnum.OnMyWay)
                                                    {
                                                        List<string> ActionList = new List<string>();
                                                        ActionList.Add("Scan");
                                                        ActionList.Add("Failed");
                                                        await Navigation.PushModalAsync(new OrderDetailsPage(pickupDeliveryList[0], ActionList));
                                                    }
                                                    else
                                                    {
                                                        PickupDeliveryLocation pickupDeliveryLocation = new PickupDeliveryLocation();
                                                        try
                                                        {
                                                            pickupDeliveryLocation = pickupDeliveryLocationList.Where(x => x.PickupDelivery.PickupDeliveryId == pickupDeliveryList[0].PickupDeliveryId).FirstOrDefault();
                                                            pickupDeliveryLocationList.Remove(pickupDeliveryLocation);
                                                            pickupDeliveryLocationListOrderByNearest.Remove(pickupDeliveryLocation);
                                                        }
                                                        catch (Exception e)
                                                        { }
                                                        // The pin is removed even when neither list held a
                                                        // matching entry.
                                                        myMap.Pins.Remove(SelectedPin);
                                                    }
                                                }
                                            }
                                            catch (Exception ex) { var ExceptionMessage = ex.Message; }
                                        }
                                    }
                                };

                            }
                            catch (Exception ex) { var ExceptionMessage = "Failed" + Environment.NewLine + ex.Message.ToString(); }
                        }
                    }
                    // Greedy nearest-neighbour ordering: from the device position, take the
                    // closest remaining stop, then continue from it. Example: with C 1 km and B 2
                    // km from the device, C is chosen first, then B, the only one left. The
                    // foreach runs once per entry; its variable only counts passes.
                    if (pickupDeliveryLocationList.Count > 0)
                    {
                        Location PreviousLocation = MyLocation;
                        List<PickupDeliveryLocation> OtherLocationList = new List<PickupDeliveryLocation>();
                        OtherLocationList.AddRange(pickupDeliveryLocationList);
                        foreach (var item in pickupDeliveryLocationList.Select(x => x.Location).ToList())
                        {
                            PickupDeliveryLocation NearestLocation = GetNearestLocation(PreviousLocation, OtherLocationList);
                            // Each chosen entry leaves OtherLocationList, so no stop is picked
                            // twice, and the next search starts from that stop.
                            if (NearestLocation.Location != null)
                            {
                                pickupDeliveryLocationListOrderByNearest.Add(NearestLocation);
                                PreviousLocation = NearestLocation.Location;
                                OtherLocationList.Remove(NearestLocation);
                            }
                        }
                        btnDirections.IsVisible = true;
                        btnNextOrder.IsVisible = true;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Draws one straight polyline from the device through every stop in visiting order. The
        /// lines join points directly rather than following roads. Earlier map elements are cleared
        /// first, and pins are left in place.
        /// </summary>
        async void ShowDirections()
        {
            myMap.MapElements.Clear();
            Location MyLocation = await SharedClass.GetCurrentLocation();
            if (pickupDeliveryLocationListOrderByNearest.Count > 0)
            {
                Polyline Line = new Polyline
                {
                    StrokeColor = Colors.Blue,
                    StrokeWidth = 12
                };
                Line.Geopath.Add(new Location(MyLocation.Latitude, MyLocation.Longitude));
                foreach (var item in pickupDeliveryLocationListOrderByNearest)
                {
                    Line.Geopath.Add(new Location(item.Location.Latitude, item.Location.Longitude));

                }
                try
                {
                    myMap.MapElements.Add(Line);
                }
                catch (Exception ex) { }
            }
        }

        /// <summary>
        /// Draws one leg per call: the first leg runs from the device to stop 0, and each later leg
        /// from the previous stop to the next. The index is clamped, so with 3 stops the calls draw
        /// device→0, 0→1 and 1→2, and then 1→2 again on each further call.
        /// </summary>
        async void ShowNextOrder()
        {
            if (pickupDeliveryLocationListOrderByNearest.Count > 0)
            {
                myMap.MapElements.Clear();
                Location MyLocation = new Location();
                if (LocationIndex > pickupDeliveryLocationListOrderByNearest.Count - 1)
                    LocationIndex = pickupDeliveryLocationListOrderByNearest.Count - 1;
                if (LocationIndex == 0)
                {
                    MyLocation = await SharedClass.GetCurrentLocation();
                }
                else
                {
                    MyLocation = pickupDeliveryLocationListOrderByNearest[LocationIndex - 1].Location;
                }
                PickupDeliveryLocation lastLocation = pickupDeliveryLocationListOrderByNearest[LocationIndex];
                LocationIndex++;
                {

                    // SharedClass.DrawPolyline draws the leg, and the view then zooms to a 2 km
                    // radius around the target stop.
                    await SharedClass.DrawPolyline(myMap, new Location(MyLocation.Latitude, MyLocation.Longitude),
                        new Location(lastLocation.Location.Latitude, lastLocation.Location.Longitude));
                    myMap.MoveToRegion(MapSpan.FromCenterAndRadius(
                        new Location(lastLocation.Location.Latitude, lastLocation.Location.Longitude), Distance.FromKilometers(2)));
                }
            }
        }

        #endregion Async

        #region Normal Methods
        /// <summary>
        /// Linear scan that returns the entry closest to MyLocation in kilometres. The 100000 km
        /// starting bound is longer than any distance on Earth, so a non-empty list always yields
        /// one of its entries. An empty list yields a new blank entry rather than null, and because
        /// the test is strict less-than, ties keep the earlier entry.
        /// </summary>
        PickupDeliveryLocation GetNearestLocation(Location MyLocation, List<PickupDeliveryLocation> locationList)
        {
            PickupDeliveryLocation NearestLocation = new PickupDeliveryLocation();
            double MyDistance = 100000;
            foreach (PickupDeliveryLocation UserLocation in locationList)
            {
                var Distance = Location.CalculateDistance(MyLocation,
                    new Location(UserLocation.Location.Latitude, UserLocation.Location.Longitude), DistanceUnits.Kilometers);

                if (Distance < MyDistance)
                {
                    MyDistance = Distance;
                    NearestLocation = UserLocation;
                }
            }
            return NearestLocation;
        }

        #endregion Normal Methods

        #region Events

        /// <summary>
        /// The map button and the locations button both reload everything, which also resets the
        /// route index.
        /// </summary>
        private async void btnMap_Clicked(object sender, EventArgs e)
        {
            await ShowPinsOnMap();
        }

        private async void btnLocations_Clicked(object sender, EventArgs e)
        {
            await ShowPinsOnMap();
        }

        private void btnDirections_Clicked(object sender, EventArgs e)
        {
            ShowDirections();
        }

        /// <summary>
        /// Before the scan page opens, the shared scan action is set to DropOff and the shared code
        /// is emptied, so no earlier code carries over.
        /// </summary>
        private async void btnDropOff_Clicked(object sender, EventArgs e)
        {
            SharedClass.ScannedAction = "DropOff";
            SharedClass.ScannedCode = "";
            await Navigation.PushModalAsync(new ScanPage());
        }

        /// <summary>
        /// The same as drop-off, but the shared scan action is set to Pickup.
        /// </summary>
        private async void btnPickup_Clicked(object sender, EventArgs e)
        {
            SharedClass.ScannedAction = "Pickup";
            SharedClass.ScannedCode = "";
            await Navigation.PushModalAsync(new ScanPage());
        }

        /// <summary>
        /// Looks up this employee's OnMyWay orders assigned today and opens the first one returned,
        /// with the Scan and Failed actions. Nothing opens if there are none or if deserializing
        /// fails.
        /// </summary>
        private async void btnOnTheWay_Clicked(object sender, EventArgs e)
        {
            Pagination pagination = new Pagination();
            if (pagination.perpage == 0)
                pagination.perpage = 100;
            pagination.AdditionalSearch = "PickupDeliveryStatusId = " + (int)PickupDeliveryStatusEnum.OnMyWay +
                " AND EmployeeId = " + SharedClass.CurrentEmployee.EmployeeId +
                " AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + DateTime.Now.Date.ToString("dd-MM-yyyy") + "\") ";
            var pageinateRecord = await pickupDeliveryModel.GetPagination(pagination);
            if (pageinateRecord != null && pageinateRecord.Count > 0)
            {
                object data = pageinateRecord["data"];
                if (data != null)
                {
                    try
                    {
                        var pickupDeliveryList = JsonConvert.DeserializeObject<List<PickupDelivery>>(JsonConvert.SerializeObject(data));

                        if (pickupDeliveryList.Count > 0)
                        {
                            List<string> ActionList = new List<string>();
                            ActionList.Add("Scan");
                            ActionList.Add("Failed");
                            await Navigation.PushModalAsync(new OrderDetailsPage(pickupDeliveryList[0], ActionList));
                        }
                    }
                    catch (Exception ex) { var ExceptionMessage = ex.Message; }
                }
            }
        }

        /// <summary>
        /// Each click advances the route by one leg; see ShowNextOrder.
        /// </summary>
        private void btnNextOrder_Clicked(object sender, EventArgs e)
        {
            ShowNextOrder();
        }
        #endregion Events
    }
}
