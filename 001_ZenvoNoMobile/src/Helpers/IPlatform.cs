namespace ZenvoNo.Mobile.Helpers;

// The platform the app runs on, from its platform code (DependencyService).
public interface IPlatform
{
    string GetPlatformname();
}
