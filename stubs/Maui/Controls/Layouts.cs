// Stands in for MAUI's layouts and content holders (Layout, StackLayout, Grid, AbsoluteLayout, ContentView, ScrollView, Border, Frame, RefreshView): children only, no measuring.
using System.Collections;
using System.Windows.Input;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace Microsoft.Maui.Controls;

[ContentProperty(nameof(Children))]
public abstract class Layout : View, IList<IView>
{
    public static readonly BindableProperty PaddingProperty = Bp.Of<Thickness>(nameof(Padding), typeof(Layout));
    public static readonly BindableProperty IsClippedToBoundsProperty = Bp.Of<bool>(nameof(IsClippedToBounds), typeof(Layout));
    public static readonly BindableProperty CascadeInputTransparentProperty = Bp.Of<bool>(nameof(CascadeInputTransparent), typeof(Layout), true);
    IList<IView> children;

    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }
    public bool CascadeInputTransparent { get => (bool)GetValue(CascadeInputTransparentProperty); set => SetValue(CascadeInputTransparentProperty, value); }
    public IList<IView> Children => children ??= new ElementCollection<IView>(this);
    internal override IEnumerable<Element> VisualChildren => Children.OfType<Element>();

    public IView this[int index] { get => Children[index]; set => Children[index] = value; }
    public int Count => Children.Count;
    public bool IsReadOnly => false;
    public void Add(IView child) => Children.Add(child);
    public void Clear() => Children.Clear();
    public bool Contains(IView item) => Children.Contains(item);
    public void CopyTo(IView[] array, int arrayIndex) => Children.CopyTo(array, arrayIndex);
    public int IndexOf(IView item) => Children.IndexOf(item);
    public void Insert(int index, IView item) => Children.Insert(index, item);
    public bool Remove(IView item) => Children.Remove(item);
    public void RemoveAt(int index) => Children.RemoveAt(index);
    public IEnumerator<IView> GetEnumerator() => Children.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public abstract class StackBase : Layout
{
    public static readonly BindableProperty SpacingProperty = Bp.Of<double>(nameof(Spacing), typeof(StackBase));
    public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
}

public class StackLayout : StackBase
{
    public static readonly BindableProperty OrientationProperty = Bp.Of<StackOrientation>(nameof(Orientation), typeof(StackLayout));
    public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
}

public class VerticalStackLayout : StackBase { }
public class HorizontalStackLayout : StackBase { }

public abstract class DefinitionBase : BindableObject { }

public sealed class RowDefinition : DefinitionBase
{
    public static readonly BindableProperty HeightProperty = Bp.Of<GridLength>(nameof(Height), typeof(RowDefinition), GridLength.Star);
    public RowDefinition() { }
    public RowDefinition(GridLength height) => Height = height;
    public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
}

public sealed class ColumnDefinition : DefinitionBase
{
    public static readonly BindableProperty WidthProperty = Bp.Of<GridLength>(nameof(Width), typeof(ColumnDefinition), GridLength.Star);
    public ColumnDefinition() { }
    public ColumnDefinition(GridLength width) => Width = width;
    public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
}

public class DefinitionCollection<T> : List<T> where T : DefinitionBase
{
    internal DefinitionCollection(T[] items) : base(items) { }
}

public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition>
{
    public RowDefinitionCollection() : base(Array.Empty<RowDefinition>()) { }
    public RowDefinitionCollection(params RowDefinition[] definitions) : base(definitions) { }
}

public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition>
{
    public ColumnDefinitionCollection() : base(Array.Empty<ColumnDefinition>()) { }
    public ColumnDefinitionCollection(params ColumnDefinition[] definitions) : base(definitions) { }
}

public class Grid : Layout
{
    public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
    public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
    public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
    public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
    public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Create(nameof(RowDefinitions), typeof(RowDefinitionCollection), typeof(Grid), null, defaultValueCreator: _ => new RowDefinitionCollection());
    public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Create(nameof(ColumnDefinitions), typeof(ColumnDefinitionCollection), typeof(Grid), null, defaultValueCreator: _ => new ColumnDefinitionCollection());
    public static readonly BindableProperty RowSpacingProperty = Bp.Of<double>(nameof(RowSpacing), typeof(Grid));
    public static readonly BindableProperty ColumnSpacingProperty = Bp.Of<double>(nameof(ColumnSpacing), typeof(Grid));

    public RowDefinitionCollection RowDefinitions { get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty); set => SetValue(RowDefinitionsProperty, value); }
    public ColumnDefinitionCollection ColumnDefinitions { get => (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); set => SetValue(ColumnDefinitionsProperty, value); }
    public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
    public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

    public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
    public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
    public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
    public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
    public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
    public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
    public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
    public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);

    public void Add(IView view, int column = 0, int row = 0)
    {
        if (view is BindableObject b) { SetColumn(b, column); SetRow(b, row); }
        Children.Add(view);
    }

    public void AddWithSpan(IView view, int row = 0, int column = 0, int rowSpan = 1, int columnSpan = 1)
    {
        if (view is BindableObject b) { SetRowSpan(b, rowSpan); SetColumnSpan(b, columnSpan); }
        Add(view, column, row);
    }
}

public class AbsoluteLayout : Layout
{
    public const double AutoSize = -1;
    public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rect), typeof(AbsoluteLayout), new Rect(0, 0, AutoSize, AutoSize));
    public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout), AbsoluteLayoutFlags.None);
    public static Rect GetLayoutBounds(BindableObject bindable) => (Rect)bindable.GetValue(LayoutBoundsProperty);
    public static void SetLayoutBounds(BindableObject bindable, Rect bounds) => bindable.SetValue(LayoutBoundsProperty, bounds);
    public static AbsoluteLayoutFlags GetLayoutFlags(BindableObject bindable) => (AbsoluteLayoutFlags)bindable.GetValue(LayoutFlagsProperty);
    public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags) => bindable.SetValue(LayoutFlagsProperty, flags);
}

// Holds one child view in Content (parent set, shown as the visual child).
static class ContentHolder
{
    public static BindableProperty Content(Type owner, string name = "Content") => BindableProperty.Create(name, typeof(View), owner, null,
        propertyChanged: (b, o, n) => { if (o is Element e && e.Parent == b) e.Parent = null; if (n is Element c) c.Parent = (Element)b; });
}

public class TemplatedView : View
{
    public static readonly BindableProperty ControlTemplateProperty = Bp.Of<ControlTemplate>(nameof(ControlTemplate), typeof(TemplatedView));
    public ControlTemplate ControlTemplate { get => (ControlTemplate)GetValue(ControlTemplateProperty); set => SetValue(ControlTemplateProperty, value); }
}

[ContentProperty(nameof(Content))]
public class ContentView : TemplatedView
{
    public static readonly BindableProperty ContentProperty = ContentHolder.Content(typeof(ContentView));
    public static readonly BindableProperty PaddingProperty = Bp.Of<Thickness>(nameof(Padding), typeof(ContentView));
    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    internal override IEnumerable<Element> VisualChildren => new[] { Content };
}

[ContentProperty(nameof(Content))]
public class ContentPresenter : View
{
    public static readonly BindableProperty ContentProperty = ContentHolder.Content(typeof(ContentPresenter));
    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    internal override IEnumerable<Element> VisualChildren => new[] { Content };
}

public class ScrolledEventArgs(double x, double y) : EventArgs
{
    public double ScrollX { get; } = x;
    public double ScrollY { get; } = y;
}

[ContentProperty(nameof(Content))]
public class ScrollView : View
{
    public static readonly BindableProperty ContentProperty = ContentHolder.Content(typeof(ScrollView));
    public static readonly BindableProperty PaddingProperty = Bp.Of<Thickness>(nameof(Padding), typeof(ScrollView));
    public static readonly BindableProperty OrientationProperty = Bp.Of<ScrollOrientation>(nameof(Orientation), typeof(ScrollView));
    public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = Bp.Of<ScrollBarVisibility>(nameof(HorizontalScrollBarVisibility), typeof(ScrollView));
    public static readonly BindableProperty VerticalScrollBarVisibilityProperty = Bp.Of<ScrollBarVisibility>(nameof(VerticalScrollBarVisibility), typeof(ScrollView));

    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
    public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
    public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
    public double ScrollX { get; private set; }
    public double ScrollY { get; private set; }
    public event EventHandler<ScrolledEventArgs> Scrolled;
    internal override IEnumerable<Element> VisualChildren => new[] { Content };

    /// <summary>
    /// This stub ignores animated and does no clamping: it stores x and y as ScrollX and ScrollY
    /// and raises Scrolled at once, then returns a task that is already complete. In MAUI, the
    /// platform scroll view moves and reports the new position, so the final offset can differ from
    /// the one asked for, and an animated scroll finishes later.
    /// </summary>
    public Task ScrollToAsync(double x, double y, bool animated)
    {
        ScrollX = x;
        ScrollY = y;
        Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
        return Task.CompletedTask;
    }

    /// <summary>
    /// This overload has an empty body in this stub, so ScrollX and ScrollY keep their values and
    /// Scrolled is not raised. In MAUI, it scrolls so that the element sits at the given position.
    /// </summary>
    public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated) => Task.CompletedTask;
}

[ContentProperty(nameof(Content))]
public class Border : View
{
    public static readonly BindableProperty ContentProperty = ContentHolder.Content(typeof(Border));
    public static readonly BindableProperty PaddingProperty = Bp.Of<Thickness>(nameof(Padding), typeof(Border));
    public static readonly BindableProperty StrokeProperty = Bp.Of<Brush>(nameof(Stroke), typeof(Border));
    public static readonly BindableProperty StrokeThicknessProperty = Bp.Of<double>(nameof(StrokeThickness), typeof(Border), 1.0);
    public static readonly BindableProperty StrokeShapeProperty = Bp.Of<IShape>(nameof(StrokeShape), typeof(Border));

    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
    public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    public IShape StrokeShape { get => (IShape)GetValue(StrokeShapeProperty); set => SetValue(StrokeShapeProperty, value); }
    internal override IEnumerable<Element> VisualChildren => new[] { Content };
}

public class Frame : ContentView
{
    public static readonly BindableProperty BorderColorProperty = Bp.Of<Color>(nameof(BorderColor), typeof(Frame));
    public static readonly BindableProperty CornerRadiusProperty = Bp.Of<float>(nameof(CornerRadius), typeof(Frame), -1f);
    public static readonly BindableProperty HasShadowProperty = Bp.Of<bool>(nameof(HasShadow), typeof(Frame), true);
    public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
}

// Pull to refresh: setting IsRefreshing to true (as the user's pull does) raises Refreshing and runs Command.
public class RefreshView : ContentView
{
    public static readonly BindableProperty IsRefreshingProperty = Bp.Of<bool>(nameof(IsRefreshing), typeof(RefreshView), false, BindingMode.TwoWay,
        (b, o, n) => { if ((bool)n) ((RefreshView)b).Refresh(); });
    public static readonly BindableProperty CommandProperty = Bp.Of<ICommand>(nameof(Command), typeof(RefreshView), changed: (b, o, n) => ((RefreshView)b).CommandChanged(o, n));
    public static readonly BindableProperty CommandParameterProperty = Bp.Of<object>(nameof(CommandParameter), typeof(RefreshView));
    public static readonly BindableProperty RefreshColorProperty = Bp.Of<Color>(nameof(RefreshColor), typeof(RefreshView));

    public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    public Color RefreshColor { get => (Color)GetValue(RefreshColorProperty); set => SetValue(RefreshColorProperty, value); }
    public event EventHandler Refreshing;

    void Refresh()
    {
        if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
        Refreshing?.Invoke(this, EventArgs.Empty);
    }
}

public class ControlTemplate : ElementTemplate
{
    public ControlTemplate() { }
    public ControlTemplate(Type type) : base(type) { }
    public ControlTemplate(Func<object> createTemplate) : base(createTemplate) { }
}
