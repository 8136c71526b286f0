/// <summary>
/// Contract for a service that dismisses the on-screen keyboard on request.
/// </summary>
public interface IForceKeyboardDismissalService
{
    void DismissKeyboard();
}
