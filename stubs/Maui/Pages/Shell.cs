// Stands in for MAUI Shell: items, tabs, sections and contents, routes, GoToAsync, navigating events and the Shell attached properties.
using System.Reflection;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls;

public delegate void RouteFactoryDelegate();

public abstract class RouteFactory
{
    public abstract Element GetOrCreate();
    public abstract Element GetOrCreate(IServiceProvider services);
}

public static class Routing
{
    public static readonly BindableProperty RouteProperty = BindableProperty.CreateAttached("Route", typeof(string), typeof(Routing), null);
    static readonly Dictionary<string, RouteFactory> routes = new();
    static int implicitCount;

    sealed class TypeFactory(Type type) : RouteFactory
    {
        public override Element GetOrCreate() => (Element)ElementTemplate.Create(type);
        /// <summary>
        /// The services argument is ignored here, and the type is built the same way as the
        /// parameterless overload. MAUI's type route factory tries the service provider first.
        /// </summary>
        public override Element GetOrCreate(IServiceProvider services) => GetOrCreate();
    }

    public static void RegisterRoute(string route, Type type) => RegisterRoute(route, new TypeFactory(type));

    public static void RegisterRoute(string route, RouteFactory factory)
    {
        if (string.IsNullOrWhiteSpace(route) || route.Contains("//")) throw new ArgumentException($"Route '{route}' is not valid.", nameof(route));
        // Registering a route again silently replaces its factory here. MAUI throws an
        // ArgumentException for a duplicate route registered with a different type or factory.
        lock (routes) routes[route] = factory;
    }

    public static void UnRegisterRoute(string route) { lock (routes) routes.Remove(route); }
    public static string GetRoute(BindableObject obj) => (string)obj.GetValue(RouteProperty);
    public static void SetRoute(BindableObject obj, string value) => obj.SetValue(RouteProperty, value);
    internal static string Implicit(string name) => $"D_FAULT_{name}{Interlocked.Increment(ref implicitCount)}";
    internal static bool IsImplicit(string route) => route == null || route.StartsWith("D_FAULT_") || route.StartsWith("IMPL_");

    // The page of a registered route, or null.
    internal static Page Create(string route)
    {
        RouteFactory f;
        lock (routes) routes.TryGetValue(route, out f);
        return f?.GetOrCreate() as Page;
    }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class QueryPropertyAttribute(string name, string queryId) : Attribute
{
    public string Name { get; } = name;
    public string QueryId { get; } = queryId;
}

public interface IQueryAttributable
{
    void ApplyQueryAttributes(IDictionary<string, object> query);
}

public class ShellNavigationState
{
    public ShellNavigationState() { }
    public ShellNavigationState(string location) => Location = new Uri(location, location.Contains("://") ? UriKind.Absolute : UriKind.Relative);
    public ShellNavigationState(Uri location) => Location = location;
    public Uri Location { get; }
    public static implicit operator ShellNavigationState(string value) => new(value);
    public static implicit operator ShellNavigationState(Uri uri) => new(uri);
    public override string ToString() => Location?.OriginalString ?? "";
}

public enum ShellNavigationSource { Unknown, Push, Pop, PopToRoot, Insert, Remove, ShellItemChanged, ShellSectionChanged, ShellContentChanged }
public enum FlyoutBehavior { Disabled, Flyout, Locked }
public enum FlyoutDisplayOptions { AsSingleItem, AsMultipleItems }
[Flags] public enum PresentationMode { NotAnimated = 1, Animated = 2, Modal = 4, ModalAnimated = Modal | Animated, ModalNotAnimated = Modal | NotAnimated }

public sealed class ShellNavigatingDeferral
{
    internal readonly TaskCompletionSource Done = new();
    public void Complete() => Done.TrySetResult();
}

public class ShellNavigatingEventArgs(ShellNavigationState current, ShellNavigationState target, ShellNavigationSource source, bool canCancel) : EventArgs
{
    internal readonly List<ShellNavigatingDeferral> Deferrals = new();
    public ShellNavigationState Current { get; } = current;
    public ShellNavigationState Target { get; } = target;
    public ShellNavigationSource Source { get; } = source;
    public bool CanCancel { get; } = canCancel;
    public bool Cancelled { get; private set; }

    public bool Cancel()
    {
        if (!CanCancel) return false;
        Cancelled = true;
        return true;
    }

    public ShellNavigatingDeferral GetDeferral()
    {
        var d = new ShellNavigatingDeferral();
        Deferrals.Add(d);
        return d;
    }
}

public class ShellNavigatedEventArgs(ShellNavigationState previous, ShellNavigationState current, ShellNavigationSource source) : EventArgs
{
    public ShellNavigationState Previous { get; } = previous;
    public ShellNavigationState Current { get; } = current;
    public ShellNavigationSource Source { get; } = source;
}

/// <summary>
/// These are plain properties here, not bindable properties as in MAUI, so bindings, styles and
/// property-changed notifications on them have no effect.
/// </summary>
public class BackButtonBehavior : BindableObject
{
    public System.Windows.Input.ICommand Command { get; set; }
    public object CommandParameter { get; set; }
    public ImageSource IconOverride { get; set; }
    public bool IsEnabled { get; set; } = true;
    public bool IsVisible { get; set; } = true;
    public string TextOverride { get; set; }
}

public class BaseShellItem : NavigableElement
{
    public static readonly BindableProperty TitleProperty = Bp.Of<string>(nameof(Title), typeof(BaseShellItem));
    public static readonly BindableProperty IconProperty = Bp.Of<ImageSource>(nameof(Icon), typeof(BaseShellItem));
    public static readonly BindableProperty FlyoutIconProperty = Bp.Of<ImageSource>(nameof(FlyoutIcon), typeof(BaseShellItem));
    public static readonly BindableProperty IsEnabledProperty = Bp.Of<bool>(nameof(IsEnabled), typeof(BaseShellItem), true);
    public static readonly BindableProperty IsVisibleProperty = Bp.Of<bool>(nameof(IsVisible), typeof(BaseShellItem), true,
        changed: (b, o, n) => Window.Of((Element)b)?.UpdateLifecycle());

    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public ImageSource Icon { get => (ImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }
    public ImageSource FlyoutIcon { get => (ImageSource)GetValue(FlyoutIconProperty); set => SetValue(FlyoutIconProperty, value); }
    public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
    public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }

    public string Route
    {
        get
        {
            var r = Routing.GetRoute(this);
            if (r == null) Routing.SetRoute(this, r = Routing.Implicit(GetType().Name));
            return r;
        }
        set => Routing.SetRoute(this, value);
    }

    // Shown as a tab or item: visible itself and holding something visible.
    internal virtual bool Shown => IsVisible;
    public override string ToString() => Title ?? base.ToString();
}

public class ShellGroupItem : BaseShellItem
{
    /// <summary>
    /// This is a plain property in this stub, while MAUI backs it with the bindable
    /// FlyoutDisplayOptionsProperty, so binding or styling it does nothing here.
    /// </summary>
    public FlyoutDisplayOptions FlyoutDisplayOptions { get; set; }
}

[ContentProperty(nameof(Items))]
public class ShellItem : ShellGroupItem
{
    public static readonly BindableProperty CurrentItemProperty = Bp.Of<ShellSection>(nameof(CurrentItem), typeof(ShellItem),
        changed: (b, o, n) => Window.Of((Element)b)?.UpdateLifecycle());
    IList<ShellSection> items;

    public IList<ShellSection> Items => items ??= new ElementCollection<ShellSection>(this);
    internal override bool Shown => IsVisible && Items.Any(s => s.Shown);
    internal override IEnumerable<Element> VisualChildren => Items;

    public ShellSection CurrentItem
    {
        get => GetValue(CurrentItemProperty) is ShellSection s && Items.Contains(s) && s.Shown ? s : Items.FirstOrDefault(i => i.Shown);
        set => SetValue(CurrentItemProperty, value);
    }

    public static implicit operator ShellItem(ShellContent shellContent) => (ShellSection)shellContent;

    public static implicit operator ShellItem(ShellSection shellSection)
    {
        if (shellSection.Parent is ShellItem item)
        {
            item.CurrentItem = shellSection;
            return item;
        }
        var result = new ShellItem { Route = Routing.Implicit(nameof(ShellItem)), Title = shellSection.Title, Icon = shellSection.Icon };
        result.Items.Add(shellSection);
        return result;
    }

    public static implicit operator ShellItem(TemplatedPage page) => (ShellContent)page;
}

public class TabBar : ShellItem { }
public class FlyoutItem : ShellItem { }

[ContentProperty(nameof(Items))]
public class ShellSection : ShellGroupItem
{
    public static readonly BindableProperty CurrentItemProperty = Bp.Of<ShellContent>(nameof(CurrentItem), typeof(ShellSection),
        changed: (b, o, n) => Window.Of((Element)b)?.UpdateLifecycle());
    IList<ShellContent> items;

    sealed class SectionStack(ShellSection owner) : PageStack(owner)
    {
        public override Page Root => owner.CurrentItem?.GetOrCreatePage();
        public override int MinCount => 0;
    }

    internal readonly PageStack Stack;
    public ShellSection() => Stack = new SectionStack(this);

    public IList<ShellContent> Items => items ??= new ElementCollection<ShellContent>(this);
    internal override bool Shown => IsVisible && Items.Any(c => c.IsVisible);
    internal override IEnumerable<Element> VisualChildren => Items;

    // The section's pages: its current content's page, then the pages pushed on it.
    public IReadOnlyList<Page> StackPages => Stack.All;
    internal Page TopPage => Stack.Pages.LastOrDefault() ?? Stack.Root;

    public ShellContent CurrentItem
    {
        get => GetValue(CurrentItemProperty) is ShellContent c && Items.Contains(c) && c.IsVisible ? c : Items.FirstOrDefault(i => i.IsVisible);
        set => SetValue(CurrentItemProperty, value);
    }

    public static implicit operator ShellSection(ShellContent shellContent)
    {
        if (shellContent.Parent is ShellSection section)
        {
            section.CurrentItem = shellContent;
            return section;
        }
        var result = new ShellSection { Route = Routing.Implicit(nameof(ShellSection)), Title = shellContent.Title, Icon = shellContent.Icon };
        result.Items.Add(shellContent);
        return result;
    }

    public static implicit operator ShellSection(TemplatedPage page) => (ShellContent)page;
}

public class Tab : ShellSection { }

[ContentProperty(nameof(Content))]
public class ShellContent : BaseShellItem
{
    public static readonly BindableProperty ContentProperty = Bp.Of<object>(nameof(Content), typeof(ShellContent),
        changed: (b, o, n) => { if (o is Element e && e.Parent == b) e.Parent = null; if (n is Element p) p.Parent = (Element)b; });
    public static readonly BindableProperty ContentTemplateProperty = Bp.Of<DataTemplate>(nameof(ContentTemplate), typeof(ShellContent));
    IList<MenuItem> menuItems;

    public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
    public IList<MenuItem> MenuItems => menuItems ??= new ElementCollection<MenuItem>(this);
    internal override IEnumerable<Element> VisualChildren => new[] { Content as Element };

    // The page, made from ContentTemplate the first time it is shown.
    internal Page GetOrCreatePage()
    {
        if (Content is Page p) return p;
        if (ContentTemplate == null) return null;
        var page = ContentTemplate.CreateContent() as Page ?? throw new InvalidOperationException($"The ContentTemplate of ShellContent '{Route}' does not make a Page.");
        Content = page;
        return page;
    }

    public static implicit operator ShellContent(TemplatedPage page) => new() { Content = page, Title = page.Title, Route = Routing.Implicit(nameof(ShellContent)) };
}

[ContentProperty(nameof(Items))]
public class Shell : Page
{
    public static readonly BindableProperty CurrentItemProperty = Bp.Of<ShellItem>(nameof(CurrentItem), typeof(Shell),
        changed: (b, o, n) => Window.Of((Element)b)?.UpdateLifecycle());
    public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(Shell), null,
        propertyChanged: (b, o, n) => { if (o is Element e && e.Parent == b) e.Parent = null; if (n is Element v) v.Parent = (Element)b; });
    public static readonly BindableProperty NavBarIsVisibleProperty = Attached<bool>("NavBarIsVisible", true);
    public static readonly BindableProperty NavBarHasShadowProperty = Attached<bool>("NavBarHasShadow", true);
    public static readonly BindableProperty TabBarIsVisibleProperty = Attached<bool>("TabBarIsVisible", true);
    public static readonly BindableProperty PresentationModeProperty = Attached<PresentationMode>("PresentationMode", PresentationMode.Animated);
    public static readonly BindableProperty FlyoutBehaviorProperty = Attached<FlyoutBehavior>("FlyoutBehavior", FlyoutBehavior.Flyout);
    public static readonly BindableProperty BackButtonBehaviorProperty = Attached<BackButtonBehavior>("BackButtonBehavior", null);
    public static new readonly BindableProperty BackgroundColorProperty = Attached<Color>("BackgroundColor", null);
    public static readonly BindableProperty ForegroundColorProperty = Attached<Color>("ForegroundColor", null);
    public static readonly BindableProperty TitleColorProperty = Attached<Color>("TitleColor", null);
    public static readonly BindableProperty DisabledColorProperty = Attached<Color>("DisabledColor", null);
    public static readonly BindableProperty UnselectedColorProperty = Attached<Color>("UnselectedColor", null);
    public static readonly BindableProperty TabBarBackgroundColorProperty = Attached<Color>("TabBarBackgroundColor", null);
    public static readonly BindableProperty TabBarForegroundColorProperty = Attached<Color>("TabBarForegroundColor", null);
    public static readonly BindableProperty TabBarUnselectedColorProperty = Attached<Color>("TabBarUnselectedColor", null);
    public static readonly BindableProperty TabBarTitleColorProperty = Attached<Color>("TabBarTitleColor", null);
    public static readonly BindableProperty TabBarDisabledColorProperty = Attached<Color>("TabBarDisabledColor", null);
    public static readonly BindableProperty FlyoutBackgroundColorProperty = Bp.Of<Color>("FlyoutBackgroundColor", typeof(Shell));

    static BindableProperty Attached<T>(string name, object def) => BindableProperty.CreateAttached(name, typeof(T), typeof(Shell), def);

    IList<ShellItem> items;

    public static Shell Current => Application.Current?.Windows.FirstOrDefault()?.Page as Shell ?? Application.Current?.MainPage as Shell;

    public IList<ShellItem> Items => items ??= new ElementCollection<ShellItem>(this);
    internal override IEnumerable<Element> ContentChildren => Items;
    public FlyoutBehavior FlyoutBehavior { get => GetFlyoutBehavior(this); set => SetFlyoutBehavior(this, value); }
    /// <summary>
    /// This is a plain property here, unlike MAUI's bindable FlyoutIsPresentedProperty. Setting it
    /// only stores the value, and nothing opens or closes.
    /// </summary>
    public bool FlyoutIsPresented { get; set; }
    public Color FlyoutBackgroundColor { get => (Color)GetValue(FlyoutBackgroundColorProperty); set => SetValue(FlyoutBackgroundColorProperty, value); }

    public ShellItem CurrentItem
    {
        get => GetValue(CurrentItemProperty) is ShellItem i && Items.Contains(i) && i.Shown ? i : Items.FirstOrDefault(x => x.Shown);
        set => SetValue(CurrentItemProperty, value);
    }

    public Page CurrentPage => CurrentItem?.CurrentItem?.TopPage;

    public ShellNavigationState CurrentState
    {
        get
        {
            var s = CurrentItem?.CurrentItem;
            var routes = new[] { CurrentItem?.Route, s?.Route, s?.CurrentItem?.Route }.Where(r => !Routing.IsImplicit(r))
                .Concat(s?.Stack.Pages.Select(p => Routing.GetRoute(p)).Where(r => !Routing.IsImplicit(r)) ?? Enumerable.Empty<string>());
            return new ShellNavigationState("//" + string.Join("/", routes));
        }
    }

    public event EventHandler<ShellNavigatingEventArgs> Navigating;
    public event EventHandler<ShellNavigatedEventArgs> Navigated;
    protected virtual void OnNavigating(ShellNavigatingEventArgs args) { }
    protected virtual void OnNavigated(ShellNavigatedEventArgs args) { }

    public static View GetTitleView(BindableObject obj) => (View)obj.GetValue(TitleViewProperty);
    public static void SetTitleView(BindableObject obj, View value) => obj.SetValue(TitleViewProperty, value);
    public static bool GetNavBarIsVisible(BindableObject obj) => (bool)obj.GetValue(NavBarIsVisibleProperty);
    public static void SetNavBarIsVisible(BindableObject obj, bool value) => obj.SetValue(NavBarIsVisibleProperty, value);
    public static bool GetNavBarHasShadow(BindableObject obj) => (bool)obj.GetValue(NavBarHasShadowProperty);
    public static void SetNavBarHasShadow(BindableObject obj, bool value) => obj.SetValue(NavBarHasShadowProperty, value);
    public static bool GetTabBarIsVisible(BindableObject obj) => (bool)obj.GetValue(TabBarIsVisibleProperty);
    public static void SetTabBarIsVisible(BindableObject obj, bool value) => obj.SetValue(TabBarIsVisibleProperty, value);
    public static PresentationMode GetPresentationMode(BindableObject obj) => (PresentationMode)obj.GetValue(PresentationModeProperty);
    public static void SetPresentationMode(BindableObject obj, PresentationMode value) => obj.SetValue(PresentationModeProperty, value);
    public static FlyoutBehavior GetFlyoutBehavior(BindableObject obj) => (FlyoutBehavior)obj.GetValue(FlyoutBehaviorProperty);
    public static void SetFlyoutBehavior(BindableObject obj, FlyoutBehavior value) => obj.SetValue(FlyoutBehaviorProperty, value);
    public static BackButtonBehavior GetBackButtonBehavior(BindableObject obj) => (BackButtonBehavior)obj.GetValue(BackButtonBehaviorProperty);
    public static void SetBackButtonBehavior(BindableObject obj, BackButtonBehavior behavior) => obj.SetValue(BackButtonBehaviorProperty, behavior);
    /// <summary>
    /// This stub has only setters for these colour attached properties. MAUI also offers matching
    /// getters such as GetBackgroundColor.
    /// </summary>
    public static void SetBackgroundColor(BindableObject obj, Color value) => obj.SetValue(BackgroundColorProperty, value);
    public static void SetForegroundColor(BindableObject obj, Color value) => obj.SetValue(ForegroundColorProperty, value);
    public static void SetTitleColor(BindableObject obj, Color value) => obj.SetValue(TitleColorProperty, value);
    public static void SetTabBarBackgroundColor(BindableObject obj, Color value) => obj.SetValue(TabBarBackgroundColorProperty, value);

    protected override bool OnBackButtonPressed()
    {
        if (CurrentPage?.SendBackButtonPressed() == true) return true;
        var section = CurrentItem?.CurrentItem;
        if (section == null || section.Stack.Pages.Count == 0) return false;
        _ = GoToAsync("..");
        return true;
    }

    static IEnumerable<BaseShellItem> Descendants(Element scope)
        => scope.Logical.OfType<BaseShellItem>().SelectMany(e => Descendants(e).Prepend(e));

    static ShellContent FirstContent(BaseShellItem e) => e switch
    {
        ShellContent c => c,
        ShellSection s => s.CurrentItem,
        ShellItem i => i.CurrentItem?.CurrentItem,
        _ => null,
    };

    async Task<bool> AskNavigating(ShellNavigationState target, ShellNavigationSource source, ShellNavigationState current)
    {
        var args = new ShellNavigatingEventArgs(current, target, source, true);
        OnNavigating(args);
        Navigating?.Invoke(this, args);
        foreach (var d in args.Deferrals) await d.Done.Task;
        return !args.Cancelled;
    }

    void Navigated_(ShellNavigationState previous, ShellNavigationSource source)
    {
        var args = new ShellNavigatedEventArgs(previous, CurrentState, source);
        OnNavigated(args);
        Navigated?.Invoke(this, args);
    }

    // Shows a content: its section and item become current (what a tab tap or an absolute route does).
    void Select(ShellContent content)
    {
        var section = (ShellSection)content.Parent;
        var item = (ShellItem)section.Parent;
        section.CurrentItem = content;
        item.CurrentItem = section;
        CurrentItem = item;
    }

    ShellNavigationSource SourceFor(ShellContent c)
    {
        var section = c.Parent as ShellSection;
        if (section?.Parent != CurrentItem) return ShellNavigationSource.ShellItemChanged;
        if (section != CurrentItem.CurrentItem) return ShellNavigationSource.ShellSectionChanged;
        return c != section.CurrentItem ? ShellNavigationSource.ShellContentChanged : ShellNavigationSource.Unknown;
    }

    // A tab chosen by the user; the shell asks OnNavigating first (Target "//Route", Source ShellSectionChanged).
    internal async void SelectByUser(BaseShellItem tab)
    {
        var content = FirstContent(tab) ?? throw new ArgumentException($"{tab} has no visible content.");
        var current = CurrentState;
        var source = content.Parent?.Parent == CurrentItem ? ShellNavigationSource.ShellSectionChanged : ShellNavigationSource.ShellItemChanged;
        var route = new[] { content.Route, content.Parent is BaseShellItem s ? s.Route : null }.FirstOrDefault(r => !Routing.IsImplicit(r)) ?? content.Route;
        if (!await AskNavigating(new ShellNavigationState("//" + route), source, current)) return;
        Select(content);
        Navigated_(current, source);
    }

    public Task GoToAsync(ShellNavigationState state) => GoToAsync(state, true, null);
    public Task GoToAsync(ShellNavigationState state, bool animate) => GoToAsync(state, animate, null);
    public Task GoToAsync(ShellNavigationState state, IDictionary<string, object> parameters) => GoToAsync(state, true, parameters);

    /// <summary>
    /// The animate flag is ignored here, and page changes take effect at once. MAUI animates the
    /// transition when the flag is true.
    /// </summary>
    public async Task GoToAsync(ShellNavigationState state, bool animate, IDictionary<string, object> parameters)
    {
        var text = state.Location.OriginalString;
        var q = text.IndexOf('?');
        var path = q < 0 ? text : text[..q];
        var query = new Dictionary<string, object>();
        if (q >= 0)
            foreach (var pair in text[(q + 1)..].Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=', 2);
                query[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
        if (parameters != null) foreach (var kv in parameters) query[kv.Key] = kv.Value;

        var segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
        var current = CurrentState;
        ShellContent target = null;
        var modals = Window.Of(this)?.Modal;
        int pops = 0, modalPops = 0, modal = modals?.Count ?? 0;
        var pushes = new List<string>();
        var section = CurrentItem?.CurrentItem;
        ShellNavigationSource source;

        if (path.StartsWith('/'))
        {
            Element scope = this;
            int i = 0;
            for (; i < segments.Length; i++)
            {
                var found = Descendants(scope).FirstOrDefault(e => e.Route == segments[i]);
                if (found == null) break;
                scope = found;
            }
            target = scope is BaseShellItem b ? FirstContent(b) : null;
            if (target == null) throw new ArgumentException($"unable to figure out route for: {text}", nameof(state));
            pushes.AddRange(segments.Skip(i));
            section = (ShellSection)target.Parent;
            source = SourceFor(target);
            if (source == ShellNavigationSource.Unknown)
                source = pushes.Count > 0 ? ShellNavigationSource.Push : section.Stack.Pages.Count > 0 ? ShellNavigationSource.PopToRoot : ShellNavigationSource.Unknown;
        }
        else
        {
            if (section == null) throw new InvalidOperationException("The shell has no current section.");
            int stack = section.Stack.Pages.Count;
            foreach (var s in segments)
            {
                if (s == "..")
                {
                    if (pushes.Count > 0) pushes.RemoveAt(pushes.Count - 1);
                    else if (modalPops < modal) modalPops++;
                    else if (pops < stack) pops++;
                    else break; // as MAUI: past the root page the rest of the route is dropped
                }
                else if (s != ".") pushes.Add(s);
            }
            source = pushes.Count > 0 ? ShellNavigationSource.Push : pops == stack && pops > 1 ? ShellNavigationSource.PopToRoot : ShellNavigationSource.Pop;
        }

        var pages = pushes.Select(r => (r, Routing.Create(r) ?? throw new ArgumentException($"unable to figure out route for: {r}", nameof(state)))).ToList();
        if (!await AskNavigating(state, source, current)) return;

        foreach (var (r, p) in pages) Routing.SetRoute(p, r);
        var last = pages.Count > 0 ? pages[^1].Item2 : target?.GetOrCreatePage() ?? (modalPops < modal ? modals[modal - modalPops - 1] : pops < section.Stack.Pages.Count ? section.Stack.Pages[^(pops + 1)] : section.Stack.Root);
        if (query.Count > 0 && last != null) ApplyQuery(last, query);

        var gone = new List<Page>();
        Window.Change(this, () =>
        {
            if (target != null)
            {
                gone.AddRange(section.Stack.Pages);
                section.Stack.Pages.Clear();
                Select(target);
            }
            for (int i = 0; i < modalPops; i++)
            {
                gone.Add(modals[^1]);
                modals.RemoveAt(modals.Count - 1);
            }
            for (int i = 0; i < pops; i++)
            {
                gone.Add(section.Stack.Pages[^1]);
                section.Stack.Pages.RemoveAt(section.Stack.Pages.Count - 1);
            }
            foreach (var (_, p) in pages) { section.Stack.Pages.Add(p); p.Parent = section; }
        });
        foreach (var p in gone) if (p.Parent == section || p.Parent is Window) p.Parent = null;
        Navigated_(current, source);
    }

    // Query parameters go to [QueryProperty] properties and IQueryAttributable, on the page and on its BindingContext.
    internal static void ApplyQuery(Page page, IDictionary<string, object> query)
    {
        foreach (var o in new[] { page, page.BindingContext }.Where(o => o != null).Distinct())
        {
            foreach (var a in o.GetType().GetCustomAttributes<QueryPropertyAttribute>(true))
            {
                if (!query.TryGetValue(a.QueryId, out var v)) continue;
                var p = o.GetType().GetProperty(a.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                p?.SetValue(o, Xaml.TypeConversion.Convert(v, p.PropertyType));
            }
            (o as IQueryAttributable)?.ApplyQueryAttributes(query);
        }
    }
}
