/*
 * Holds GeoAddress, a plain set of address parts (area, country, locality, postal code, street and
 * so on) with no logic; the static TabbedPage class only nests it.
 */
namespace ZenvoNo.Mobile;

public static class TabbedPage
{
    public class GeoAddress
    {
        public string AdminArea { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string FeatureName { get; set; }
        public string Locality { get; set; }
        public string PostalCode { get; set; }
        public string SubAdminArea { get; set; }
        public string SubLocality { get; set; }
        public string SubThoroughfare { get; set; }
        public string Thoroughfare { get; set; }
    }
}
