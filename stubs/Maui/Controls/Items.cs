// Stands in for MAUI's templates and item controls (DataTemplate, selectors, CollectionView, ListView, cells, BindableLayout, menu/toolbar items).
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls;

/// <summary>
/// Templates and item controls that turn data into elements. A template's loader makes an object,
/// and a DataTemplate then applies its stored values and bindings to it. ItemsView, ListView and
/// BindableLayout each get an ItemsRealizer, which makes one element per source item with the item
/// as BindingContext and the control as Parent. The realizer then applies Add and Remove changes in
/// place and rebuilds every element on any other change. BindableLayout also copies the realized
/// views into its layout's Children after each change.
/// </summary>
public class ElementTemplate
{
    internal Func<object> Load;
    internal ElementTemplate() { }
    internal ElementTemplate(Type type) => Load = () => Create(type);
    internal ElementTemplate(Func<object> loadTemplate) => Load = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate));

    // Objects of a template type are made through the app's services, so constructor injection works.
    internal static object Create(Type type)
        => Microsoft.Maui.Hosting.MauiApp.CurrentServices is { } s ? ActivatorUtilities.GetServiceOrCreateInstance(s, type) : Activator.CreateInstance(type);

    public object CreateContent()
    {
        var o = (Load ?? throw new InvalidOperationException("The template has no content.")).Invoke();
        if (this is DataTemplate d && o is BindableObject b)
        {
            foreach (var kv in d.Values) b.SetValue(kv.Key, kv.Value);
            foreach (var kv in d.Bindings) b.SetBinding(kv.Key, kv.Value);
        }
        return o;
    }
}

public class DataTemplate : ElementTemplate
{
    public DataTemplate() { }
    public DataTemplate(Type type) : base(type) { }
    public DataTemplate(Func<object> loadTemplate) : base(loadTemplate) { }
    public IDictionary<BindableProperty, BindingBase> Bindings { get; } = new Dictionary<BindableProperty, BindingBase>();
    public IDictionary<BindableProperty, object> Values { get; } = new Dictionary<BindableProperty, object>();
    public void SetBinding(BindableProperty property, BindingBase binding) => Bindings[property] = binding;
    public void SetValue(BindableProperty property, object value) => Values[property] = value;
    public Func<object> LoadTemplate { get => Load; set => Load = value; }
}

public abstract class DataTemplateSelector : DataTemplate
{
    public DataTemplate SelectTemplate(object item, BindableObject container)
    {
        var t = OnSelectTemplate(item, container);
        return t is DataTemplateSelector ? throw new NotSupportedException("DataTemplateSelector.OnSelectTemplate must not return another DataTemplateSelector") : t;
    }

    protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
}

// Makes one element per item of a source from a template, and follows the source's collection changes.
sealed class ItemsRealizer(Element owner, Func<object, Element> make, Action changed)
{
    readonly List<Element> items = new();
    INotifyCollectionChanged watched;
    IEnumerable source;
    public IReadOnlyList<Element> Items => items;

    public void Reset(IEnumerable newSource)
    {
        if (watched != null) watched.CollectionChanged -= OnChanged;
        source = newSource;
        watched = newSource as INotifyCollectionChanged;
        if (watched != null) watched.CollectionChanged += OnChanged;
        Rebuild();
    }

    public void Rebuild()
    {
        foreach (var e in items) if (e.Parent == owner) e.Parent = null;
        items.Clear();
        if (source != null) foreach (var i in source.Cast<object>().ToList()) items.Add(Make(i));
        changed?.Invoke();
    }

    Element Make(object item)
    {
        var e = make(item);
        e.BindingContext = item;
        e.Parent = owner;
        return e;
    }

    void OnChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0 && e.NewStartingIndex <= items.Count)
            items.InsertRange(e.NewStartingIndex, e.NewItems.Cast<object>().Select(Make).ToList());
        else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex >= 0 && e.OldStartingIndex + e.OldItems.Count <= items.Count)
        {
            foreach (var r in items.GetRange(e.OldStartingIndex, e.OldItems.Count)) r.Parent = null;
            items.RemoveRange(e.OldStartingIndex, e.OldItems.Count);
        }
        else { Rebuild(); return; }
        changed?.Invoke();
    }

    public static object FromTemplate(DataTemplate template, object item, BindableObject container)
    {
        if (template is DataTemplateSelector s) template = s.SelectTemplate(item, container);
        return template?.CreateContent();
    }
}

public interface IItemsLayout { }

public class ItemsLayout : BindableObject, IItemsLayout
{
    protected ItemsLayout(ItemsLayoutOrientation orientation) => Orientation = orientation;
    public ItemsLayoutOrientation Orientation { get; set; }
    public SnapPointsType SnapPointsType { get; set; }
}

public enum SnapPointsType { None, Mandatory, MandatoryItems }
public enum ItemSizingStrategy { MeasureAllItems, MeasureFirstItem }

public class LinearItemsLayout : ItemsLayout
{
    public LinearItemsLayout() : base(ItemsLayoutOrientation.Vertical) { }
    public LinearItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }
    public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
    public static readonly IItemsLayout Horizontal = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
    public double ItemSpacing { get; set; }
}

public class GridItemsLayout : ItemsLayout
{
    public GridItemsLayout() : base(ItemsLayoutOrientation.Vertical) { }
    public GridItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }
    public GridItemsLayout(int span, ItemsLayoutOrientation orientation) : base(orientation) => Span = span;
    public int Span { get; set; } = 1;
    public double HorizontalItemSpacing { get; set; }
    public double VerticalItemSpacing { get; set; }
}

public abstract class ItemsView : View
{
    public static readonly BindableProperty ItemsSourceProperty = Bp.Of<IEnumerable>(nameof(ItemsSource), typeof(ItemsView), changed: (b, o, n) => ((ItemsView)b).Realizer.Reset((IEnumerable)n));
    public static readonly BindableProperty ItemTemplateProperty = Bp.Of<DataTemplate>(nameof(ItemTemplate), typeof(ItemsView), changed: (b, o, n) => ((ItemsView)b).Realizer.Rebuild());
    /// <summary>
    /// EmptyView and EmptyViewTemplate are only stored in this stub, like Header and Footer,
    /// because VisualChildren holds just the item views. MAUI shows the empty view when the source
    /// has no items.
    /// </summary>
    public static readonly BindableProperty EmptyViewProperty = Bp.Of<object>(nameof(EmptyView), typeof(ItemsView));
    public static readonly BindableProperty EmptyViewTemplateProperty = Bp.Of<DataTemplate>(nameof(EmptyViewTemplate), typeof(ItemsView));
    public static readonly BindableProperty RemainingItemsThresholdProperty = Bp.Of<int>(nameof(RemainingItemsThreshold), typeof(ItemsView), -1);
    public static readonly BindableProperty RemainingItemsThresholdReachedCommandProperty = Bp.Of<ICommand>(nameof(RemainingItemsThresholdReachedCommand), typeof(ItemsView));
    public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = Bp.Of<ScrollBarVisibility>(nameof(HorizontalScrollBarVisibility), typeof(ItemsView));
    public static readonly BindableProperty VerticalScrollBarVisibilityProperty = Bp.Of<ScrollBarVisibility>(nameof(VerticalScrollBarVisibility), typeof(ItemsView));
    ItemsRealizer realizer;

    public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
    public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
    public DataTemplate EmptyViewTemplate { get => (DataTemplate)GetValue(EmptyViewTemplateProperty); set => SetValue(EmptyViewTemplateProperty, value); }
    public int RemainingItemsThreshold { get => (int)GetValue(RemainingItemsThresholdProperty); set => SetValue(RemainingItemsThresholdProperty, value); }
    public ICommand RemainingItemsThresholdReachedCommand { get => (ICommand)GetValue(RemainingItemsThresholdReachedCommandProperty); set => SetValue(RemainingItemsThresholdReachedCommandProperty, value); }
    public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
    public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
    public event EventHandler RemainingItemsThresholdReached;
    public event EventHandler<ItemsViewScrolledEventArgs> Scrolled;

    internal ItemsRealizer Realizer => realizer ??= new ItemsRealizer(this, Make, null);

    Element Make(object item)
    {
        var content = ItemsRealizer.FromTemplate(ItemTemplate, item, this);
        return content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
    }

    // The views made for the items, in order.
    internal override IEnumerable<Element> VisualChildren => Realizer.Items;
    /// <summary>
    /// Both ScrollTo overloads do nothing in this stub, unlike MAUI, where ScrollTo raises a scroll
    /// request for the platform handler. Nothing in this file raises Scrolled or
    /// RemainingItemsThresholdReached either.
    /// </summary>
    public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true) { }
    public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true) { }
}

public class ItemsViewScrolledEventArgs : EventArgs
{
    public double VerticalOffset { get; init; }
    public int LastVisibleItemIndex { get; init; }
}

public abstract class StructuredItemsView : ItemsView
{
    public static readonly BindableProperty HeaderProperty = Bp.Of<object>(nameof(Header), typeof(StructuredItemsView));
    public static readonly BindableProperty FooterProperty = Bp.Of<object>(nameof(Footer), typeof(StructuredItemsView));
    public static readonly BindableProperty ItemsLayoutProperty = Bp.Of<IItemsLayout>(nameof(ItemsLayout), typeof(StructuredItemsView), LinearItemsLayout.Vertical);
    public static readonly BindableProperty ItemSizingStrategyProperty = Bp.Of<ItemSizingStrategy>(nameof(ItemSizingStrategy), typeof(StructuredItemsView));
    public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
    public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
    public IItemsLayout ItemsLayout { get => (IItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
    public ItemSizingStrategy ItemSizingStrategy { get => (ItemSizingStrategy)GetValue(ItemSizingStrategyProperty); set => SetValue(ItemSizingStrategyProperty, value); }
}

public class SelectionChangedEventArgs(IReadOnlyList<object> previousSelection, IReadOnlyList<object> currentSelection) : EventArgs
{
    public IReadOnlyList<object> PreviousSelection { get; } = previousSelection;
    public IReadOnlyList<object> CurrentSelection { get; } = currentSelection;
}

public abstract class SelectableItemsView : StructuredItemsView
{
    public static readonly BindableProperty SelectionModeProperty = Bp.Of<SelectionMode>(nameof(SelectionMode), typeof(SelectableItemsView));
    public static readonly BindableProperty SelectedItemProperty = Bp.Of<object>(nameof(SelectedItem), typeof(SelectableItemsView), null, BindingMode.TwoWay,
        (b, o, n) => ((SelectableItemsView)b).Selected(o == null ? Array.Empty<object>() : new[] { o }, n == null ? Array.Empty<object>() : new[] { n }));
    /// <summary>
    /// Adding to or removing from this list raises no SelectionChanged in this stub, because only
    /// SelectedItem has a change callback. In MAUI, the SelectedItems list reports its changes as
    /// selection changes.
    /// </summary>
    public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Create(nameof(SelectedItems), typeof(IList<object>), typeof(SelectableItemsView), null,
        BindingMode.OneWay, defaultValueCreator: _ => new List<object>());
    public static readonly BindableProperty SelectionChangedCommandProperty = Bp.Of<ICommand>(nameof(SelectionChangedCommand), typeof(SelectableItemsView));
    public static readonly BindableProperty SelectionChangedCommandParameterProperty = Bp.Of<object>(nameof(SelectionChangedCommandParameter), typeof(SelectableItemsView));

    public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
    public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
    public IList<object> SelectedItems { get => (IList<object>)GetValue(SelectedItemsProperty); set => SetValue(SelectedItemsProperty, value); }
    public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }
    public object SelectionChangedCommandParameter { get => GetValue(SelectionChangedCommandParameterProperty); set => SetValue(SelectionChangedCommandParameterProperty, value); }
    public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

    void Selected(IReadOnlyList<object> previous, IReadOnlyList<object> current)
    {
        SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(previous, current));
        var c = SelectionChangedCommand;
        if (c?.CanExecute(SelectionChangedCommandParameter) == true) c.Execute(SelectionChangedCommandParameter);
    }
}

public class CollectionView : SelectableItemsView
{
    /// <summary>
    /// IsGrouped is only stored in this stub, which makes one view per top-level item of
    /// ItemsSource. MAUI treats each item as a group and shows the group's own items under group
    /// headers.
    /// </summary>
    public static readonly BindableProperty IsGroupedProperty = Bp.Of<bool>(nameof(IsGrouped), typeof(CollectionView));
    public bool IsGrouped { get => (bool)GetValue(IsGroupedProperty); set => SetValue(IsGroupedProperty, value); }
}

public class MenuItem : Element
{
    public static readonly BindableProperty TextProperty = Bp.Of<string>(nameof(Text), typeof(MenuItem));
    public static readonly BindableProperty IconImageSourceProperty = Bp.Of<ImageSource>(nameof(IconImageSource), typeof(MenuItem));
    public static readonly BindableProperty CommandProperty = Bp.Of<ICommand>(nameof(Command), typeof(MenuItem));
    public static readonly BindableProperty CommandParameterProperty = Bp.Of<object>(nameof(CommandParameter), typeof(MenuItem));
    public static readonly BindableProperty IsDestructiveProperty = Bp.Of<bool>(nameof(IsDestructive), typeof(MenuItem));
    public static readonly BindableProperty IsEnabledProperty = Bp.Of<bool>(nameof(IsEnabled), typeof(MenuItem), true);

    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    public bool IsDestructive { get => (bool)GetValue(IsDestructiveProperty); set => SetValue(IsDestructiveProperty, value); }
    public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty) && (Command?.CanExecute(CommandParameter) ?? true); set => SetValue(IsEnabledProperty, value); }
    public event EventHandler Clicked;

    public void SendClicked()
    {
        if (!IsEnabled) return;
        Command?.Execute(CommandParameter);
        Clicked?.Invoke(this, EventArgs.Empty);
    }
}

public class ToolbarItem : MenuItem
{
    public ToolbarItem() { }
    public ToolbarItem(string name, string icon, Action activated, ToolbarItemOrder order = ToolbarItemOrder.Default, int priority = 0)
    {
        Text = name;
        if (icon != null) IconImageSource = icon;
        if (activated != null) Clicked += (s, e) => activated();
        Order = order;
        Priority = priority;
    }

    public ToolbarItemOrder Order { get; set; }
    public int Priority { get; set; }
}

public abstract class Cell : Element
{
    public static readonly BindableProperty IsEnabledProperty = Bp.Of<bool>(nameof(IsEnabled), typeof(Cell), true);
    IList<MenuItem> actions;
    public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
    public double Height { get; set; } = -1;
    public IList<MenuItem> ContextActions => actions ??= new ElementCollection<MenuItem>(this);
    public event EventHandler Tapped, Appearing, Disappearing;
    protected internal virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);
}

[ContentProperty(nameof(View))]
public class ViewCell : Cell
{
    View view;
    public View View { get => view; set { if (view?.Parent == this) view.Parent = null; view = value; if (value != null) value.Parent = this; OnPropertyChanged(); } }
    internal override IEnumerable<Element> VisualChildren => new[] { View };
}

public class TextCell : Cell
{
    public static readonly BindableProperty TextProperty = Bp.Of<string>(nameof(Text), typeof(TextCell));
    public static readonly BindableProperty DetailProperty = Bp.Of<string>(nameof(Detail), typeof(TextCell));
    public static readonly BindableProperty TextColorProperty = Bp.Of<Color>(nameof(TextColor), typeof(TextCell));
    public static readonly BindableProperty DetailColorProperty = Bp.Of<Color>(nameof(DetailColor), typeof(TextCell));
    public static readonly BindableProperty CommandProperty = Bp.Of<ICommand>(nameof(Command), typeof(TextCell));
    public static readonly BindableProperty CommandParameterProperty = Bp.Of<object>(nameof(CommandParameter), typeof(TextCell));

    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public string Detail { get => (string)GetValue(DetailProperty); set => SetValue(DetailProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public Color DetailColor { get => (Color)GetValue(DetailColorProperty); set => SetValue(DetailColorProperty, value); }
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

    protected internal override void OnTapped()
    {
        base.OnTapped();
        if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
    }
}

public class ImageCell : TextCell
{
    public static readonly BindableProperty ImageSourceProperty = Bp.Of<ImageSource>(nameof(ImageSource), typeof(ImageCell));
    public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
}

public class ItemTappedEventArgs(object group, object item, int itemIndex) : EventArgs
{
    public object Group { get; } = group;
    public object Item { get; } = item;
    public int ItemIndex { get; } = itemIndex;
}

public class SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) : EventArgs
{
    public object SelectedItem { get; } = selectedItem;
    public int SelectedItemIndex { get; } = selectedItemIndex;
}

public enum ListViewCachingStrategy { RetainElement, RecycleElement, RecycleElementAndDataTemplate }

public class ListView : View
{
    public static readonly BindableProperty ItemsSourceProperty = Bp.Of<IEnumerable>(nameof(ItemsSource), typeof(ListView), changed: (b, o, n) => ((ListView)b).Realizer.Reset((IEnumerable)n));
    public static readonly BindableProperty ItemTemplateProperty = Bp.Of<DataTemplate>(nameof(ItemTemplate), typeof(ListView), changed: (b, o, n) => ((ListView)b).Realizer.Rebuild());
    public static readonly BindableProperty SelectedItemProperty = Bp.Of<object>(nameof(SelectedItem), typeof(ListView), null, BindingMode.OneWayToSource,
        (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n, ((ListView)b).IndexOf(n))));
    public static readonly BindableProperty SelectionModeProperty = Bp.Of<ListViewSelectionMode>(nameof(SelectionMode), typeof(ListView), ListViewSelectionMode.Single);
    public static readonly BindableProperty HasUnevenRowsProperty = Bp.Of<bool>(nameof(HasUnevenRows), typeof(ListView));
    public static readonly BindableProperty RowHeightProperty = Bp.Of<int>(nameof(RowHeight), typeof(ListView), -1);
    public static readonly BindableProperty SeparatorColorProperty = Bp.Of<Color>(nameof(SeparatorColor), typeof(ListView));
    public static readonly BindableProperty SeparatorVisibilityProperty = Bp.Of<SeparatorVisibility>(nameof(SeparatorVisibility), typeof(ListView));
    public static readonly BindableProperty IsPullToRefreshEnabledProperty = Bp.Of<bool>(nameof(IsPullToRefreshEnabled), typeof(ListView));
    public static readonly BindableProperty IsRefreshingProperty = Bp.Of<bool>(nameof(IsRefreshing), typeof(ListView), false, BindingMode.TwoWay,
        (b, o, n) => { if ((bool)n) ((ListView)b).Refresh(); });
    public static readonly BindableProperty RefreshCommandProperty = Bp.Of<ICommand>(nameof(RefreshCommand), typeof(ListView));
    public static readonly BindableProperty RefreshControlColorProperty = Bp.Of<Color>(nameof(RefreshControlColor), typeof(ListView));
    public static readonly BindableProperty HeaderProperty = Bp.Of<object>(nameof(Header), typeof(ListView));
    public static readonly BindableProperty FooterProperty = Bp.Of<object>(nameof(Footer), typeof(ListView));
    /// <summary>
    /// Grouping is only stored here, so the cells come from top-level items only. NotifyRowTapped
    /// always reports a null group.
    /// </summary>
    public static readonly BindableProperty IsGroupingEnabledProperty = Bp.Of<bool>(nameof(IsGroupingEnabled), typeof(ListView));
    public static readonly BindableProperty VerticalScrollBarVisibilityProperty = Bp.Of<ScrollBarVisibility>(nameof(VerticalScrollBarVisibility), typeof(ListView));
    public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = Bp.Of<ScrollBarVisibility>(nameof(HorizontalScrollBarVisibility), typeof(ListView));
    ItemsRealizer realizer;

    public ListView() { }
    public ListView(ListViewCachingStrategy cachingStrategy) => CachingStrategy = cachingStrategy;

    public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
    public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
    public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
    public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
    public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
    public Color SeparatorColor { get => (Color)GetValue(SeparatorColorProperty); set => SetValue(SeparatorColorProperty, value); }
    public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
    public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
    public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
    public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
    public Color RefreshControlColor { get => (Color)GetValue(RefreshControlColorProperty); set => SetValue(RefreshControlColorProperty, value); }
    public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
    public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
    public bool IsGroupingEnabled { get => (bool)GetValue(IsGroupingEnabledProperty); set => SetValue(IsGroupingEnabledProperty, value); }
    public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
    public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
    /// <summary>
    /// The strategy is only stored in this stub, which makes one cell per item and keeps it until
    /// the source changes. MAUI uses the strategy to decide whether the platform recycles cells.
    /// </summary>
    public ListViewCachingStrategy CachingStrategy { get; }
    public BindingBase GroupDisplayBinding { get; set; }

    public event EventHandler<ItemTappedEventArgs> ItemTapped;
    public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
    public event EventHandler Refreshing;

    internal ItemsRealizer Realizer => realizer ??= new ItemsRealizer(this, Make, null);

    Element Make(object item)
    {
        var content = ItemsRealizer.FromTemplate(ItemTemplate, item, this);
        return content as Cell ?? (content is View v ? new ViewCell { View = v } : new TextCell { Text = item?.ToString() });
    }

    // The cells made for the items, in order.
    public IReadOnlyList<Cell> Cells => Realizer.Items.Cast<Cell>().ToList();
    internal override IEnumerable<Element> VisualChildren => Realizer.Items;
    int IndexOf(object item) => ItemsSource?.Cast<object>().ToList().IndexOf(item) ?? -1;

    // A tap on the row at index: selection (when enabled), the cell's Tapped, then ItemTapped.
    public void NotifyRowTapped(int index, Cell cell = null)
    {
        var items = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
        if (index < 0 || index >= items.Count) throw new ArgumentOutOfRangeException(nameof(index));
        cell ??= Realizer.Items.ElementAtOrDefault(index) as Cell;
        if (cell is { IsEnabled: false }) return;
        if (SelectionMode != ListViewSelectionMode.None) SetValueFromRenderer(SelectedItemProperty, items[index]);
        cell?.OnTapped();
        ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, items[index], index));
    }

    public void BeginRefresh() => IsRefreshing = true;
    public void EndRefresh() => IsRefreshing = false;
    /// <summary>
    /// This does nothing in this stub, unlike MAUI, which asks the platform list to scroll to the
    /// item.
    /// </summary>
    public void ScrollTo(object item, ScrollToPosition position, bool animated) { }

    void Refresh()
    {
        if (RefreshCommand?.CanExecute(null) == true) RefreshCommand.Execute(null);
        Refreshing?.Invoke(this, EventArgs.Empty);
    }
}

// Fills a layout's children from ItemsSource with ItemTemplate.
public static class BindableLayout
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(BindableLayout), null,
        propertyChanged: (b, o, n) => Realizer(b).Reset((IEnumerable)n));
    public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(BindableLayout), null,
        propertyChanged: (b, o, n) => Realizer(b).Rebuild());
    public static readonly BindableProperty ItemTemplateSelectorProperty = BindableProperty.CreateAttached("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(BindableLayout), null,
        propertyChanged: (b, o, n) => Realizer(b).Rebuild());
    /// <summary>
    /// EmptyView is only stored in this stub, so an empty source leaves the layout with no
    /// children. MAUI shows the empty view as the layout's only child in that case.
    /// </summary>
    public static readonly BindableProperty EmptyViewProperty = BindableProperty.CreateAttached("EmptyView", typeof(object), typeof(BindableLayout), null);
    static readonly BindableProperty RealizerProperty = BindableProperty.CreateAttached("Realizer", typeof(object), typeof(BindableLayout), null);

    public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
    public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
    public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);
    public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);
    public static DataTemplateSelector GetItemTemplateSelector(BindableObject b) => (DataTemplateSelector)b.GetValue(ItemTemplateSelectorProperty);
    public static void SetItemTemplateSelector(BindableObject b, DataTemplateSelector value) => b.SetValue(ItemTemplateSelectorProperty, value);
    public static object GetEmptyView(BindableObject b) => b.GetValue(EmptyViewProperty);
    public static void SetEmptyView(BindableObject b, object value) => b.SetValue(EmptyViewProperty, value);

    static ItemsRealizer Realizer(BindableObject b)
    {
        if (b.GetValue(RealizerProperty) is ItemsRealizer r) return r;
        var layout = (Layout)b;
        r = new ItemsRealizer(layout, item =>
        {
            var content = ItemsRealizer.FromTemplate(GetItemTemplate(b) ?? GetItemTemplateSelector(b), item, b);
            return content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
        }, () => Sync(layout, (ItemsRealizer)layout.GetValue(RealizerProperty)));
        b.SetValue(RealizerProperty, r);
        return r;
    }

    static void Sync(Layout layout, ItemsRealizer r)
    {
        if (r == null || GetItemsSource(layout) == null) return;
        // Every change clears the layout and adds all the realized views back in order. MAUI's
        // BindableLayout adds, removes, replaces or moves just the affected children, so in this
        // stub Children raises a clear followed by one add per item each time.
        layout.Children.Clear();
        foreach (var e in r.Items) layout.Children.Add((IView)e);
    }
}
