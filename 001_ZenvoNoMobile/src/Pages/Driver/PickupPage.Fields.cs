/*
 * Holds state fields for part of the pickup page: a relative API path, a camera flag, an id, a
 * scan key and the current operation.
 */
using System.Text.Json;
using Microsoft.Maui.Controls;
using ZenvoNo.Mobile.Models;
using ZenvoNo.Mobile.Services;
using System.Security;
using ZXing.Net.Maui;
using CommunityToolkit.Maui.Alerts;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class PickupPage : ContentPage
{
    const string UrlPart = "api/Pickup/ExecuteQuery";
    public bool OpenCamera = true;
    public string Id = "";
    /// <summary>
    /// Static, so every page instance shares one value.
    /// </summary>
    public static string ScanOption = "PickupPageScan";


    /// <summary>
    /// Starts as null, unlike Id, which starts as an empty string.
    /// </summary>
    private string CurrentOp;
}
