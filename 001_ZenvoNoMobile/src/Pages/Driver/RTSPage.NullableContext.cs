#nullable disable

using ZenvoNo.Mobile.PageModels;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class RTSPage : ContentPage
{
}
