/*
 * Button subclass whose OnClicked handler opens a new ReturnPage modally over the application's
 * current main page.
 */
using ZenvoNo.Mobile.Pages.Driver;

namespace ZenvoNo.Mobile.Pages.Controls;
public partial class ReturnButton : Button {
    public ReturnButton() {
        InitializeComponent();
    }
    async void OnClicked(object? sender, EventArgs e) {
        await Application.Current!.MainPage!.Navigation.PushModalAsync(new ReturnPage());
    }
}
