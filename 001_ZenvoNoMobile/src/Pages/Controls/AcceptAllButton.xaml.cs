/*
 * Button subclass whose appearance and settings are loaded from its paired XAML markup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace ZenvoNo.Mobile.Pages.Controls;

public partial class AcceptAllButton : Button
{
    public AcceptAllButton()
    {
        InitializeComponent();
    }
}
