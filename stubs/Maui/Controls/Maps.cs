// Stands in for .NET MAUI Maps (Microsoft.Maui.Maps, Microsoft.Maui.Controls.Maps): map state only, nothing is drawn.
using System.Collections.ObjectModel;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Maps
{
    public enum MapType { Street, Satellite, Hybrid }

    public readonly struct Distance(double meters)
    {
        public double Meters { get; } = meters;
        public double Kilometers => Meters / 1000;
        public double Miles => Meters / 1609.344;
        public static Distance FromMeters(double meters) => new(meters);
        public static Distance FromKilometers(double kilometers) => new(kilometers * 1000);
        public static Distance FromMiles(double miles) => new(miles * 1609.344);
    }

    public class MapSpan
    {
        /// <summary>
        /// Both spans are stored exactly as given in this stub, while MAUI's MapSpan clamps
        /// latitude degrees to at most 90 and longitude degrees to at most 180.
        /// </summary>
        public MapSpan(Location center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Location Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
        public Distance Radius => Distance.FromKilometers(LatitudeDegrees * 111.32 / 2);

        public static MapSpan FromCenterAndRadius(Location center, Distance radius)
        {
            var lat = 2 * radius.Kilometers / 111.32;
            return new MapSpan(center, lat, lat / Math.Max(Math.Cos(center.Latitude * Math.PI / 180), 0.01));
        }
    }
}

namespace Microsoft.Maui.Controls.Maps
{
    using Microsoft.Maui.Maps;

    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public class MapClickedEventArgs(Location location) : EventArgs
    {
        public Location Location { get; } = location;
    }

    public class PinClickedEventArgs : EventArgs
    {
        public bool HideInfoWindow { get; set; }
    }

    public class Pin : Element
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public PinType Type { get; set; }
        public Location Location { get; set; }
        public event EventHandler<PinClickedEventArgs> MarkerClicked, InfoWindowClicked;
        public bool SendMarkerClick() { var a = new PinClickedEventArgs(); MarkerClicked?.Invoke(this, a); return a.HideInfoWindow; }
        public bool SendInfoWindowClick() { var a = new PinClickedEventArgs(); InfoWindowClicked?.Invoke(this, a); return a.HideInfoWindow; }
    }

    public abstract class MapElement : Element
    {
        public Color StrokeColor { get; set; }
        public float StrokeWidth { get; set; } = 5;
    }

    public class Polyline : MapElement
    {
        public IList<Location> Geopath { get; } = new ObservableCollection<Location>();
    }

    public class Map : View
    {
        public Map() { }
        public Map(MapSpan region) => MoveToRegion(region);
        public static readonly BindableProperty IsShowingUserProperty = Bp.Of<bool>(nameof(IsShowingUser), typeof(Map));
        public static readonly BindableProperty MapTypeProperty = Bp.Of<MapType>(nameof(MapType), typeof(Map));
        public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }
        public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }
        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public IList<MapElement> MapElements { get; } = new ObservableCollection<MapElement>();
        public MapSpan VisibleRegion { get; private set; }
        public event EventHandler<MapClickedEventArgs> MapClicked;
        /// <summary>
        /// VisibleRegion takes the span at once here; in MAUI the call only asks the map to move,
        /// and VisibleRegion is filled in when the platform map reports its region.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;
        public void SendMapClicked(Location location) => MapClicked?.Invoke(this, new MapClickedEventArgs(location));
    }
}
