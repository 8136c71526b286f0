using System.Text.Json;
using ZenvoNo.Mobile.Models;
using ZenvoNo.Mobile.Models.Sql;
using ZenvoNo.Mobile.PageModels.Driver;
using ZenvoNo.Mobile.Pages.Bin;
using ZenvoNo.Mobile.Services;
using ZenvoNo.Mobile.ViewModeles;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class TransferPage : ContentPage
{
    public TransferPage()
    {
        InitializeComponent();
    }
}
