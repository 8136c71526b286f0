// Stands in for MAUI's pages, page lifecycle, navigation stacks (INavigation, NavigationPage, modal stack), Window and Application.
using Maui.StandIn;
using Microsoft.Maui.ApplicationModel;

namespace Microsoft.Maui.Controls;

public interface INavigation
{
    IReadOnlyList<Page> ModalStack { get; }
    IReadOnlyList<Page> NavigationStack { get; }
    void InsertPageBefore(Page page, Page before);
    Task<Page> PopAsync();
    Task<Page> PopAsync(bool animated);
    Task<Page> PopModalAsync();
    Task<Page> PopModalAsync(bool animated);
    Task PopToRootAsync();
    Task PopToRootAsync(bool animated);
    Task PushAsync(Page page);
    Task PushAsync(Page page, bool animated);
    Task PushModalAsync(Page page);
    Task PushModalAsync(Page page, bool animated);
    void RemovePage(Page page);
}

public class NavigationEventArgs(Page page) : EventArgs
{
    public Page Page { get; } = page;
}

public enum NavigationType { Push, Pop, PopToRoot, Insert, Remove, PageSwap }

public sealed class NavigatedToEventArgs : EventArgs
{
    internal NavigatedToEventArgs(Page previousPage) => PreviousPage = previousPage;
    public Page PreviousPage { get; }
}

public sealed class NavigatingFromEventArgs : EventArgs
{
    internal NavigatingFromEventArgs(Page destinationPage) => DestinationPage = destinationPage;
    public Page DestinationPage { get; }
}

public sealed class NavigatedFromEventArgs : EventArgs
{
    internal NavigatedFromEventArgs(Page destinationPage) => DestinationPage = destinationPage;
    public Page DestinationPage { get; }
    /// <summary>
    /// Always PageSwap here, whatever the navigation was; in MAUI it tells whether the page was
    /// left by a push, pop, pop to root, insert, remove or page swap.
    /// </summary>
    public NavigationType NavigationType => NavigationType.PageSwap;
}

// A page stack: NavigationPage and ShellSection.
abstract class PageStack(Element owner)
{
    public readonly List<Page> Pages = new();
    public Element Owner => owner;
    public virtual Page Root => Pages.FirstOrDefault();
    public IReadOnlyList<Page> All => (Root is { } r && !Pages.Contains(r) ? Pages.Prepend(r) : Pages).ToList();
    public virtual int MinCount => 1;

    public Task Push(Page page)
    {
        ArgumentNullException.ThrowIfNull(page);
        if (All.Contains(page)) throw new InvalidOperationException("Page must not already be in the navigation stack.");
        Window.Change(owner, () => { Pages.Add(page); page.Parent = owner; });
        return Task.CompletedTask;
    }

    public Task<Page> Pop()
    {
        if (Pages.Count < MinCount + 1) return Task.FromResult<Page>(null);
        var page = Pages[^1];
        Window.Change(owner, () => Pages.RemoveAt(Pages.Count - 1));
        if (page.Parent == owner) page.Parent = null;
        return Task.FromResult(page);
    }

    public Task PopToRoot()
    {
        var gone = Pages.Skip(MinCount).ToList();
        Window.Change(owner, () => Pages.RemoveRange(MinCount, gone.Count));
        foreach (var p in gone) if (p.Parent == owner) p.Parent = null;
        return Task.CompletedTask;
    }

    public void Insert(Page page, Page before)
    {
        // A page already in the stack is not rejected here, unlike MAUI, which throws when such a
        // page is inserted.
        int i = Pages.IndexOf(before);
        if (i < 0) throw new ArgumentException("before must be in the navigation stack", nameof(before));
        Pages.Insert(i, page);
        page.Parent = owner;
    }

    public void Remove(Page page)
    {
        if (Pages.IndexOf(page) < MinCount) throw new InvalidOperationException("Cannot remove the root page.");
        Window.Change(owner, () => Pages.Remove(page));
        if (page.Parent == owner) page.Parent = null;
    }
}

// The Navigation of an element: the stack of its NavigationPage or Shell section, and its window's modal stack.
sealed class PageNavigation(Element element) : INavigation
{
    PageStack Stack
    {
        get
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is NavigationPage np) return np.Stack;
                if (e is ShellSection s) return s.Stack;
                if (e is Shell sh) return sh.CurrentItem?.CurrentItem?.Stack;
                if (e is Window) break;
            }
            return null;
        }
    }

    PageStack Need => Stack ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
    Window Window => Window.Of(element) ?? Application.Current?.Windows.FirstOrDefault();

    public IReadOnlyList<Page> ModalStack => Window?.Modal.ToList() ?? new List<Page>();
    public IReadOnlyList<Page> NavigationStack => Stack?.All ?? (element is Page p ? new[] { p } : Array.Empty<Page>());
    public void InsertPageBefore(Page page, Page before) => Need.Insert(page, before);
    public Task<Page> PopAsync() => Pop();
    public Task<Page> PopAsync(bool animated) => Pop();
    public Task PopToRootAsync() => Need.PopToRoot();
    public Task PopToRootAsync(bool animated) => Need.PopToRoot();
    public Task PushAsync(Page page) => Need.Push(page);
    public Task PushAsync(Page page, bool animated) => Need.Push(page);
    public void RemovePage(Page page) => Need.Remove(page);
    public Task PushModalAsync(Page page) => PushModalAsync(page, true);

    // In a Shell, PopAsync is GoToAsync(".."), which works on the stack flattened with the modal stack: the top modal page goes first.
    async Task<Page> Pop()
    {
        if (Need.Owner is not ShellSection { Parent.Parent: Shell shell } || Window is not { Modal.Count: > 0 } w) return await Need.Pop();
        var page = w.Modal[^1];
        await shell.GoToAsync("..");
        return page;
    }
    public Task<Page> PopModalAsync() => PopModalAsync(true);

    public Task PushModalAsync(Page page, bool animated)
    {
        var w = Window ?? throw new InvalidOperationException("No window to show a modal page in.");
        Window.Change(w, () => { w.Modal.Add(page); page.Parent = w; });
        return Task.CompletedTask;
    }

    public Task<Page> PopModalAsync(bool animated)
    {
        var w = Window;
        if (w == null || w.Modal.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
        var page = w.Modal[^1];
        Window.Change(w, () => w.Modal.RemoveAt(w.Modal.Count - 1));
        if (page.Parent == w) page.Parent = null;
        return Task.FromResult(page);
    }
}

public class Page : VisualElement
{
    public static readonly BindableProperty TitleProperty = Bp.Of<string>(nameof(Title), typeof(Page));
    public static readonly BindableProperty IconImageSourceProperty = Bp.Of<ImageSource>(nameof(IconImageSource), typeof(Page));
    public static readonly BindableProperty IsBusyProperty = Bp.Of<bool>(nameof(IsBusy), typeof(Page));
    public static readonly BindableProperty PaddingProperty = Bp.Of<Thickness>(nameof(Padding), typeof(Page));
    public static readonly BindableProperty BackgroundImageSourceProperty = Bp.Of<ImageSource>(nameof(BackgroundImageSource), typeof(Page));
    IList<ToolbarItem> toolbarItems;
    bool appeared;

    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
    public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public ImageSource BackgroundImageSource { get => (ImageSource)GetValue(BackgroundImageSourceProperty); set => SetValue(BackgroundImageSourceProperty, value); }
    public IList<ToolbarItem> ToolbarItems => toolbarItems ??= new ElementCollection<ToolbarItem>(this);

    public event EventHandler Appearing, Disappearing;
    public event EventHandler<NavigatedToEventArgs> NavigatedTo;
    public event EventHandler<NavigatingFromEventArgs> NavigatingFrom;
    public event EventHandler<NavigatedFromEventArgs> NavigatedFrom;

    internal bool HasAppeared => appeared;

    public void SendAppearing()
    {
        if (appeared) return;
        appeared = true;
        OnAppearing();
        Appearing?.Invoke(this, EventArgs.Empty);
    }

    public void SendDisappearing()
    {
        if (!appeared) return;
        appeared = false;
        OnDisappearing();
        Disappearing?.Invoke(this, EventArgs.Empty);
    }

    internal void SendNavigatingFrom(Page to) { var a = new NavigatingFromEventArgs(to); OnNavigatingFrom(a); NavigatingFrom?.Invoke(this, a); }
    internal void SendNavigatedFrom(Page to) { var a = new NavigatedFromEventArgs(to); OnNavigatedFrom(a); NavigatedFrom?.Invoke(this, a); }
    internal void SendNavigatedTo(Page from) { var a = new NavigatedToEventArgs(from); OnNavigatedTo(a); NavigatedTo?.Invoke(this, a); }

    protected virtual void OnAppearing() { }
    protected virtual void OnDisappearing() { }
    protected virtual void OnNavigatedTo(NavigatedToEventArgs args) { }
    protected virtual void OnNavigatingFrom(NavigatingFromEventArgs args) { }
    protected virtual void OnNavigatedFrom(NavigatedFromEventArgs args) { }
    protected virtual bool OnBackButtonPressed() => false;
    public bool SendBackButtonPressed() => OnBackButtonPressed();
    /// <summary>
    /// Does nothing in this stub, which has no layout pass; in MAUI it makes the page lay out its
    /// content again.
    /// </summary>
    public void ForceLayout() { }
    public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform => new PlatformElementConfiguration<T, Page>(this);

    public Task DisplayAlert(string title, string message, string cancel) => Show(DialogKind.Alert, title, message, null, cancel);

    public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        => await Show(DialogKind.Alert, title, message, accept, cancel) == accept;

    public Task DisplayAlertAsync(string title, string message, string cancel) => DisplayAlert(title, message, cancel);
    public Task<bool> DisplayAlertAsync(string title, string message, string accept, string cancel) => DisplayAlert(title, message, accept, cancel);

    public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        => Dialogs.Show(new Dialog { Kind = DialogKind.ActionSheet, Page = this, Title = title, Cancel = cancel, Destruction = destruction, Buttons = buttons ?? Array.Empty<string>() });

    public Task<string> DisplayActionSheetAsync(string title, string cancel, string destruction, params string[] buttons) => DisplayActionSheet(title, cancel, destruction, buttons);

    /// <summary>
    /// maxLength and keyboard are ignored here, unlike MAUI, which limits the entry's length and
    /// picks the soft keyboard from them.
    /// </summary>
    public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null,
        int maxLength = -1, Keyboard keyboard = default, string initialValue = "")
        => Dialogs.Show(new Dialog { Kind = DialogKind.Prompt, Page = this, Title = title, Message = message, Accept = accept, Cancel = cancel, Placeholder = placeholder, InitialValue = initialValue });

    Task<string> Show(DialogKind kind, string title, string message, string accept, string cancel)
        => Dialogs.Show(new Dialog { Kind = kind, Page = this, Title = title, Message = message, Accept = accept, Cancel = cancel });

    internal virtual IEnumerable<Element> ContentChildren => Enumerable.Empty<Element>();
    internal override IEnumerable<Element> VisualChildren => new Element[] { Shell.GetTitleView(this) ?? NavigationPage.GetTitleView(this) }.Concat(ContentChildren);
}

public class TemplatedPage : Page
{
    public static readonly BindableProperty ControlTemplateProperty = Bp.Of<ControlTemplate>(nameof(ControlTemplate), typeof(TemplatedPage));
    public ControlTemplate ControlTemplate { get => (ControlTemplate)GetValue(ControlTemplateProperty); set => SetValue(ControlTemplateProperty, value); }
}

[ContentProperty(nameof(Content))]
public class ContentPage : TemplatedPage
{
    public static readonly BindableProperty ContentProperty = ContentHolder.Content(typeof(ContentPage));
    public static readonly BindableProperty HideSoftInputOnTappedProperty = Bp.Of<bool>(nameof(HideSoftInputOnTapped), typeof(ContentPage));
    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public bool HideSoftInputOnTapped { get => (bool)GetValue(HideSoftInputOnTappedProperty); set => SetValue(HideSoftInputOnTappedProperty, value); }
    internal override IEnumerable<Element> ContentChildren => new[] { Content };
}

public class NavigationPage : Page
{
    public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
    public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
    public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.CreateAttached("BackButtonTitle", typeof(string), typeof(NavigationPage), null);
    public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null,
        propertyChanged: (b, o, n) => { if (o is Element e && e.Parent == b) e.Parent = null; if (n is Element v) v.Parent = (Element)b; });
    public static readonly BindableProperty BarBackgroundColorProperty = Bp.Of<Graphics.Color>(nameof(BarBackgroundColor), typeof(NavigationPage));
    public static readonly BindableProperty BarTextColorProperty = Bp.Of<Graphics.Color>(nameof(BarTextColor), typeof(NavigationPage));

    sealed class NavStack(NavigationPage owner) : PageStack(owner);
    internal readonly PageStack Stack;

    public NavigationPage() => Stack = new NavStack(this);

    public NavigationPage(Page root) : this()
    {
        Stack.Pages.Add(root);
        root.Parent = this;
    }

    public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
    public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
    public static bool GetHasBackButton(Page page) => (bool)page.GetValue(HasBackButtonProperty);
    public static void SetHasBackButton(Page page, bool value) => page.SetValue(HasBackButtonProperty, value);
    public static string GetBackButtonTitle(BindableObject page) => (string)page.GetValue(BackButtonTitleProperty);
    public static void SetBackButtonTitle(BindableObject page, string value) => page.SetValue(BackButtonTitleProperty, value);
    public static View GetTitleView(BindableObject bindable) => (View)bindable.GetValue(TitleViewProperty);
    public static void SetTitleView(BindableObject bindable, View value) => bindable.SetValue(TitleViewProperty, value);

    public Graphics.Color BarBackgroundColor { get => (Graphics.Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
    public Graphics.Color BarTextColor { get => (Graphics.Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
    public Page CurrentPage => Stack.Pages.LastOrDefault();
    public Page RootPage => Stack.Pages.FirstOrDefault();
    public Task PushAsync(Page page) => Stack.Push(page);
    public Task PushAsync(Page page, bool animated) => Stack.Push(page);
    public Task<Page> PopAsync() => Stack.Pop();
    public Task<Page> PopAsync(bool animated) => Stack.Pop();
    public Task PopToRootAsync() => Stack.PopToRoot();
    public Task PopToRootAsync(bool animated) => Stack.PopToRoot();
    internal override IEnumerable<Element> ContentChildren => new[] { CurrentPage };

    protected override bool OnBackButtonPressed()
    {
        if (CurrentPage?.SendBackButtonPressed() == true) return true;
        if (Stack.Pages.Count < 2) return false;
        _ = Stack.Pop();
        return true;
    }
}

public class FlyoutPage : Page
{
    Page flyout, detail;
    public Page Flyout { get => flyout; set { if (flyout != null) flyout.Parent = null; flyout = value; if (value != null) value.Parent = this; } }
    public Page Detail { get => detail; set => Window.Change(this, () => { if (detail != null) detail.Parent = null; detail = value; if (value != null) value.Parent = this; }); }
    public bool IsPresented { get; set; }
    internal override IEnumerable<Element> ContentChildren => new[] { Detail };
    protected override bool OnBackButtonPressed() => Detail?.SendBackButtonPressed() == true;
}

public class AppThemeChangedEventArgs(AppTheme appTheme) : EventArgs
{
    public AppTheme RequestedTheme { get; } = appTheme;
}

public class Window : NavigableElement, IWindow
{
    public static readonly BindableProperty TitleProperty = Bp.Of<string>(nameof(Title), typeof(Window));
    public static readonly BindableProperty PageProperty = Bp.Of<Page>(nameof(Page), typeof(Window), changed: (b, o, n) => ((Window)b).PageChanged((Page)o, (Page)n));
    internal readonly List<Page> Modal = new();
    List<Page> appeared = new();

    public Window() { }
    public Window(Page page) => Page = page;

    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public Page Page { get => (Page)GetValue(PageProperty); set => SetValue(PageProperty, value); }
    public event EventHandler Created, Activated, Deactivated, Stopped, Resumed, Destroying;
    internal override IEnumerable<Element> VisualChildren => Modal.Prepend(Page);

    void PageChanged(Page old, Page now)
    {
        if (old != null && old.Parent == this) old.Parent = null;
        if (now != null) now.Parent = this;
        UpdateLifecycle();
    }

    internal static Window Of(Element e)
    {
        for (; e != null; e = e.Parent) if (e is Window w) return w;
        return null;
    }

    // Runs a change of what is shown, then sends the lifecycle calls for it.
    internal static void Change(Element inWindow, Action change)
    {
        change();
        Of(inWindow)?.UpdateLifecycle();
    }

    static IEnumerable<Page> Chain(Page p)
    {
        for (; p != null; p = p switch { NavigationPage n => n.CurrentPage, Shell s => s.CurrentPage, FlyoutPage f => f.Detail, _ => null })
            yield return p;
    }

    // The pages shown now, from the window's page (or the top modal page) down to the one the user sees; a popup over a page
    // (Maui.StandIn.PopupPage) leaves the page's lifecycle alone.
    internal IReadOnlyList<Page> VisiblePages(bool popups = true) =>
        (Modal.LastOrDefault(m => popups || m is not PopupPage) is { } top ? Chain(top) : Chain(Page)).ToList();

    internal void UpdateLifecycle()
    {
        if (Parent == null) return;
        var now = VisiblePages(false).ToList();
        var old = appeared;
        appeared = now;
        Page from = old.LastOrDefault(), to = now.LastOrDefault();
        if (from != to && from != null) from.SendNavigatingFrom(to);
        foreach (var p in old.AsEnumerable().Reverse()) if (!appeared.Contains(p)) p.SendDisappearing();
        foreach (var p in now) if (appeared.Contains(p)) p.SendAppearing();
        if (from != to && appeared.LastOrDefault() == to)
        {
            from?.SendNavigatedFrom(to);
            to?.SendNavigatedTo(from);
        }
    }

    // The hardware back button: the top page may handle it, else the top modal page is closed (or the containers pop).
    internal void SendBack()
    {
        if (Modal.Count > 0)
        {
            if (!Modal[^1].SendBackButtonPressed()) Navigation.PopModalAsync();
            return;
        }
        // When no page handles back, this stub only records it and the app keeps running, where on
        // Android the app would close.
        if (Page?.SendBackButtonPressed() != true) DeviceState.Record("Back: app closed");
    }
}

public class Application : Element, IResourcesProvider, IApplication
{
    readonly List<Window> windows = new();
    ResourceDictionary resources;
    Page mainPage;
    AppTheme userTheme;

    public Application() => Current = this;

    public static Application Current { get; set; }
    public IReadOnlyList<Window> Windows => windows;
    public bool IsResourcesCreated => resources != null;

    public ResourceDictionary Resources
    {
        get => resources ??= new ResourceDictionary();
        set { resources = value; if (DynamicResources.Any) DynamicResources.Refresh(); }
    }

    public Page MainPage
    {
        get => windows.Count > 0 ? windows[0].Page : mainPage;
        set { if (windows.Count > 0) windows[0].Page = value; else mainPage = value; }
    }

    public AppTheme UserAppTheme
    {
        get => userTheme;
        set
        {
            if (userTheme == value) return;
            userTheme = value;
            OnPropertyChanged();
            AppThemeBinding.Refresh();
            RequestedThemeChanged?.Invoke(this, new AppThemeChangedEventArgs(RequestedTheme));
        }
    }

    public AppTheme RequestedTheme => userTheme != AppTheme.Unspecified ? userTheme : PlatformAppTheme;
    /// <summary>
    /// Always Light in this stub, whatever the system setting, where MAUI reports the device's
    /// current theme; so RequestedTheme differs from Light only when UserAppTheme is set, e.g.
    /// Dark.
    /// </summary>
    public AppTheme PlatformAppTheme => AppTheme.Light;
    public event EventHandler<AppThemeChangedEventArgs> RequestedThemeChanged;
    internal override IEnumerable<Element> VisualChildren => windows;

    protected virtual Window CreateWindow(IActivationState activationState)
        => mainPage != null ? new Window(mainPage) : throw new NotImplementedException("Either set MainPage or override CreateWindow.");

    internal Window CreateWindowFor(IActivationState state) => CreateWindow(state);

    public void OpenWindow(Window window)
    {
        windows.Add(window);
        window.Parent = this;
        window.UpdateLifecycle();
        if (windows.Count == 1) OnStart();
    }

    public void CloseWindow(Window window)
    {
        windows.Remove(window);
        window.Parent = null;
    }

    protected virtual void OnStart() { }
    protected virtual void OnSleep() { }
    protected virtual void OnResume() { }
    /// <summary>
    /// Only records the call; the process and its windows go on, unlike MAUI, where Quit ends the
    /// app.
    /// </summary>
    public void Quit() => DeviceState.Record("App quit");
}
