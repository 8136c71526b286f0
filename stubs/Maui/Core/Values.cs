// Stands in for MAUI's value types and enums (Thickness, CornerRadius, GridLength, LayoutOptions, Keyboard, Easing, NamedSize, Device ...).
using System.Globalization;

namespace Microsoft.Maui
{
    public struct Thickness : IEquatable<Thickness>
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public static Thickness Zero => new(0);
        public double HorizontalThickness => Left + Right;
        public double VerticalThickness => Top + Bottom;
        public bool IsEmpty => Left == 0 && Top == 0 && Right == 0 && Bottom == 0;
        public static implicit operator Thickness(double uniformSize) => new(uniformSize);
        public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
        public override bool Equals(object obj) => obj is Thickness t && Equals(t);
        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
        public static bool operator ==(Thickness a, Thickness b) => a.Equals(b);
        public static bool operator !=(Thickness a, Thickness b) => !a.Equals(b);
        public override string ToString() => FormattableString.Invariant($"{Left},{Top},{Right},{Bottom}");
    }

    public struct CornerRadius : IEquatable<CornerRadius>
    {
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
        public CornerRadius(double topLeft, double topRight, double bottomLeft, double bottomRight) { TopLeft = topLeft; TopRight = topRight; BottomLeft = bottomLeft; BottomRight = bottomRight; }
        public double TopLeft { get; }
        public double TopRight { get; }
        public double BottomLeft { get; }
        public double BottomRight { get; }
        public static implicit operator CornerRadius(double uniformRadius) => new(uniformRadius);
        public bool Equals(CornerRadius o) => TopLeft == o.TopLeft && TopRight == o.TopRight && BottomLeft == o.BottomLeft && BottomRight == o.BottomRight;
        public override bool Equals(object obj) => obj is CornerRadius c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(TopLeft, TopRight, BottomLeft, BottomRight);
        public static bool operator ==(CornerRadius a, CornerRadius b) => a.Equals(b);
        public static bool operator !=(CornerRadius a, CornerRadius b) => !a.Equals(b);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public readonly struct GridLength : IEquatable<GridLength>
    {
        public static readonly GridLength Auto = new(1, GridUnitType.Auto);
        public static readonly GridLength Star = new(1, GridUnitType.Star);
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public bool IsStar => GridUnitType == GridUnitType.Star;
        public static implicit operator GridLength(double absoluteValue) => new(absoluteValue);
        public bool Equals(GridLength o) => Value == o.Value && GridUnitType == o.GridUnitType;
        public override bool Equals(object obj) => obj is GridLength g && Equals(g);
        public override int GetHashCode() => HashCode.Combine(Value, GridUnitType);
        public override string ToString() => IsAuto ? "Auto" : IsStar ? (Value == 1 ? "*" : FormattableString.Invariant($"{Value}*")) : Value.ToString(CultureInfo.InvariantCulture);
    }

    public enum TextAlignment { Start, Center, End, Justify }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum Aspect { AspectFit, AspectFill, Fill, Center }
    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
    public enum ScrollBarVisibility { Default, Always, Never }
    public enum FlowDirection { MatchParent, LeftToRight, RightToLeft }
    public enum ReturnType { Default, Done, Go, Next, Search, Send }
    public enum ClearButtonVisibility { Never, WhileEditing }
    public enum TextTransform { None, Default, Lowercase, Uppercase }
    [Flags] public enum TextDecorations { None = 0, Underline = 1, Strikethrough = 2 }
    [Flags] public enum KeyboardFlags { None = 0, CapitalizeSentence = 1, Spellcheck = 2, Suggestions = 4, CapitalizeWord = 8, CapitalizeCharacter = 16, CapitalizeNone = 32, All = -1 }

    public class Keyboard
    {
        readonly string name;
        Keyboard(string name) => this.name = name;
        public static Keyboard Plain { get; } = new("Plain");
        public static Keyboard Default { get; } = new("Default");
        public static Keyboard Chat { get; } = new("Chat");
        public static Keyboard Email { get; } = new("Email");
        public static Keyboard Numeric { get; } = new("Numeric");
        public static Keyboard Telephone { get; } = new("Telephone");
        public static Keyboard Text { get; } = new("Text");
        public static Keyboard Url { get; } = new("Url");
        public static Keyboard Date { get; } = new("Date");
        public static Keyboard Time { get; } = new("Time");
        public static Keyboard Password { get; } = new("Password");
        /// <summary>
        /// The flags survive only in the text that ToString returns, for example Custom(Spellcheck,
        /// Suggestions), unlike MAUI, which returns a custom keyboard that keeps them.
        /// </summary>
        public static Keyboard Create(KeyboardFlags flags) => new($"Custom({flags})");
        public override string ToString() => name;
    }

    public class Easing(Func<double, double> easingFunc)
    {
        readonly Func<double, double> f = easingFunc;
        public double Ease(double v) => f(v);
        public static readonly Easing Linear = new(x => x);
        public static readonly Easing SinOut = new(x => Math.Sin(x * Math.PI * 0.5));
        public static readonly Easing SinIn = new(x => 1 - Math.Cos(x * Math.PI * 0.5));
        public static readonly Easing SinInOut = new(x => -Math.Cos(Math.PI * x) / 2 + 0.5);
        public static readonly Easing CubicIn = new(x => x * x * x);
        public static readonly Easing CubicOut = new(x => Math.Pow(x - 1, 3) + 1);
        public static readonly Easing CubicInOut = new(x => x < 0.5 ? Math.Pow(x * 2, 3) / 2 : (Math.Pow((x - 1) * 2, 3) + 2) / 2);
        /// <summary>
        /// BounceOut, BounceIn, SpringIn and SpringOut are plain linear curves in this stub (0.5
        /// eases to 0.5), unlike MAUI, where they bounce or overshoot.
        /// </summary>
        public static readonly Easing BounceOut = new(x => x);
        public static readonly Easing BounceIn = new(x => x);
        public static readonly Easing SpringIn = new(x => x);
        public static readonly Easing SpringOut = new(x => x);
        public static implicit operator Easing(Func<double, double> func) => new(func);
    }
}

namespace Microsoft.Maui.Layouts
{
    [Flags]
    public enum AbsoluteLayoutFlags { None = 0, XProportional = 1, YProportional = 2, WidthProportional = 4, HeightProportional = 8, PositionProportional = 3, SizeProportional = 12, All = -1 }
}

namespace Microsoft.Maui.Controls
{
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    public enum LayoutAlignment { Start, Center, End, Fill }
    public enum StackOrientation { Vertical, Horizontal }
    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }
    public enum SelectionMode { None, Single, Multiple }
    public enum ListViewSelectionMode { None, Single }
    public enum SeparatorVisibility { Default, None }
    public enum ItemsLayoutOrientation { Vertical, Horizontal }
    public enum ScrollToPosition { MakeVisible, Start, Center, End }
    public enum TargetIdiom { Unsupported, Phone, Tablet, Desktop, TV, Watch }
    public enum ToolbarItemOrder { Default, Primary, Secondary }

    public struct LayoutOptions : IEquatable<LayoutOptions>
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new(LayoutAlignment.Fill, true);
        public bool Equals(LayoutOptions o) => Alignment == o.Alignment && Expands == o.Expands;
        public override bool Equals(object obj) => obj is LayoutOptions l && Equals(l);
        public override int GetHashCode() => HashCode.Combine(Alignment, Expands);
        public override string ToString() => Alignment + (Expands ? "AndExpand" : "");
    }

    public static class Device
    {
        public const string iOS = "iOS", Android = "Android", WinUI = "WinUI", macOS = "macOS", MacCatalyst = "MacCatalyst", Tizen = "Tizen";
        /// <summary>
        /// RuntimePlatform is always Android and Idiom always Phone in this stub, whatever machine
        /// runs it, unlike MAUI, which reports the actual device.
        /// </summary>
        public static string RuntimePlatform => Android;
        public static TargetIdiom Idiom => TargetIdiom.Phone;
        public static bool IsInvokeRequired => !ApplicationModel.MainThread.IsMainThread;

        /// <summary>
        /// Sizes come from a fixed table, and the element type is ignored, as is useOldSizes below,
        /// unlike MAUI, where named sizes depend on the platform and the element.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22, NamedSize.Body => 16,
            NamedSize.Header => 14, NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Caption => 12, _ => 14,
        };

        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());
        public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => GetNamedSize(size, targetElementType);
        public static void BeginInvokeOnMainThread(Action action) => ApplicationModel.MainThread.BeginInvokeOnMainThread(action);
        public static Task InvokeOnMainThreadAsync(Action action) => ApplicationModel.MainThread.InvokeOnMainThreadAsync(action);
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) => ApplicationModel.MainThread.InvokeOnMainThreadAsync(func);
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => ApplicationModel.MainThread.InvokeOnMainThreadAsync(funcTask);
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => ApplicationModel.MainThread.InvokeOnMainThreadAsync(funcTask);

        [Obsolete("Use Launcher.OpenAsync.")]
        public static void OpenUri(Uri uri) => ApplicationModel.Launcher.OpenAsync(uri);

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var t = Dispatching.Dispatcher.GetForCurrentThread().CreateTimer();
            t.Interval = interval;
            t.Tick += (s, e) => { if (!callback()) t.Stop(); };
            t.Start();
        }
    }
}
