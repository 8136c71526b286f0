/*
 * The shell of the app's pages, built from its XAML markup.
 */
namespace ZenvoNo.Mobile;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
    }
}
