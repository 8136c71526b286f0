namespace ZenvoNo.Mobile.Models;

// A package of the delivery page's list (Pages/Driver/DeliveryPage.DeliveryGroups.cs names it as an element type only).
public class Package
{
}
