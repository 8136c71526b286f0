// Stands in for MAUI's simple controls (Label, Button, ImageButton, Entry, Editor, SearchBar, Image, Switch, CheckBox, RadioButton, pickers ...).
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls;

static class Bp
{
    public static BindableProperty Of<T>(string name, Type owner, object def = null, BindingMode mode = BindingMode.OneWay, BindingPropertyChangedDelegate changed = null)
        => BindableProperty.Create(name, typeof(T), owner, def, mode, propertyChanged: changed);
}

public enum TextType { Text, Html }

[ContentProperty(nameof(Text))]
public class Label : View
{
    public static readonly BindableProperty TextProperty = Bp.Of<string>(nameof(Text), typeof(Label));
    public static readonly BindableProperty FormattedTextProperty = Bp.Of<FormattedString>(nameof(FormattedText), typeof(Label),
        changed: (b, o, n) => { if (o is Element e) e.Parent = null; if (n is Element f) f.Parent = (Element)b; });
    public static readonly BindableProperty TextColorProperty = Bp.Of<Color>(nameof(TextColor), typeof(Label));
    public static readonly BindableProperty FontSizeProperty = Bp.Of<double>(nameof(FontSize), typeof(Label), 14.0);
    public static readonly BindableProperty FontAttributesProperty = Bp.Of<FontAttributes>(nameof(FontAttributes), typeof(Label));
    public static readonly BindableProperty FontFamilyProperty = Bp.Of<string>(nameof(FontFamily), typeof(Label));
    public static readonly BindableProperty HorizontalTextAlignmentProperty = Bp.Of<TextAlignment>(nameof(HorizontalTextAlignment), typeof(Label));
    public static readonly BindableProperty VerticalTextAlignmentProperty = Bp.Of<TextAlignment>(nameof(VerticalTextAlignment), typeof(Label));
    public static readonly BindableProperty LineBreakModeProperty = Bp.Of<LineBreakMode>(nameof(LineBreakMode), typeof(Label), LineBreakMode.WordWrap);
    public static readonly BindableProperty MaxLinesProperty = Bp.Of<int>(nameof(MaxLines), typeof(Label), -1);
    public static readonly BindableProperty PaddingProperty = Bp.Of<Thickness>(nameof(Padding), typeof(Label));
    public static readonly BindableProperty TextTransformProperty = Bp.Of<TextTransform>(nameof(TextTransform), typeof(Label));
    public static readonly BindableProperty TextDecorationsProperty = Bp.Of<TextDecorations>(nameof(TextDecorations), typeof(Label));
    public static readonly BindableProperty LineHeightProperty = Bp.Of<double>(nameof(LineHeight), typeof(Label), -1.0);
    public static readonly BindableProperty CharacterSpacingProperty = Bp.Of<double>(nameof(CharacterSpacing), typeof(Label));
    public static readonly BindableProperty TextTypeProperty = Bp.Of<TextType>(nameof(TextType), typeof(Label));

    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
    public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
    public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
    public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
    public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
    public int MaxLines { get => (int)GetValue(MaxLinesProperty); set => SetValue(MaxLinesProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public TextTransform TextTransform { get => (TextTransform)GetValue(TextTransformProperty); set => SetValue(TextTransformProperty, value); }
    public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
    public double LineHeight { get => (double)GetValue(LineHeightProperty); set => SetValue(LineHeightProperty, value); }
    public double CharacterSpacing { get => (double)GetValue(CharacterSpacingProperty); set => SetValue(CharacterSpacingProperty, value); }
    public TextType TextType { get => (TextType)GetValue(TextTypeProperty); set => SetValue(TextTypeProperty, value); }
}

[ContentProperty(nameof(Text))]
public class Span : Element
{
    public static readonly BindableProperty TextProperty = Bp.Of<string>(nameof(Text), typeof(Span), "");
    public static readonly BindableProperty TextColorProperty = Bp.Of<Color>(nameof(TextColor), typeof(Span));
    public static readonly BindableProperty BackgroundColorProperty = Bp.Of<Color>(nameof(BackgroundColor), typeof(Span));
    public static readonly BindableProperty FontSizeProperty = Bp.Of<double>(nameof(FontSize), typeof(Span), 14.0);
    public static readonly BindableProperty FontAttributesProperty = Bp.Of<FontAttributes>(nameof(FontAttributes), typeof(Span));
    public static readonly BindableProperty FontFamilyProperty = Bp.Of<string>(nameof(FontFamily), typeof(Span));
    public static readonly BindableProperty TextDecorationsProperty = Bp.Of<TextDecorations>(nameof(TextDecorations), typeof(Span));
    public static readonly BindableProperty StyleProperty = Bp.Of<Style>(nameof(Style), typeof(Span));
    IList<IGestureRecognizer> gestures;

    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
    public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
    public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
    public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
    public IList<IGestureRecognizer> GestureRecognizers => gestures ??= new ElementCollection<IGestureRecognizer>(this);
}

[ContentProperty(nameof(Spans))]
public class FormattedString : Element
{
    IList<Span> spans;
    public IList<Span> Spans => spans ??= new ElementCollection<Span>(this);
    public static implicit operator FormattedString(string text) => new() { Spans = { new Span { Text = text } } };
    public static explicit operator string(FormattedString formatted) => formatted.ToString();
    public override string ToString() => string.Concat(Spans.Select(s => s.Text));
}

public class Button : View
{
    public static readonly BindableProperty TextProperty = Bp.Of<string>(nameof(Text), typeof(Button));
    public static readonly BindableProperty TextColorProperty = Bp.Of<Color>(nameof(TextColor), typeof(Button));
    public static readonly BindableProperty FontSizeProperty = Bp.Of<double>(nameof(FontSize), typeof(Button), 14.0);
    public static readonly BindableProperty FontAttributesProperty = Bp.Of<FontAttributes>(nameof(FontAttributes), typeof(Button));
    public static readonly BindableProperty FontFamilyProperty = Bp.Of<string>(nameof(FontFamily), typeof(Button));
    public static readonly BindableProperty CornerRadiusProperty = Bp.Of<int>(nameof(CornerRadius), typeof(Button), -1);
    public static readonly BindableProperty BorderColorProperty = Bp.Of<Color>(nameof(BorderColor), typeof(Button));
    public static readonly BindableProperty BorderWidthProperty = Bp.Of<double>(nameof(BorderWidth), typeof(Button), -1.0);
    public static readonly BindableProperty ImageSourceProperty = Bp.Of<ImageSource>(nameof(ImageSource), typeof(Button));
    public static readonly BindableProperty PaddingProperty = Bp.Of<Thickness>(nameof(Padding), typeof(Button));
    public static readonly BindableProperty CommandProperty = Bp.Of<ICommand>(nameof(Command), typeof(Button), changed: (b, o, n) => ((Button)b).CommandChanged(o, n));
    public static readonly BindableProperty CommandParameterProperty = Bp.Of<object>(nameof(CommandParameter), typeof(Button), changed: (b, o, n) => ((Button)b).CommandChanged(null, null));
    public static readonly BindableProperty ContentLayoutProperty = Bp.Of<ButtonContentLayout>(nameof(ContentLayout), typeof(Button), new ButtonContentLayout(ButtonContentLayout.ImagePosition.Left, 10));
    public static readonly BindableProperty TextTransformProperty = Bp.Of<TextTransform>(nameof(TextTransform), typeof(Button));
    public static readonly BindableProperty LineBreakModeProperty = Bp.Of<LineBreakMode>(nameof(LineBreakMode), typeof(Button));
    public static readonly BindableProperty CharacterSpacingProperty = Bp.Of<double>(nameof(CharacterSpacing), typeof(Button));

    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
    public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
    public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
    public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    public ButtonContentLayout ContentLayout { get => (ButtonContentLayout)GetValue(ContentLayoutProperty); set => SetValue(ContentLayoutProperty, value); }
    public TextTransform TextTransform { get => (TextTransform)GetValue(TextTransformProperty); set => SetValue(TextTransformProperty, value); }
    public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
    public double CharacterSpacing { get => (double)GetValue(CharacterSpacingProperty); set => SetValue(CharacterSpacingProperty, value); }
    protected override bool IsEnabledCore => Command?.CanExecute(CommandParameter) ?? true;

    public event EventHandler Clicked, Pressed, Released;

    // A tap: the command runs, then Clicked fires (nothing happens while the button is disabled).
    public void SendClicked()
    {
        if (!IsEnabled) return;
        Command?.Execute(CommandParameter);
        Clicked?.Invoke(this, EventArgs.Empty);
    }

    public void SendPressed() { if (IsEnabled) Pressed?.Invoke(this, EventArgs.Empty); }
    public void SendReleased() { if (IsEnabled) Released?.Invoke(this, EventArgs.Empty); }

    public sealed class ButtonContentLayout(ButtonContentLayout.ImagePosition position, double spacing)
    {
        public enum ImagePosition { Left, Top, Right, Bottom }
        public ImagePosition Position { get; } = position;
        public double Spacing { get; } = spacing;
    }
}

public class ImageButton : View
{
    public static readonly BindableProperty SourceProperty = Bp.Of<ImageSource>(nameof(Source), typeof(ImageButton));
    public static readonly BindableProperty AspectProperty = Bp.Of<Aspect>(nameof(Aspect), typeof(ImageButton));
    public static readonly BindableProperty CornerRadiusProperty = Bp.Of<int>(nameof(CornerRadius), typeof(ImageButton));
    public static readonly BindableProperty BorderColorProperty = Bp.Of<Color>(nameof(BorderColor), typeof(ImageButton));
    public static readonly BindableProperty BorderWidthProperty = Bp.Of<double>(nameof(BorderWidth), typeof(ImageButton), -1.0);
    public static readonly BindableProperty PaddingProperty = Bp.Of<Thickness>(nameof(Padding), typeof(ImageButton));
    public static readonly BindableProperty CommandProperty = Bp.Of<ICommand>(nameof(Command), typeof(ImageButton), changed: (b, o, n) => ((ImageButton)b).CommandChanged(o, n));
    public static readonly BindableProperty CommandParameterProperty = Bp.Of<object>(nameof(CommandParameter), typeof(ImageButton));

    public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
    public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    protected override bool IsEnabledCore => Command?.CanExecute(CommandParameter) ?? true;

    public event EventHandler Clicked, Pressed, Released;

    public void SendClicked()
    {
        if (!IsEnabled) return;
        Command?.Execute(CommandParameter);
        Clicked?.Invoke(this, EventArgs.Empty);
    }

    public void SendPressed() { if (IsEnabled) Pressed?.Invoke(this, EventArgs.Empty); }
    public void SendReleased() { if (IsEnabled) Released?.Invoke(this, EventArgs.Empty); }
}

public class TextChangedEventArgs(string oldTextValue, string newTextValue) : EventArgs
{
    public string OldTextValue { get; } = oldTextValue;
    public string NewTextValue { get; } = newTextValue;
}

public class InputView : View
{
    public static readonly BindableProperty TextProperty = Bp.Of<string>(nameof(Text), typeof(InputView), null, BindingMode.TwoWay,
        (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
    public static readonly BindableProperty PlaceholderProperty = Bp.Of<string>(nameof(Placeholder), typeof(InputView));
    public static readonly BindableProperty PlaceholderColorProperty = Bp.Of<Color>(nameof(PlaceholderColor), typeof(InputView));
    public static readonly BindableProperty TextColorProperty = Bp.Of<Color>(nameof(TextColor), typeof(InputView));
    public static readonly BindableProperty FontSizeProperty = Bp.Of<double>(nameof(FontSize), typeof(InputView), 14.0);
    public static readonly BindableProperty FontAttributesProperty = Bp.Of<FontAttributes>(nameof(FontAttributes), typeof(InputView));
    public static readonly BindableProperty FontFamilyProperty = Bp.Of<string>(nameof(FontFamily), typeof(InputView));
    public static readonly BindableProperty IsReadOnlyProperty = Bp.Of<bool>(nameof(IsReadOnly), typeof(InputView));
    public static readonly BindableProperty MaxLengthProperty = Bp.Of<int>(nameof(MaxLength), typeof(InputView), int.MaxValue);
    public static readonly BindableProperty KeyboardProperty = Bp.Of<Keyboard>(nameof(Keyboard), typeof(InputView), Keyboard.Default);
    public static readonly BindableProperty IsSpellCheckEnabledProperty = Bp.Of<bool>(nameof(IsSpellCheckEnabled), typeof(InputView), true);
    public static readonly BindableProperty IsTextPredictionEnabledProperty = Bp.Of<bool>(nameof(IsTextPredictionEnabled), typeof(InputView), true);
    public static readonly BindableProperty TextTransformProperty = Bp.Of<TextTransform>(nameof(TextTransform), typeof(InputView));
    public static readonly BindableProperty CursorPositionProperty = Bp.Of<int>(nameof(CursorPosition), typeof(InputView));
    public static readonly BindableProperty SelectionLengthProperty = Bp.Of<int>(nameof(SelectionLength), typeof(InputView));
    public static readonly BindableProperty CharacterSpacingProperty = Bp.Of<double>(nameof(CharacterSpacing), typeof(InputView));

    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
    public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
    public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
    public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
    public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
    public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
    public bool IsSpellCheckEnabled { get => (bool)GetValue(IsSpellCheckEnabledProperty); set => SetValue(IsSpellCheckEnabledProperty, value); }
    public bool IsTextPredictionEnabled { get => (bool)GetValue(IsTextPredictionEnabledProperty); set => SetValue(IsTextPredictionEnabledProperty, value); }
    public TextTransform TextTransform { get => (TextTransform)GetValue(TextTransformProperty); set => SetValue(TextTransformProperty, value); }
    public int CursorPosition { get => (int)GetValue(CursorPositionProperty); set => SetValue(CursorPositionProperty, value); }
    public int SelectionLength { get => (int)GetValue(SelectionLengthProperty); set => SetValue(SelectionLengthProperty, value); }
    public double CharacterSpacing { get => (double)GetValue(CharacterSpacingProperty); set => SetValue(CharacterSpacingProperty, value); }

    public event EventHandler<TextChangedEventArgs> TextChanged;
}

public class Entry : InputView
{
    public static readonly BindableProperty IsPasswordProperty = Bp.Of<bool>(nameof(IsPassword), typeof(Entry));
    public static readonly BindableProperty HorizontalTextAlignmentProperty = Bp.Of<TextAlignment>(nameof(HorizontalTextAlignment), typeof(Entry));
    public static readonly BindableProperty VerticalTextAlignmentProperty = Bp.Of<TextAlignment>(nameof(VerticalTextAlignment), typeof(Entry), TextAlignment.Center);
    public static readonly BindableProperty ReturnTypeProperty = Bp.Of<ReturnType>(nameof(ReturnType), typeof(Entry));
    public static readonly BindableProperty ReturnCommandProperty = Bp.Of<ICommand>(nameof(ReturnCommand), typeof(Entry));
    public static readonly BindableProperty ReturnCommandParameterProperty = Bp.Of<object>(nameof(ReturnCommandParameter), typeof(Entry));
    public static readonly BindableProperty ClearButtonVisibilityProperty = Bp.Of<ClearButtonVisibility>(nameof(ClearButtonVisibility), typeof(Entry));

    public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
    public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
    public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
    public ReturnType ReturnType { get => (ReturnType)GetValue(ReturnTypeProperty); set => SetValue(ReturnTypeProperty, value); }
    public ICommand ReturnCommand { get => (ICommand)GetValue(ReturnCommandProperty); set => SetValue(ReturnCommandProperty, value); }
    public object ReturnCommandParameter { get => GetValue(ReturnCommandParameterProperty); set => SetValue(ReturnCommandParameterProperty, value); }
    public ClearButtonVisibility ClearButtonVisibility { get => (ClearButtonVisibility)GetValue(ClearButtonVisibilityProperty); set => SetValue(ClearButtonVisibilityProperty, value); }

    public event EventHandler Completed;

    // The keyboard's return key.
    public void SendCompleted()
    {
        if (!IsEnabled) return;
        Completed?.Invoke(this, EventArgs.Empty);
        if (ReturnCommand?.CanExecute(ReturnCommandParameter) == true) ReturnCommand.Execute(ReturnCommandParameter);
    }
}

public class Editor : InputView
{
    public static readonly BindableProperty AutoSizeProperty = Bp.Of<EditorAutoSizeOption>(nameof(AutoSize), typeof(Editor));
    public EditorAutoSizeOption AutoSize { get => (EditorAutoSizeOption)GetValue(AutoSizeProperty); set => SetValue(AutoSizeProperty, value); }
    public event EventHandler Completed;
    public void SendCompleted() { if (IsEnabled) Completed?.Invoke(this, EventArgs.Empty); }
}

public enum EditorAutoSizeOption { Disabled, TextChanges }

public class SearchBar : InputView
{
    public static readonly BindableProperty SearchCommandProperty = Bp.Of<ICommand>(nameof(SearchCommand), typeof(SearchBar));
    public static readonly BindableProperty SearchCommandParameterProperty = Bp.Of<object>(nameof(SearchCommandParameter), typeof(SearchBar));
    public static readonly BindableProperty CancelButtonColorProperty = Bp.Of<Color>(nameof(CancelButtonColor), typeof(SearchBar));
    public static readonly BindableProperty HorizontalTextAlignmentProperty = Bp.Of<TextAlignment>(nameof(HorizontalTextAlignment), typeof(SearchBar));
    public static readonly BindableProperty VerticalTextAlignmentProperty = Bp.Of<TextAlignment>(nameof(VerticalTextAlignment), typeof(SearchBar), TextAlignment.Center);

    public ICommand SearchCommand { get => (ICommand)GetValue(SearchCommandProperty); set => SetValue(SearchCommandProperty, value); }
    public object SearchCommandParameter { get => GetValue(SearchCommandParameterProperty); set => SetValue(SearchCommandParameterProperty, value); }
    public Color CancelButtonColor { get => (Color)GetValue(CancelButtonColorProperty); set => SetValue(CancelButtonColorProperty, value); }
    public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
    public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }

    public event EventHandler SearchButtonPressed;

    public void OnSearchButtonPressed()
    {
        if (!IsEnabled) return;
        if (SearchCommand?.CanExecute(SearchCommandParameter) == true) SearchCommand.Execute(SearchCommandParameter);
        SearchButtonPressed?.Invoke(this, EventArgs.Empty);
    }

    public void SendCompleted() => OnSearchButtonPressed();
}

public class Image : View
{
    public static readonly BindableProperty SourceProperty = Bp.Of<ImageSource>(nameof(Source), typeof(Image));
    public static readonly BindableProperty AspectProperty = Bp.Of<Aspect>(nameof(Aspect), typeof(Image));
    public static readonly BindableProperty IsOpaqueProperty = Bp.Of<bool>(nameof(IsOpaque), typeof(Image));
    public static readonly BindableProperty IsAnimationPlayingProperty = Bp.Of<bool>(nameof(IsAnimationPlaying), typeof(Image));

    public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
    public bool IsOpaque { get => (bool)GetValue(IsOpaqueProperty); set => SetValue(IsOpaqueProperty, value); }
    public bool IsAnimationPlaying { get => (bool)GetValue(IsAnimationPlayingProperty); set => SetValue(IsAnimationPlayingProperty, value); }
    /// <summary>
    /// Always false in this stub; in MAUI it is true while the source is still loading.
    /// </summary>
    public bool IsLoading => false;
}

public class ActivityIndicator : View
{
    public static readonly BindableProperty IsRunningProperty = Bp.Of<bool>(nameof(IsRunning), typeof(ActivityIndicator));
    public static readonly BindableProperty ColorProperty = Bp.Of<Color>(nameof(Color), typeof(ActivityIndicator));
    public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
    public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
}

public class ProgressBar : View
{
    public static readonly BindableProperty ProgressProperty = Bp.Of<double>(nameof(Progress), typeof(ProgressBar));
    public static readonly BindableProperty ProgressColorProperty = Bp.Of<Color>(nameof(ProgressColor), typeof(ProgressBar));
    public double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }
    public Color ProgressColor { get => (Color)GetValue(ProgressColorProperty); set => SetValue(ProgressColorProperty, value); }
    /// <summary>
    /// Sets Progress at once and ignores length and easing; MAUI animates the bar to the value over
    /// length milliseconds.
    /// </summary>
    public Task<bool> ProgressTo(double value, uint length, Easing easing) { Progress = value; return Task.FromResult(true); }
}

public class BoxView : View
{
    public static readonly BindableProperty ColorProperty = Bp.Of<Color>(nameof(Color), typeof(BoxView));
    public static readonly BindableProperty CornerRadiusProperty = Bp.Of<CornerRadius>(nameof(CornerRadius), typeof(BoxView));
    public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
}

public class ToggledEventArgs(bool value) : EventArgs
{
    public bool Value { get; } = value;
}

public class CheckedChangedEventArgs(bool value) : EventArgs
{
    public bool Value { get; } = value;
}

public class Switch : View
{
    public static readonly BindableProperty IsToggledProperty = Bp.Of<bool>(nameof(IsToggled), typeof(Switch), false, BindingMode.TwoWay,
        (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));
    public static readonly BindableProperty OnColorProperty = Bp.Of<Color>(nameof(OnColor), typeof(Switch));
    public static readonly BindableProperty ThumbColorProperty = Bp.Of<Color>(nameof(ThumbColor), typeof(Switch));
    public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
    public Color OnColor { get => (Color)GetValue(OnColorProperty); set => SetValue(OnColorProperty, value); }
    public Color ThumbColor { get => (Color)GetValue(ThumbColorProperty); set => SetValue(ThumbColorProperty, value); }
    public event EventHandler<ToggledEventArgs> Toggled;
}

public class CheckBox : View
{
    public static readonly BindableProperty IsCheckedProperty = Bp.Of<bool>(nameof(IsChecked), typeof(CheckBox), false, BindingMode.TwoWay,
        (b, o, n) => ((CheckBox)b).CheckedChanged?.Invoke(b, new CheckedChangedEventArgs((bool)n)));
    public static readonly BindableProperty ColorProperty = Bp.Of<Color>(nameof(Color), typeof(CheckBox));
    public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
    public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
}

[ContentProperty(nameof(Content))]
public class RadioButton : View
{
    public static readonly BindableProperty ContentProperty = Bp.Of<object>(nameof(Content), typeof(RadioButton));
    public static readonly BindableProperty ValueProperty = Bp.Of<object>(nameof(Value), typeof(RadioButton));
    public static readonly BindableProperty GroupNameProperty = Bp.Of<string>(nameof(GroupName), typeof(RadioButton));
    public static readonly BindableProperty TextColorProperty = Bp.Of<Color>(nameof(TextColor), typeof(RadioButton));
    public static readonly BindableProperty FontSizeProperty = Bp.Of<double>(nameof(FontSize), typeof(RadioButton), 14.0);
    public static readonly BindableProperty IsCheckedProperty = Bp.Of<bool>(nameof(IsChecked), typeof(RadioButton), false, BindingMode.TwoWay,
        (b, o, n) => ((RadioButton)b).Checked((bool)n));

    public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    public string GroupName { get => (string)GetValue(GroupNameProperty); set => SetValue(GroupNameProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
    public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

    void Checked(bool on)
    {
        if (on && Parent != null)
            foreach (var other in Parent.LogicalChildren.OfType<RadioButton>())
                if (other != this && other.GroupName == GroupName) other.IsChecked = false;
        CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(on));
    }
}

public class DateChangedEventArgs(DateTime oldDate, DateTime newDate) : EventArgs
{
    public DateTime OldDate { get; } = oldDate;
    public DateTime NewDate { get; } = newDate;
}

public class DatePicker : View
{
    public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(DatePicker), null, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((DatePicker)b).DateSelected?.Invoke(b, new DateChangedEventArgs((DateTime)o, (DateTime)n)),
        coerceValue: (b, v) => Clamp((DatePicker)b, ((DateTime)v).Date),
        defaultValueCreator: _ => DateTime.Today);
    // A new minimum or maximum moves a date outside it onto it.
    public static readonly BindableProperty MinimumDateProperty = BindableProperty.Create(nameof(MinimumDate), typeof(DateTime), typeof(DatePicker), new DateTime(1900, 1, 1),
        coerceValue: (b, v) => ((DateTime)v).Date is var d && ((DatePicker)b).Date < d ? ((DatePicker)b).Date = d : d);
    public static readonly BindableProperty MaximumDateProperty = BindableProperty.Create(nameof(MaximumDate), typeof(DateTime), typeof(DatePicker), new DateTime(2100, 12, 31),
        coerceValue: (b, v) => ((DateTime)v).Date is var d && ((DatePicker)b).Date > d ? ((DatePicker)b).Date = d : d);
    public static readonly BindableProperty FormatProperty = Bp.Of<string>(nameof(Format), typeof(DatePicker), "d");
    public static readonly BindableProperty TextColorProperty = Bp.Of<Color>(nameof(TextColor), typeof(DatePicker));
    public static readonly BindableProperty FontSizeProperty = Bp.Of<double>(nameof(FontSize), typeof(DatePicker), 14.0);

    public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
    public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
    public DateTime MaximumDate { get => (DateTime)GetValue(MaximumDateProperty); set => SetValue(MaximumDateProperty, value); }
    public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public event EventHandler<DateChangedEventArgs> DateSelected;
    static DateTime Clamp(DatePicker p, DateTime d) => d > p.MaximumDate ? p.MaximumDate : d < p.MinimumDate ? p.MinimumDate : d;
}

public class TimePicker : View
{
    /// <summary>
    /// This stub does not validate the value; MAUI rejects a negative time or one of 24 hours or
    /// more with an exception.
    /// </summary>
    public static readonly BindableProperty TimeProperty = Bp.Of<TimeSpan>(nameof(Time), typeof(TimePicker), TimeSpan.Zero, BindingMode.TwoWay);
    public static readonly BindableProperty FormatProperty = Bp.Of<string>(nameof(Format), typeof(TimePicker), "t");
    public TimeSpan Time { get => (TimeSpan)GetValue(TimeProperty); set => SetValue(TimeProperty, value); }
    public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
}

public class Picker : View
{
    public static readonly BindableProperty TitleProperty = Bp.Of<string>(nameof(Title), typeof(Picker));
    public static readonly BindableProperty TitleColorProperty = Bp.Of<Color>(nameof(TitleColor), typeof(Picker));
    public static readonly BindableProperty TextColorProperty = Bp.Of<Color>(nameof(TextColor), typeof(Picker));
    public static readonly BindableProperty FontSizeProperty = Bp.Of<double>(nameof(FontSize), typeof(Picker), 14.0);
    public static readonly BindableProperty FontAttributesProperty = Bp.Of<FontAttributes>(nameof(FontAttributes), typeof(Picker));
    public static readonly BindableProperty FontFamilyProperty = Bp.Of<string>(nameof(FontFamily), typeof(Picker));
    public static readonly BindableProperty HorizontalTextAlignmentProperty = Bp.Of<TextAlignment>(nameof(HorizontalTextAlignment), typeof(Picker));
    public static readonly BindableProperty ItemsSourceProperty = Bp.Of<IList>(nameof(ItemsSource), typeof(Picker), changed: (b, o, n) => ((Picker)b).SourceChanged((IList)o, (IList)n));
    public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(Picker), -1, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((Picker)b).IndexChanged(), coerceValue: (b, v) => ((Picker)b).Clamp((int)v));
    public static readonly BindableProperty SelectedItemProperty = Bp.Of<object>(nameof(SelectedItem), typeof(Picker), null, BindingMode.TwoWay, (b, o, n) => ((Picker)b).ItemChanged(n));

    readonly List<string> items = new();
    BindingBase display;

    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public Color TitleColor { get => (Color)GetValue(TitleColorProperty); set => SetValue(TitleColorProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
    public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
    public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
    public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
    public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

    // The texts shown for the items (ItemsSource through ItemDisplayBinding, else the strings added here).
    public IList<string> Items => items;

    public BindingBase ItemDisplayBinding { get => display; set { display = value; SourceChanged(null, ItemsSource); } }
    public event EventHandler SelectedIndexChanged;

    int Clamp(int i) => Math.Clamp(i, -1, Count - 1);
    int Count => ItemsSource?.Count ?? items.Count;
    object ItemAt(int i) => i < 0 || i >= Count ? null : ItemsSource != null ? ItemsSource[i] : items[i];

    string Display(object item)
    {
        if (item == null) return "";
        // Only the Path of a Binding is read here, so its Converter and StringFormat, which MAUI
        // applies to the displayed text, are ignored.
        if (display is Binding b && BindingPath.TryGet(item, BindingPath.Parse(b.Path), BindingPath.Parse(b.Path).Length, null, out var v)) return v?.ToString() ?? "";
        return item.ToString();
    }

    void SourceChanged(IList old, IList now)
    {
        if (old is INotifyCollectionChanged o) o.CollectionChanged -= OnCollectionChanged;
        if (now is INotifyCollectionChanged n) n.CollectionChanged += OnCollectionChanged;
        OnCollectionChanged(null, null);
    }

    void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (ItemsSource == null) return;
        items.Clear();
        foreach (var i in ItemsSource) items.Add(Display(i));
        int index = SelectedItem == null ? -1 : ItemsSource.IndexOf(SelectedItem);
        SetValueFromRenderer(SelectedIndexProperty, index);
    }

    void IndexChanged()
    {
        SetValueFromRenderer(SelectedItemProperty, ItemAt(SelectedIndex));
        SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
    }

    void ItemChanged(object item)
    {
        var index = ItemsSource != null ? ItemsSource.IndexOf(item) : items.IndexOf(item as string);
        if (index != SelectedIndex) SetValueFromRenderer(SelectedIndexProperty, index);
    }
}

public abstract class WebViewSource : BindableObject
{
    public static implicit operator WebViewSource(string url) => new UrlWebViewSource { Url = url };
    public static implicit operator WebViewSource(Uri url) => new UrlWebViewSource { Url = url?.AbsoluteUri };
}

public class UrlWebViewSource : WebViewSource
{
    public string Url { get; set; }
    public override string ToString() => Url;
}

public class HtmlWebViewSource : WebViewSource
{
    public string Html { get; set; }
    public string BaseUrl { get; set; }
    public override string ToString() => Html;
}

public class WebView : View
{
    public static readonly BindableProperty SourceProperty = Bp.Of<WebViewSource>(nameof(Source), typeof(WebView));
    public WebViewSource Source { get => (WebViewSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    /// <summary>
    /// Runs nothing and always gives null; MAUI runs the script in the page and returns its result
    /// as a string.
    /// </summary>
    public Task<string> EvaluateJavaScriptAsync(string script) => Task.FromResult<string>(null);
}
