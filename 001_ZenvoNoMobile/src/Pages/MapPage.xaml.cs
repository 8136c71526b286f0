/*
 * Lets the user build a polygon on the map, either by tapping or by loading a border ring from a
 * bundled GeoJSON asset, and draws polylines through the points as they are added. On request it
 * fills the closed polygon with pins spaced 0.001 degrees apart, reverse-geocoding each pin while
 * a progress bar advances. ListLocation is the shared state: map taps and the border loader append
 * to it, AddLocationsClicked reads it as the polygon, and ClearAllClicked empties it along with
 * the pins and map elements. GeoJSON flows from LoadGeoJsonAsync through one of the two coordinate
 * readers into ParseCoordinates, which flattens each ring into alternating longitude and latitude
 * values.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;

using Location = Microsoft.Maui.Devices.Sensors.Location;
using GeolocationRequest = Microsoft.Maui.Devices.Sensors.GeolocationRequest;
using GeolocationAccuracy = Microsoft.Maui.Devices.Sensors.GeolocationAccuracy;

using System.Collections.Generic;
using Microsoft.Maui.Storage;
using static ZenvoNo.Mobile.TabbedPage;
using BarcodeScanning;
using Controls = Microsoft.Maui.Controls;

namespace ZenvoNo.Mobile.Pages;
public partial class MapPage : ContentPage
{
    /// <summary>
    /// Each call to GetAddressFromCoordinates appends its placemarks here, and ClearAllClicked does
    /// not reset this list.
    /// </summary>
    List<GeoAddress> GeoAddressList = [];
    /// <summary>
    /// Vertices in insertion order; the polylines and IsPointInPolygon both walk them in that
    /// order, so reordering would change the drawn shape and the fill.
    /// </summary>
    List<Location> ListLocation = [];

    public MapPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Being async void, the caller cannot await it, so every exception is caught here; the
    /// messages built into stat are not shown anywhere. Each successful call centres a 1 km region
    /// on the device and adds another pin.
    /// </summary>
    async void MoveToMyLocation()
    {
        try
        {
            var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.High, TimeSpan.FromSeconds(10)));
            // GetLocationAsync can yield null, in which case the map is left as it is.
            if (location != null)
            {
                myMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Location(location.Latitude, location.Longitude), Distance.FromKilometers(1)));
                var pin = new Pin
                {
                    Address = "Address",
                    Label = "My Location",
                    Location = location,
                    Type = PinType.Place
                };
                myMap.Pins.Add(pin);
            }
        }
        catch (Microsoft.Maui.ApplicationModel.FeatureNotSupportedException fnsEx)
        {
            var stat = $"Failed{Environment.NewLine}{fnsEx.Message}";
        }
        catch (Microsoft.Maui.ApplicationModel.FeatureNotEnabledException fneEx)
        {
            var stat = $"Failed{Environment.NewLine}{fneEx.Message}";
        }
        catch (Microsoft.Maui.ApplicationModel.PermissionException pEx)
        {
            var stat = $"Failed{Environment.NewLine}{pEx.Message}";
        }
        catch (Exception ex)
        {
            var stat = ex.Message;
        }
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
    }

    public async Task<string> LoadGeoJsonAsync()
    {
        // The asset must ship in the app package; the whole file is read into memory on every
        // call, and both coordinate readers call this again each time.
        using var stream = await FileSystem.OpenAppPackageFileAsync("countriesBorders.geo.json");
        using var reader = new StreamReader(stream);
        return await reader.ReadToEndAsync();
    }

    /// <summary>
    /// Returns one entry per polygon; each polygon is a list of rings and each ring a flat list
    /// alternating longitude and latitude. For example, a Polygon with one four-position ring gives
    /// [[[x0,y0,x1,y1,x2,y2,x3,y3]]]. The root must have a "features" array, otherwise GetProperty
    /// throws and the exception is rethrown. If no feature matches, the result is empty.
    /// </summary>
    public async Task<List<List<List<double>>>> GetCoordinatesAsync(string CountryName)
    {
        try
        {
            var jsonContent = await LoadGeoJsonAsync();
            using var doc = JsonDocument.Parse(jsonContent);
            var features = doc.RootElement.GetProperty("features");
            var allCoordinates = new List<List<List<double>>>();

            foreach (var feature in features.EnumerateArray())
            {
                // Exact, case-sensitive match; if several features carry the name, all of their
                // polygons are appended.
                if (feature.GetProperty("properties").GetProperty("name").GetString() == CountryName)
                {
                    var geometry = feature.GetProperty("geometry");
                    var type = geometry.GetProperty("type").GetString();
                    var coordinates = geometry.GetProperty("coordinates");

                    // Handle Polygon and MultiPolygon
                    if (type == "Polygon")
                    {
                        allCoordinates.Add(ParseCoordinates(coordinates));
                    }
                    else if (type == "MultiPolygon")
                    {
                        // MultiPolygon coordinates are an array of polygons, each an array of
                        // rings, so each element is parsed the same way as a single Polygon.
                        foreach (var polygon in coordinates.EnumerateArray())
                        {
                            allCoordinates.Add(ParseCoordinates(polygon));
                        }
                    }
                }
            }
            return allCoordinates;
        }
        catch (Exception ex)
        {
            throw;
        }
    }

    /// <summary>
    /// Expects a root "geometries" array and selects a geometry by its position in that array, not
    /// by name.
    /// </summary>
    public async Task<List<List<List<double>>>> GetCoordinatesBordersAsync()
    {
        try
        {
            var jsonContent = await LoadGeoJsonAsync();
            using var doc = JsonDocument.Parse(jsonContent);
            var geometries = doc.RootElement.GetProperty("geometries");
            var allCoordinates = new List<List<List<double>>>();

            int Count = 0;
            foreach (var geometryItem in geometries.EnumerateArray())
            {
                Count = Count + 1;
                // Count is incremented before this test, so it is 1-based and this selects index
                // 18; with fewer than 19 items the result is empty.
                if (Count == 19)
                {
                    var type = geometryItem.GetProperty("type").GetString();
                    var coordinates = geometryItem.GetProperty("coordinates");

                    // Handle Polygon and MultiPolygon
                    if (type == "Polygon")
                    {
                        allCoordinates.Add(ParseCoordinates(coordinates));
                    }
                    else if (type == "MultiPolygon")
                    {
                        foreach (var polygon in coordinates.EnumerateArray())
                        {
                            allCoordinates.Add(ParseCoordinates(polygon));
                        }
                    }
                }
            }
            return allCoordinates;
        }
        catch (Exception ex)
        {
            throw;
        }
    }

    /// <summary>
    /// Input is an array of rings; each position contributes only its first two numbers, so any
    /// extra ordinate such as altitude is dropped, and a position with fewer than two numbers makes
    /// the indexer throw.
    /// </summary>
    private List<List<double>> ParseCoordinates(JsonElement coordinates)
    {
        var list = new List<List<double>>();
        foreach (var points in coordinates.EnumerateArray())
        {
            var coordList = new List<double>();

            foreach (var points2 in points.EnumerateArray())
            {
                coordList.Add(points2[0].GetDouble());
                coordList.Add(points2[1].GetDouble());
            }

            list.Add(coordList);
        }
        return list;
    }

    public async Task<Location> GetCurrentLocation()
    {
        // On any caught exception this pre-built Location is returned instead of null, but a null
        // result from GetLocationAsync itself still replaces it.
        Location location = new Location();
        try
        {
            var tokenSource = new CancellationTokenSource();
            var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(0));
            location = await Geolocation.GetLocationAsync(request, tokenSource.Token);
        }
        catch (Microsoft.Maui.ApplicationModel.FeatureNotSupportedException fnsEx)
        {
            var stat = $"Failed{Environment.NewLine}{fnsEx.Message}";
        }
        catch (Microsoft.Maui.ApplicationModel.FeatureNotEnabledException fneEx)
        {
            var stat = $"Failed{Environment.NewLine}{fneEx.Message}";
        }
        catch (Microsoft.Maui.ApplicationModel.PermissionException pEx)
        {
            var stat = $"Failed{Environment.NewLine}{pEx.Message}";
        }
        catch (Exception ex)
        {
            var stat = $"Failed{Environment.NewLine}{ex.Message}";
        }
        return location;
    }

    /// <summary>
    /// Each tap appends a vertex and a pin labelled with its 1-based position, then adds a new
    /// polyline through all vertices so far. Earlier polylines stay in MapElements, so after three
    /// taps there are three overlapping lines of one, two and three points.
    /// </summary>
    private void myMap_MapClicked(object sender, MapClickedEventArgs e)
    {
        double latitude = e.Location.Latitude;
        double longitude = e.Location.Longitude;
        var location = new Location(latitude, longitude);
        ListLocation.Add(location);
        var pin = new Pin
        {
            Label = ListLocation.Count().ToString(),
            Location = new Location(latitude, longitude),
            Type = PinType.Place
        };
        myMap.Pins.Add(pin);
        var newPolyline = new Polyline() { StrokeColor = Color.FromArgb("#FF3300"), StrokeWidth = 5 };
        foreach (var p in ListLocation)
        {
            newPolyline.Geopath.Add(p);
        }
        myMap.MapElements.Add(newPolyline);
    }

    /// <summary>
    /// Ray casting, with longitude as x and latitude as y: each edge that straddles the point's
    /// latitude and crosses to the east of it flips isInside, so an odd number of crossings means
    /// inside. Trace: with the square (0,0),(0,1),(1,1),(1,0) as (lat, lon) and the point
    /// (0.5,0.5), only the edge from (0,1) to (1,1) is crossed, so the result is true. An empty
    /// polygon returns false.
    /// </summary>
    private bool IsPointInPolygon(Location point, List<Location> polygon)
    {
        int pointCount = polygon.Count;
        bool isInside = false;
        // Starting j at the last vertex makes the first edge run from the last vertex to the
        // first, closing the ring without repeating a point.
        int i, j = pointCount - 1; // Initial j is the last point
        for (i = 0; i < pointCount; i++)
        {
            double xi = polygon[i].Longitude;
            double yi = polygon[i].Latitude;
            double xj = polygon[j].Longitude;
            double yj = polygon[j].Latitude;

            // The straddle test runs first and guarantees yi != yj, so the division in the second
            // test never divides by zero.
            if ((yi > point.Latitude) != (yj > point.Latitude) &&
                (point.Longitude < (xj - xi) * (point.Latitude - yi) / (yj - yi) + xi))
            {
                isInside = !isInside;
            }
            j = i;
        }
        return isInside;
    }

    /// <summary>
    /// Draws the first ring of the first polygon returned by GetCoordinatesBordersAsync one vertex
    /// at a time, the same way map taps are drawn. If that call returns an empty list, tempList is
    /// null and the foreach throws.
    /// </summary>
    private async void AddLocationsClicked_new(object sender, EventArgs e)
    {
        var list = await GetCoordinatesBordersAsync();
        var lat = 0.0;
        var lon = 0.0;

        var tempList = list.FirstOrDefault().FirstOrDefault();

        var tempList2 = new List<double>();

        // Values are buffered in pairs in GeoJSON order, longitude first; for example [10.5, 47.2,
        // ...] gives Location(47.2, 10.5).
        foreach (var d in tempList)
        {
            tempList2.Add(d);
            if (tempList2.Count == 2)
            {
                lon = tempList2[0];
                lat = tempList2[1];
                tempList2.Clear();
                try
                {
                    var point = new Location(lat, lon);
                    ListLocation.Add(point);
                    var pin = new Pin
                    {
                        Label = ListLocation.Count().ToString(),
                        Location = new Location(lat, lon),
                        Type = PinType.Place
                    };
                    myMap.Pins.Add(pin);

                    var newPolyline = new Polyline() { StrokeColor = Color.FromArgb("#FF3300"), StrokeWidth = 5 };
                    foreach (var p in ListLocation)
                    {
                        newPolyline.Geopath.Add(p);
                    }
                    myMap.MapElements.Add(newPolyline);

                }
                catch (Exception ex)
                {
                    var stat = $"{ex.Message}";
                }
            }
        }
    }

    /// <summary>
    /// Returns at once if there are no vertices. Otherwise it draws the outline closed, scans the
    /// bounding box of ListLocation in 0.001-degree steps keeping points inside the polygon, and
    /// then pins and geocodes each kept point.
    /// </summary>
    private async void AddLocationsClicked(object sender, EventArgs e)
    {
        if (ListLocation.Count == 0)
            return;

        Polyline newPolyline = new Polyline()
        {
            StrokeColor = Color.FromArgb("#FF3300"),
            StrokeWidth = 5
        };
        // Add child elements
        foreach (Location position in ListLocation)
        {
            newPolyline.Geopath.Add(position);
        }
        // Repeating the first vertex closes the drawn outline; IsPointInPolygon closes the ring on
        // its own and needs no repeat.
        newPolyline.Geopath.Add(ListLocation.FirstOrDefault());
        myMap.MapElements.Add(newPolyline);

        List<Location> gridPoints = [];

        double minLat = ListLocation.Min(p => p.Latitude);
        double maxLat = ListLocation.Max(p => p.Latitude);
        double minLon = ListLocation.Min(p => p.Longitude);
        double maxLon = ListLocation.Max(p => p.Longitude);

        // The candidate count grows with the box area: a 0.01-degree square gives about 11 × 11
        // points, and the repeated floating-point addition can drop the last row or column.
        for (double lat = minLat; lat <= maxLat; lat += 0.001)
        {
            for (double lon = minLon; lon <= maxLon; lon += 0.001)
            {
                var point = new Location(lat, lon);
                if (IsPointInPolygon(point, ListLocation))
                {
                    gridPoints.Add(point);
                }
            }
        }

        int totalPoints = gridPoints.Count();

        progressBar.Progress = 0;
        progressLabel.Text = "0 of " + totalPoints;

        int intCount = 0;

        // Every lambda captures the same intCount variable, so each reads the value current when
        // it runs on the main thread, not the value at the moment it was posted.
        foreach (var point in gridPoints)
        {
            intCount = intCount + 1;
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                var pin = new Pin
                {
                    Label = intCount.ToString(),
                    Location = new Location(point.Latitude, point.Longitude),
                    Type = PinType.Place
                };


                myMap.Pins.Add(pin);

                // The returned string is discarded; the await only delays the progress update
                // until geocoding finishes.
                await GetCityFromCoordinatesAsync(pin.Location.Latitude, pin.Location.Longitude);
                progressBar.Progress = (double)intCount /(double) totalPoints;
                // Integer division happens before formatting, so 1 of 3 gives 33 and the label
                // shows "33.00 %".
                progressLabelPercent.Text = ((intCount * 100 / totalPoints)).ToString("n2") + " %";
                progressLabel.Text = intCount + " of " + totalPoints;
            });

            // The short delay yields between posts so the UI can update; the geocoding calls in
            // posted lambdas can still overlap.
            await Task.Delay(10);
        }
    }

    /// <summary>
    /// Removes all pins and all polylines and empties the vertex list, so the next tap starts a new
    /// shape.
    /// </summary>
    private void ClearAllClicked(object sender, EventArgs e)
    {
        myMap.Pins.Clear();
        myMap.MapElements.Clear();
        ListLocation.Clear();
    }

    private void GoToMyLocationClicked(object sender, EventArgs e)
    {
        MoveToMyLocation();
    }

    /// <summary>
    /// Maps every placemark to a GeoAddress and appends it to GeoAddressList; an empty result or an
    /// exception is reported through the page Title rather than thrown.
    /// </summary>
    async Task GetAddressFromCoordinates(double latitude, double longitude)
    {
        try
        {
            var placemarks = await Geocoding.GetPlacemarksAsync(latitude, longitude);

            if (placemarks?.Count() > 0)
            {
                var listGeoAddress = placemarks.Select(a =>
                {
                    return new GeoAddress
                    {
                        AdminArea = a.AdminArea,
                        CountryCode = a.CountryCode,
                        CountryName = a.CountryName,
                        FeatureName = a.FeatureName,
                        Locality = a.Locality,
                        PostalCode = a.PostalCode,
                        SubAdminArea = a.SubAdminArea,
                        SubLocality = a.SubLocality,
                        SubThoroughfare = a.SubThoroughfare,
                        Thoroughfare = a.Thoroughfare,
                    };
                }).ToList();

                GeoAddressList.AddRange(listGeoAddress);

                var locality = placemarks.FirstOrDefault(x => x.Locality != null)?.Locality;
                var streetname = placemarks.FirstOrDefault(x => x.Thoroughfare != null)?.Thoroughfare;
            }
            else
            {
                Title = "No address found.";
                Console.WriteLine("No address found.");
            }
        }
        catch (Exception ex)
        {
            Title = $"Error: {ex.Message}";
        }
    }

    /// <summary>
    /// Uses only the first placemark and formats it as "Locality, AdminArea, CountryName"; a null
    /// part renders as empty text, giving for example ", State, Country". Failures come back as an
    /// "Error:" string and are never thrown.
    /// </summary>
    public async Task<string> GetCityFromCoordinatesAsync(double latitude, double longitude)
    {
        try
        {
            var placemarks = await Geocoding.GetPlacemarksAsync(latitude, longitude);
            var placemark = placemarks?.FirstOrDefault();
            if (placemark != null)
            {
                return $"{placemark.Locality}, {placemark.AdminArea}, {placemark.CountryName}";
            }
            return "No location found";
        }
        catch (Exception ex)
        {
            return $"Error: {ex.Message}";
        }
    }
}
