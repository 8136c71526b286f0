/*
 * Popup that prefills an entry with the current receiver name, passes the trimmed text to the
 * caller's callback on save, then closes.
 */
using CommunityToolkit.Maui.Views;

namespace ZenvoNo.Mobile.Pages;

public partial class ReceiverNamePopup : Popup
{
    private readonly Action<string> _onSave;

    public ReceiverNamePopup(string currentName, Action<string> onSave)
    {
        InitializeComponent();
        ReceiverEntry.Text = currentName;
        _onSave = onSave;
    }
    
    private void OnSaveClicked(object sender, EventArgs e)
    {
        var newName = ReceiverEntry.Text?.Trim();

        // Trimming first means whitespace-only input such as "  " becomes empty, so it shows the
        // alert and the popup stays open.
        if (string.IsNullOrEmpty(newName))
        {
            Application.Current.MainPage.DisplayAlert("Missing", "Please enter a name", "OK");
            return;
        }

        _onSave?.Invoke(newName);
        Close();
    }
}
