/*
 * Gives TransferPage a parameterless constructor that builds its markup-defined layout.
 */
using System.Text.Json;
using ZenvoNo.Mobile.Models;
using ZenvoNo.Mobile.Services;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class TransferPage : ContentPage
{
    public TransferPage()
    {
        // Must run before any named element on the page is used.
        InitializeComponent();
    }
}
