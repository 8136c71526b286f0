/*
 * Shows a map with the device's position and a geocoded destination address, draws the route
 * between them, and lets the user mark a pickup or delivery as "on my way". Callers set
 * DestinationAddress, DestinationName and PickupDelivery before the page appears, because
 * OnAppearing reads them. On appearing, the page gets the current location, geocodes the address
 * and places both pins. DrawPolyline then fetches a route from GeoService, fills the distance and
 * duration labels, and decodes each step's encoded path into one blue line. The cts field links
 * GetCurrentLocation to OnDisappearing, so leaving the page cancels the latest location request.
 */
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Geo;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPage : ContentPage
    {
        /// <summary>
        /// Replaced on every GetCurrentLocation call, so OnDisappearing cancels only the most
        /// recent request.
        /// </summary>
        CancellationTokenSource cts;
        readonly Geocoder geocoder = new Geocoder();
        public Location DestinationGeoLocation = new Location();
        public string DestinationAddress = "";
        public string DestinationName = "";
        /// <summary>
        /// Its status id sets the button state in OnAppearing, and its id selects the record that
        /// btnOnMyWay_Clicked reloads and edits.
        /// </summary>
        public PickupDelivery PickupDelivery = new PickupDelivery();

        public MapPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Visibility is reset first. InProgress hides the button, and OnMyWay keeps it visible
            // but disabled. IsEnabled is not reset here, so a button disabled earlier stays
            // disabled.
            btnOnMyWay.IsVisible = true;
            if (this.PickupDelivery.PickupDeliveryStatusId == (int)SharedClass.PickupDeliveryStatus.InProgress)
            {
                btnOnMyWay.IsVisible = false;
            }
            else if (this.PickupDelivery.PickupDeliveryStatusId == (int)SharedClass.PickupDeliveryStatus.OnMyWay)
            {
                btnOnMyWay.IsEnabled = false;
            }

            txtDestinationName.Text = DestinationName;
            txtDestinationAddress.Text = DestinationAddress;

            // Never null: GetCurrentLocation shows an alert on failure and returns a new Location
            // instead.
            Location MyLocation = await GetCurrentLocation();

            Location DestinationLocation = new Location();



            try
            {

                // Only the first geocoder result is used. An empty result makes First throw, and
                // the catch turns that into an alert while DestinationLocation keeps its unset
                // coordinates.
                var approximateLocations = await geocoder.GetPositionsForAddressAsync(DestinationAddress);
                DestinationLocation.Latitude = approximateLocations.First().Latitude;
                DestinationLocation.Longitude = approximateLocations.First().Longitude;

            }
            catch (Exception ex)
            {
                // Unable to get location
                await DisplayAlert("Failed", ex.Message, "OK");
            }



            var MyPin = new Pin
            {
                Type = PinType.Generic,
                Location = new Location(MyLocation.Latitude, MyLocation.Longitude),
                Label = SharedClass.CurrentEmployee.EmployeeName,
            };
            var Pin = new Pin
            {
                Type = PinType.Place,
                Location = new Location(DestinationLocation.Latitude, DestinationLocation.Longitude),
                Label = DestinationName,
                Address = DestinationAddress
            };

            

            // DrawPolyline is async void, so it runs without being awaited. The pins and region
            // change below happen while the route request may still be pending.
            DrawPolyline(myMap, new Location(MyLocation.Latitude, MyLocation.Longitude), new Location(DestinationLocation.Latitude, DestinationLocation.Longitude));
            

            myMap.Pins.Add(MyPin);
            myMap.Pins.Add(Pin);

            // The view is centred on the destination, not the device, with a 1 km radius.
            myMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Location(DestinationLocation.Latitude, DestinationLocation.Longitude), Distance.FromKilometers(1)));
        }

        async System.Threading.Tasks.Task<Location> GetCurrentLocation()
        {
            Location location = new Location();
            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(0));
                cts = new CancellationTokenSource();
                // A null result is replaced by a new Location, so callers can read Latitude and
                // Longitude without a null check.
                location = await Geolocation.GetLocationAsync(request, cts.Token) ?? new Location();


            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Handle not supported on device exception
                await DisplayAlert("Failed", fnsEx.Message, "OK");
            }
            catch (FeatureNotEnabledException fneEx)
            {
                // Handle not enabled on device exception
                await DisplayAlert("Failed", fneEx.Message, "OK");
            }
            catch (PermissionException pEx)
            {
                // Handle permission exception
                await DisplayAlert("Failed", pEx.Message, "OK");
            }
            catch (Exception ex)
            {
                // Unable to get location
                await DisplayAlert("Failed", ex.Message, "OK");
            }

            return location;
        }

        protected override void OnDisappearing()
        {
            // Cancelling only when no cancellation is pending avoids repeating it on pages shown
            // again.
            if (cts != null && !cts.IsCancellationRequested)
                cts.Cancel();
            base.OnDisappearing();
        }

        private void btnClose_Clicked(object sender, EventArgs e)
        {
            // Assumes the page was pushed modally. The returned task is not awaited.
            Navigation.PopModalAsync();
        }

        public async void DrawPolyline(Map MyMap, Location MyLocation, Location DestinationLocation)
        {
            // MyLugitude and DestinationLugitude take latitudes, and MyLigitude and
            // DestinationLigitude take longitudes, and the Locations below are rebuilt in that
            // order.
            var MyLugitude = MyLocation.Latitude;
            var MyLigitude = MyLocation.Longitude;
            var DestinationLugitude = DestinationLocation.Latitude;
            var DestinationLigitude = DestinationLocation.Longitude;

            GeoService GeoService = new GeoService();
            GeoPathRes ResponseResult = new GeoPathRes();

            try
            {
                // Any failure in the request, the read or the deserialisation is swallowed.
                // ResponseResult then stays as the empty GeoPathRes created above, or becomes
                // null, and the null-conditional checks below handle both cases.
                var ResponseResultString = (await GeoService.GetGeoPath(new Location(MyLugitude, MyLigitude), new Location(DestinationLugitude, DestinationLigitude))).Content.ReadAsStringAsync().Result;
                ResponseResult = JsonConvert.DeserializeObject<GeoPathRes>(ResponseResultString);
            }
            catch (Exception) { }

            string Distance = "";
            string Duration = "";
            if (ResponseResult?.routes?.Count > 0)
            {
                try
                {
                    // Only the first route's first leg is read. A missing leg or field throws
                    // inside the try and leaves the strings empty.
                    Distance = ResponseResult.routes[0].legs[0].distance.text;
                    Duration = ResponseResult.routes[0].legs[0].duration.text;
                }
                catch (Exception) { }
            }
            // Labels are always written, showing just the prefix when no route text was found.
            txtDistance.Text = "Distance: " + Distance;
            txtDuration.Text = "Duration: " + Duration;

            var polyline = new Polyline
            {
                StrokeColor = Colors.Blue,
                StrokeWidth = 12
            };

            if (ResponseResult?.routes?.Count > 0)
            {
                // Steps are decoded in order and their points appended one after another, so the
                // geopath follows the route from start to destination as one continuous line.
                for (int i = 0; i < ResponseResult.routes[0].legs[0].steps.Count; i++)
                {
                    foreach (Location item in GeoPathRes.DecodePolyline(ResponseResult.routes[0].legs[0].steps[i].polyline.points))
                    {
                        polyline.Geopath.Add(item);
                    }
                }
                try
                {
                    MyMap.MapElements.Add(polyline);
                }
                catch (Exception) { }
            }


        }

        private async void btnOnMyWay_Clicked(object sender, EventArgs e)
        {
            PickupDeliveryModel pickupDeliveryModel = new PickupDeliveryModel();

            // The record is reloaded by id, so the status change is applied to a freshly loaded
            // copy rather than to the page's field.
            var pickupDelivery = await pickupDeliveryModel.Get(this.PickupDelivery.PickupDeliveryId);

            pickupDelivery.PickupDeliveryStatusId = (int)SharedClass.PickupDeliveryStatus.OnMyWay;
            pickupDelivery = await pickupDeliveryModel.Edit(pickupDelivery);

            // The button is disabled only when Edit returns a record that really carries OnMyWay.
            // Otherwise it stays enabled, so the user can tap again.
            if (pickupDelivery != null && pickupDelivery.PickupDeliveryStatusId == (int)SharedClass.PickupDeliveryStatus.OnMyWay)
            {
                btnOnMyWay.IsEnabled = false;
            }
        }
    }
}
