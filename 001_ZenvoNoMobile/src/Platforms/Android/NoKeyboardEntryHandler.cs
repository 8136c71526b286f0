using Android.Content;
using Android.Graphics;
using AndroidX.AppCompat.Widget;
using Android.Runtime;

using Microsoft.Maui.Handlers;
using ZenvoNo.Mobile.Classes;
using Android.Views;
using Android.Views.InputMethods;
using static Android.Views.View;

namespace ZenvoNo.Mobile.Platforms.Android
{
    /// <summary>
    /// Android handler for NoKeyboardEntry that keeps the field focusable but stops focus from
    /// opening the soft keyboard. The keyboard appears only when the user lifts a finger after
    /// tapping and the entry's AllowKeyboardOnUserTap is set. Both listeners are stored in fields
    /// so that DisconnectHandler can detach the same delegate instances it attached.
    /// </summary>
    public class NoKeyboardEntryHandler : Microsoft.Maui.Handlers.EntryHandler
    {
        private EventHandler<FocusChangeEventArgs> _focusChangeHandler;
        private EventHandler<TouchEventArgs> _touchHandler;

        protected override void ConnectHandler(AppCompatEditText nativeView)
        {
            base.ConnectHandler(nativeView);

            // The cast throws if this handler is mapped to any view other than NoKeyboardEntry.
            var virtualView = (NoKeyboardEntry)VirtualView;

            nativeView.Focusable = true;
            nativeView.FocusableInTouchMode = true;
            nativeView.ShowSoftInputOnFocus = false;

            _focusChangeHandler = (sender, args) =>
            {
                // Each time focus is gained, the flag is set back to false, undoing the tap path's
                // true. A later focus made in code therefore stays keyboard-free. Losing focus
                // hides any keyboard still open.
                if (args.HasFocus)
                    nativeView.ShowSoftInputOnFocus = false;
                else
                {
                    var inputMethodManager = (InputMethodManager)nativeView.Context.GetSystemService(Context.InputMethodService);
                    inputMethodManager?.HideSoftInputFromWindow(nativeView.WindowToken, HideSoftInputFlags.None);
                }
            };

            _touchHandler = (sender, e) =>
            {
                // Leaving the touch unhandled lets the EditText still process it for focus and
                // cursor placement.
                e.Handled = false;
                if (e.Event.Action == MotionEventActions.Up && virtualView.AllowKeyboardOnUserTap)
                {
                    // Posting runs this after the current touch has been processed. Because the
                    // focus handler may reset the flag on RequestFocus, the keyboard is also
                    // requested explicitly with ShowSoftInput.
                    nativeView.Post(() =>
                    {
                        nativeView.ShowSoftInputOnFocus = true;
                        nativeView.RequestFocus();
                        var inputMethodManager = (InputMethodManager)nativeView.Context.GetSystemService(Context.InputMethodService);
                        inputMethodManager?.ShowSoftInput(nativeView, ShowFlags.Forced);
                    });
                }
            };

            nativeView.FocusChange += _focusChangeHandler;
            nativeView.Touch += _touchHandler;
        }

        protected override void DisconnectHandler(AppCompatEditText nativeView)
        {
            base.DisconnectHandler(nativeView);

            // The fields are nulled after detaching, so a repeated disconnect skips the removal.
            if (_focusChangeHandler != null)
            {
                nativeView.FocusChange -= _focusChangeHandler;
                _focusChangeHandler = null;
            }

            if (_touchHandler != null)
            {
                nativeView.Touch -= _touchHandler;
                _touchHandler = null;
            }
        }
    }
}
