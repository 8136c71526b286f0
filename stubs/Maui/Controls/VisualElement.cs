// Stands in for MAUI's VisualElement, View, gesture recognizers, Command and the view animation extensions (no layout, no drawing).
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls;

public class FocusEventArgs(VisualElement visualElement, bool isFocused) : EventArgs
{
    public VisualElement VisualElement { get; } = visualElement;
    public bool IsFocused { get; } = isFocused;
}

public class VisualElement : NavigableElement, IView, IResourcesProvider, IAnimatable
{
    public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
    public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
    public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1.0);
    public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement));
    public static readonly BindableProperty BackgroundProperty = BindableProperty.Create(nameof(Background), typeof(Brush), typeof(VisualElement));
    public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1.0);
    public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1.0);
    public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create(nameof(MinimumWidthRequest), typeof(double), typeof(VisualElement), -1.0);
    public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double), typeof(VisualElement), -1.0);
    public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1.0);
    public static readonly BindableProperty ScaleXProperty = BindableProperty.Create(nameof(ScaleX), typeof(double), typeof(VisualElement), 1.0);
    public static readonly BindableProperty ScaleYProperty = BindableProperty.Create(nameof(ScaleY), typeof(double), typeof(VisualElement), 1.0);
    public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement), 0.0);
    public static readonly BindableProperty TranslationXProperty = BindableProperty.Create(nameof(TranslationX), typeof(double), typeof(VisualElement), 0.0);
    public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0.0);
    public static readonly BindableProperty AnchorXProperty = BindableProperty.Create(nameof(AnchorX), typeof(double), typeof(VisualElement), 0.5);
    public static readonly BindableProperty AnchorYProperty = BindableProperty.Create(nameof(AnchorY), typeof(double), typeof(VisualElement), 0.5);
    public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
    public static readonly BindableProperty ZIndexProperty = BindableProperty.Create(nameof(ZIndex), typeof(int), typeof(VisualElement), 0);
    public static readonly BindableProperty FlowDirectionProperty = BindableProperty.Create(nameof(FlowDirection), typeof(FlowDirection), typeof(VisualElement), FlowDirection.MatchParent);
    public static readonly BindableProperty IsFocusedProperty = BindableProperty.Create(nameof(IsFocused), typeof(bool), typeof(VisualElement), false);

    static VisualElement focused;
    ResourceDictionary resources;
    IList<Behavior> behaviors;
    IList<TriggerBase> triggers;

    public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }

    // Off when set off, when a bound command can't execute, or when a parent is off.
    public bool IsEnabled
    {
        get => (bool)GetValue(IsEnabledProperty) && IsEnabledCore && (Parent as VisualElement)?.IsEnabled != false;
        set => SetValue(IsEnabledProperty, value);
    }

    protected virtual bool IsEnabledCore => true;
    public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
    public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
    public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
    public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
    public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
    public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
    public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
    public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
    public double ScaleX { get => (double)GetValue(ScaleXProperty); set => SetValue(ScaleXProperty, value); }
    public double ScaleY { get => (double)GetValue(ScaleYProperty); set => SetValue(ScaleYProperty, value); }
    public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
    public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
    public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
    public double AnchorX { get => (double)GetValue(AnchorXProperty); set => SetValue(AnchorXProperty, value); }
    public double AnchorY { get => (double)GetValue(AnchorYProperty); set => SetValue(AnchorYProperty, value); }
    public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
    public int ZIndex { get => (int)GetValue(ZIndexProperty); set => SetValue(ZIndexProperty, value); }
    public FlowDirection FlowDirection { get => (FlowDirection)GetValue(FlowDirectionProperty); set => SetValue(FlowDirectionProperty, value); }
    public bool IsFocused => (bool)GetValue(IsFocusedProperty);
    /// <summary>
    /// Width and Height only echo the size requests (-1 when unset) and X and Y stay 0 in this
    /// stub; in MAUI these values come from layout.
    /// </summary>
    public double Width => WidthRequest;
    public double Height => HeightRequest;
    public double X => 0;
    public double Y => 0;
    public Rect Bounds => new(0, 0, Width, Height);

    public bool IsResourcesCreated => resources != null;

    public ResourceDictionary Resources
    {
        get => resources ??= new ResourceDictionary();
        set { resources = value; foreach (var e in SelfAndDescendants()) e.OnTreeChanged(); }
    }

    public IList<Behavior> Behaviors => behaviors ??= new ElementCollection<Behavior>(b => b.AttachTo(this), b => b.DetachFrom(this));
    public IList<TriggerBase> Triggers => triggers ??= new ElementCollection<TriggerBase>(t => t.AttachTo(this), t => t.DetachFrom(this));

    public event EventHandler<FocusEventArgs> Focused, Unfocused;
    /// <summary>
    /// SizeChanged, Loaded and Unloaded are declared but never raised in this stub, while MAUI
    /// raises them on resizing and on joining or leaving the visual tree.
    /// </summary>
    public event EventHandler SizeChanged, Loaded, Unloaded;

    public bool Focus()
    {
        if (!IsEnabled || !IsVisible) return false;
        if (focused != this) focused?.Unfocus();
        focused = this;
        if (IsFocused) return true;
        SetValueFromRenderer(IsFocusedProperty, true);
        Focused?.Invoke(this, new FocusEventArgs(this, true));
        return true;
    }

    public void Unfocus()
    {
        if (focused == this) focused = null;
        if (!IsFocused) return;
        SetValueFromRenderer(IsFocusedProperty, false);
        Unfocused?.Invoke(this, new FocusEventArgs(this, false));
    }

    // Keeps IsEnabled in step with a command's CanExecute.
    internal void CommandChanged(object oldValue, object newValue)
    {
        if (oldValue is ICommand o) o.CanExecuteChanged -= CanExecuteChanged;
        if (newValue is ICommand n) n.CanExecuteChanged += CanExecuteChanged;
        OnPropertyChanged(nameof(IsEnabled));
    }

    void CanExecuteChanged(object sender, EventArgs e) => OnPropertyChanged(nameof(IsEnabled));
}

public class View : VisualElement
{
    public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));
    public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
    public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
    IList<IGestureRecognizer> gestures;

    public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
    public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
    public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
    public IList<IGestureRecognizer> GestureRecognizers => gestures ??= new ElementCollection<IGestureRecognizer>(this);
}

public interface IGestureRecognizer : System.ComponentModel.INotifyPropertyChanged { }

public class GestureRecognizer : Element, IGestureRecognizer { }

public class TappedEventArgs(object parameter) : EventArgs
{
    public object Parameter { get; } = parameter;
    /// <summary>
    /// Always null in this stub; MAUI returns the tap point relative to the given element when the
    /// platform provides it.
    /// </summary>
    public Point? GetPosition(Element relativeTo) => null;
}

public sealed class TapGestureRecognizer : GestureRecognizer
{
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer));
    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer));
    public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Create(nameof(NumberOfTapsRequired), typeof(int), typeof(TapGestureRecognizer), 1);

    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    public int NumberOfTapsRequired { get => (int)GetValue(NumberOfTapsRequiredProperty); set => SetValue(NumberOfTapsRequiredProperty, value); }
    public event EventHandler<TappedEventArgs> Tapped;

    public void SendTapped(View sender)
    {
        if (sender is VisualElement { IsEnabled: false }) return;
        var p = CommandParameter;
        if (Command?.CanExecute(p) == true) Command.Execute(p);
        Tapped?.Invoke(sender, new TappedEventArgs(p));
    }
}

public class SwipedEventArgs(object parameter, SwipeDirection direction) : EventArgs
{
    public object Parameter { get; } = parameter;
    public SwipeDirection Direction { get; } = direction;
}

[Flags] public enum SwipeDirection { Right = 1, Left = 2, Up = 4, Down = 8 }

public class Command : ICommand
{
    readonly Func<object, bool> canExecute;
    readonly Action<object> execute;

    public Command(Action<object> execute) => this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
    public Command(Action execute) : this(_ => execute()) { ArgumentNullException.ThrowIfNull(execute); }
    /// <summary>
    /// A null canExecute is accepted here and makes CanExecute return true. Through the
    /// Func&lt;bool&gt; overload, it instead throws NullReferenceException on the first CanExecute.
    /// MAUI's Command throws ArgumentNullException at construction for a null canExecute.
    /// </summary>
    public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) => this.canExecute = canExecute;
    public Command(Action execute, Func<bool> canExecute) : this(_ => execute(), _ => canExecute()) { }

    public event EventHandler CanExecuteChanged;
    public bool CanExecute(object parameter) => canExecute?.Invoke(parameter) ?? true;
    public void Execute(object parameter) => execute(parameter);
    public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
}

public sealed class Command<T> : Command
{
    /// <summary>
    /// A null execute is not rejected here and fails with NullReferenceException only when a valid
    /// parameter is executed; MAUI's Command&lt;T&gt; throws ArgumentNullException at construction.
    /// </summary>
    public Command(Action<T> execute) : base(o => { if (Valid(o)) execute((T)o); }) { }
    public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => { if (Valid(o)) execute((T)o); }, o => Valid(o) && canExecute((T)o)) { }
    static bool Valid(object o) => o is T || (o == null && default(T) == null);
}

// Animations finish at once: the end value is set and the task completes.
public static class ViewExtensions
{
    /// <summary>
    /// Each animation task yields true in this stub; in MAUI the result is true only when the
    /// animation was canceled and false when it ran to completion.
    /// </summary>
    static Task<bool> Done(Action set) { set(); return Task.FromResult(true); }
    public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null) => Done(() => view.Opacity = opacity);
    public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) => Done(() => view.Scale = scale);
    public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) => Done(() => view.Rotation = rotation);
    public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
        => Done(() => { view.TranslationX = x; view.TranslationY = y; });
    public static void CancelAnimations(this VisualElement view) { }
}

public interface IAnimatable { }

// An animation, run to its end value at once when committed.
public class Animation(Action<double> callback, double start = 0, double end = 1, Easing easing = null, Action finished = null)
{
    readonly Action done = finished;

    /// <summary>
    /// The repeat callback is never consulted, so the animation runs once, and owner and name
    /// register nothing; MAUI repeats while repeat returns true and tracks the animation by owner
    /// and name.
    /// </summary>
    public void Commit(IAnimatable owner, string name, uint rate = 16, uint length = 250, Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
    {
        callback(end);
        finished?.Invoke(end, false);
        done?.Invoke();
    }
}
