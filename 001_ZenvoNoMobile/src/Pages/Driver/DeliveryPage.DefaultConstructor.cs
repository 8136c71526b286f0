/*
 * Builds the delivery page from its XAML layout, then hides the Shell navigation bar.
 */
using ZenvoNo.Mobile.Helpers;
using SkiaSharp;
using ZXing.Net.Maui;
using Microsoft.Maui.ApplicationModel;
using Path = Microsoft.Maui.Controls.Shapes.Path;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class DeliveryPage : ContentPage
{
	public DeliveryPage()
	{
		// Creates the XAML-declared controls, so any code that uses them must come after this
		// call.
		InitializeComponent();

        //Masquer header de la page
        Shell.SetNavBarIsVisible(this, false);
    }
}
