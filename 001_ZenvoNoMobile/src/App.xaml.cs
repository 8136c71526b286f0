/*
 * Starts the app on the intro page in the theme saved in the AppTheme preference.
 */
namespace ZenvoNo.Mobile;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();
        // Any saved value other than "Dark", or no value, gives the light theme.
        UserAppTheme = Preferences.Get("AppTheme", "Light") == "Dark" ? AppTheme.Dark : AppTheme.Light;
    }

    protected override Window CreateWindow(IActivationState activationState)
    {
        return new Window(new IntroPage());
    }
}
