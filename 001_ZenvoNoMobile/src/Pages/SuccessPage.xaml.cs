/*
 * Displays a success screen for a message supplied by the caller.
 */
namespace ZenvoNo.Mobile.Pages;

public partial class SuccessPage : ContentPage
{
    public string Message { get; }

    public SuccessPage(string _Message)
    {
        InitializeComponent();
        Message = _Message;
        // The bare string, not the page, becomes the XAML binding source.
        BindingContext = Message;
    }
}
