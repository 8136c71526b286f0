namespace ZenvoNo.Mobile.Models;

// A package of the delivery page's list (ZenvoNo.Maui/Pages/Driver/DeliveryPage.xaml.cs names it as an element type only).
public class Package
{
}
