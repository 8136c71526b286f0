/*
 * The driver's shell, which registers the route that GoToAsync("QuickScan") opens.
 */
namespace ZenvoNo.Mobile;

public partial class AppShellDriver : Shell
{
    public AppShellDriver()
    {
        InitializeComponent();
        Routing.RegisterRoute("QuickScan", typeof(Pages.Driver.QuickScan));
    }
}
