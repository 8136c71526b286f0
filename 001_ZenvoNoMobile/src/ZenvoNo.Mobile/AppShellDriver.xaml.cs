namespace ZenvoNo.Mobile;

public partial class AppShellDriver : Shell
{
    public AppShellDriver()
    {
        InitializeComponent();
    }
}
