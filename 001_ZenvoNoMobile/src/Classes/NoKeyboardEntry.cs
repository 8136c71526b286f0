namespace ZenvoNo.Mobile.Classes;

// The entry a hardware (wedge) scanner types into: no soft keyboard on focus, unless the user taps it and AllowKeyboardOnUserTap is set.
public class NoKeyboardEntry : Entry
{
    /// <summary>
    /// Defaults to false, which keeps the keyboard hidden even when the user taps.
    /// </summary>
    public static readonly BindableProperty AllowKeyboardOnUserTapProperty = BindableProperty.Create(nameof(AllowKeyboardOnUserTap), typeof(bool), typeof(NoKeyboardEntry), false);

    public bool AllowKeyboardOnUserTap { get => (bool)GetValue(AllowKeyboardOnUserTapProperty); set => SetValue(AllowKeyboardOnUserTapProperty, value); }
}
