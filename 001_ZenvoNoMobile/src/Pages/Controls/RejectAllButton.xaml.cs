/*
 * Button subclass whose constructor only loads the layout and properties defined in its XAML.
 */
namespace ZenvoNo.Mobile.Pages.Controls;

public partial class RejectAllButton : Button {
    public RejectAllButton() {
        InitializeComponent();
    }
}
