/*
 * Loads a driver's pickups and route delivery locations into two on-screen lists. LoadPickups
 * fetches pickups for the current user, groups them by location name and coordinates, summarises
 * each group and lists the newest first, then calls LoadDeliveryLocationsAsync. That method tries
 * to get a device location and keeps only delivery groups that have pickups. When a location is
 * found, it orders the groups by the distance to each group's nearest pickup. In both methods, an
 * exception is shown to the user as an alert with its message.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using ZenvoNo.Mobile.Models;

namespace ZenvoNo.Mobile.Pages.Driver
{
    public partial class PickupPage : ContentPage
    {
        public ObservableCollection<PickupGroup> PickupGroups { get; } = new ObservableCollection<PickupGroup>();

        public PickupPage()
        {
            InitializeComponent();
            // Binding the page to itself lets the XAML reach PickupGroups, and the list reads the
            // same collection, so each Add shows up without resetting ItemsSource.
            BindingContext = this;
            PickupListView.ItemsSource = PickupGroups;
        }

        private async Task LoadPickups()
        {
            try
            {
                PickupsHeader.IsVisible = false;
                PickupGroups.Clear();
                var user = await _authService.GetCurrentUserAsync();
                // With no signed-in user, the query still runs with driver id 0, whereas the
                // delivery load returns early instead.
                int driverId = 0;
                if (user != null)
                    driverId = user.UserId;

                var pickups = await _supabaseService.GetDriverPickupsAsync(driverId);

                // Pickups sharing a name but with different coordinates form separate groups; for
                // example, two "Glas" pickups and one with a null type yield WasteTypes "Glas,
                // Ukendt".
                var grouped = pickups
                    .GroupBy(p => new { p.LocationName, p.Latitude, p.Longitude })
                    .Select(g => new PickupGroup
                    {
                        LocationName = g.Key.LocationName ?? "Ukendt lokation",
                        DeliveryLocationName = g.Key.LocationName ?? "Ukendt lokation",
                        Latitude = g.Key.Latitude,
                        Longitude = g.Key.Longitude,
                        Count = g.Count(),
                        TotalKg = g.Sum(p => p.NetKg),
                        LatestDeclaration = g.Max(p => p.CreatedAt),
                        WasteTypes = string.Join(", ", g.Select(p => p.WasteType ?? "Ukendt").Distinct()),
                        Pickups = g.ToList()
                    })
                    .OrderByDescending(g => g.LatestDeclaration)
                    .ToList();

                foreach (var item in grouped)
                    PickupGroups.Add(item);

                PickupsHeader.Text = $"Aflæsninger i et nærområde ({PickupGroups.Count} lokationer)";
                // The header stays hidden when grouping produced no locations.
                PickupsHeader.IsVisible = PickupGroups.Count > 0;

                // This runs only if the pickup load above did not throw.
                await LoadDeliveryLocationsAsync();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Fejl", ex.Message, "OK");
            }
        }

        public async Task LoadDeliveryLocationsAsync()
        {
            try
            {
                // Clearing happens on the main thread because the collection and header are
                // UI-bound and later awaits may resume elsewhere.
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    DeliveryHeader.IsVisible = false;
                    DeliveryGroups.Clear();
                });

                // Hent driver lokation først
                Location? driverLokation = null;
                // Any geolocation failure or timeout leaves driverLokation null, so the list keeps
                // the service's order and the header shows no distance.
                try
                {
                    driverLokation = await Geolocation.GetLocationAsync(new GeolocationRequest
                    {
                        DesiredAccuracy = GeolocationAccuracy.Medium,
                        Timeout = TimeSpan.FromSeconds(10)
                    });
                }
                catch { }

                var user = await _authService.GetCurrentUserAsync();
                // With no user the method stops after clearing, leaving the delivery list empty
                // and its header hidden.
                if (user == null) return;

                var deliveryLocs = await _supabaseService.GetRouteDeliveryLocationsForDriverAsync(user.UserId);
                var grouped = deliveryLocs
                    .Where(g => g.Pickups != null && g.Pickups.Any())
                    .ToList();

                double closestDistance = 0;

                if (driverLokation != null)
                {
                    foreach (var group in grouped)
                    {
                        // The filter above guarantees at least one pickup, so MaxValue is always
                        // replaced by a real distance.
                        double minDistance = double.MaxValue;
                        
                        foreach (var p in group.Pickups)
                        {
                            double dist = GetDistanceMeters(driverLokation.Latitude, driverLokation.Longitude, p.Latitude, p.Longitude);
                            if (dist < minDistance) 
                                minDistance = dist;
                        }
                        
                        group.DistanceMeters = minDistance;
                    }

                    grouped = grouped.OrderBy(g => g.DistanceMeters).ToList();
                    
                    // The nearest group's distance is scaled by 0.001 for the km label; for
                    // example, 2350 becomes 2.35, which F1 shows as 2.4.
                    closestDistance = grouped.Any() ? grouped.First().DistanceMeters * 0.001 : 0;
                }

                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    foreach (var item in grouped)
                        DeliveryGroups.Add(item);

                    string distanceText = driverLokation != null 
                        ? $" ({closestDistance:F1} km tættest på)" 
                        : "";
                        
                    DeliveryHeader.Text = $"Min rute ({DeliveryGroups.Count} aflæsninger{distanceText})";
                    DeliveryHeader.IsVisible = DeliveryGroups.Count > 0;
                });
            }
            catch (Exception ex)
            {
                await DisplayAlert("Fejl", ex.Message, "OK");
            }
        }
    }
}
