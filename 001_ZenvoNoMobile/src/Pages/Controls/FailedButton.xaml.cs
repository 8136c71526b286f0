namespace ZenvoNo.Mobile.Pages.Controls;

// The driver lists' "failed" button, beside AcceptButton, RejectButton and ScanButton.
public partial class FailedButton : Button
{
    /// <summary>
    /// Text and styling come from the XAML loaded by InitializeComponent.
    /// </summary>
    public FailedButton()
    {
        InitializeComponent();
    }
}
