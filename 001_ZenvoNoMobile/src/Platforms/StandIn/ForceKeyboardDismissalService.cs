namespace ZenvoNo.Mobile.Platforms.StandIn;

// The stand-in platform's keyboard dismissal: it has no soft keyboard, so none is ever in the way of the scanner's entry.
public class ForceKeyboardDismissalService : IForceKeyboardDismissalService
{
    /// <summary>
    /// Empty body: calling it has no effect on any screen.
    /// </summary>
    public void DismissKeyboard() { }
}
