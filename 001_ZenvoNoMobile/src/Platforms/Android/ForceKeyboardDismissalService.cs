/*
 * Hides the Android soft keyboard. It asks the current activity, or the application context if
 * there is none, for the input method service, then hides input for that activity's window.
 */
namespace ZenvoNo.Mobile.Platforms.Android
{
    public class ForceKeyboardDismissalService : IForceKeyboardDismissalService
    {
        public void DismissKeyboard()
        {
            // Get the current Android Context
            var context = (global::Android.Content.Context)Microsoft.Maui.ApplicationModel.Platform.CurrentActivity ?? global::Android.App.Application.Context;
            // The window token is read only from the current activity. Without one, nothing is
            // hidden and the call returns quietly.
            var inputMethodManager = context?.GetSystemService(global::Android.Content.Context.InputMethodService) as global::Android.Views.InputMethods.InputMethodManager;

            // Get the token of the current window
            var windowToken = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity?.Window?.DecorView?.WindowToken;

            // Hide the keyboard
            if (inputMethodManager != null && windowToken != null)
            {
                inputMethodManager.HideSoftInputFromWindow(windowToken, global::Android.Views.InputMethods.HideSoftInputFlags.None);
            }
        }
    }
}
