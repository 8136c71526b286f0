namespace ZenvoNo.Mobile.Classes;

// A task and where its address lies on the map.
public class PickupDeliveryLocation
{
    public PickupDelivery PickupDelivery { get; set; }
    /// <summary>
    /// The MAUI sensors location, given as latitude and longitude.
    /// </summary>
    public Location Location { get; set; }
}
