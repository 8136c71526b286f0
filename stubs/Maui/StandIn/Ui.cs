// Stand-in control surface (no MAUI counterpart): the app's UI thread, app start, current page, back and tab selection for the host and tests.
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Maui.StandIn;

// The app's main thread: work posted here runs when a host thread pumps it through Ui.Run / Ui.RunUntilIdle.
sealed class UiContext : SynchronizationContext
{
    readonly Queue<(SendOrPostCallback, object)> queue = new();
    internal int Outstanding;
    internal int Thread = -1;

    public override void Post(SendOrPostCallback d, object state)
    {
        lock (queue) { queue.Enqueue((d, state)); Monitor.PulseAll(queue); }
    }

    public override void Send(SendOrPostCallback d, object state)
    {
        if (Ui.IsUiThread) { d(state); return; }
        using var done = new ManualResetEventSlim();
        ExceptionDispatchInfo error = null;
        Post(_ => { try { d(state); } catch (Exception ex) { error = ExceptionDispatchInfo.Capture(ex); } finally { done.Set(); } }, null);
        done.Wait();
        error?.Throw();
    }

    public override void OperationStarted() => Interlocked.Increment(ref Outstanding);

    public override void OperationCompleted()
    {
        Interlocked.Decrement(ref Outstanding);
        lock (queue) Monitor.PulseAll(queue);
    }

    public override SynchronizationContext CreateCopy() => this;

    internal bool TryTake(out (SendOrPostCallback, object) item) { lock (queue) return queue.TryDequeue(out item); }
    internal bool Empty { get { lock (queue) return queue.Count == 0; } }
    internal void Wait(TimeSpan t) { lock (queue) if (queue.Count == 0) Monitor.Wait(queue, t); }
    internal void Wake() { lock (queue) Monitor.PulseAll(queue); }
}

// HTTP requests in flight (System.Net.Http's diagnostics): a call the app does not await keeps the UI busy while it runs
// and for a moment after, while its continuation is on its way to the UI thread.
sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
{
    internal static int InFlight;
    internal static long LastEnd;
    static IDisposable subscription;

    internal static void Start() => subscription ??= DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
    internal static bool Quiet => Volatile.Read(ref InFlight) <= 0 && Environment.TickCount64 - Interlocked.Read(ref LastEnd) > 50;

    public void OnNext(DiagnosticListener listener)
    {
        if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
    }

    public void OnNext(KeyValuePair<string, object> e)
    {
        if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref InFlight);
        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
        {
            Interlocked.Exchange(ref LastEnd, Environment.TickCount64);
            Interlocked.Decrement(ref InFlight);
        }
    }

    public void OnCompleted() { }
    public void OnError(Exception error) { }
}

public static class Ui
{
    internal static readonly UiContext Context = new();
    static readonly object pumpLock = new();
    static readonly List<Exception> errors = new();

    // How long Ui.Run waits for the app to become idle.
    public static TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

    public static bool IsUiThread => Environment.CurrentManagedThreadId == Context.Thread;

    // Runs code on the UI thread, then pumps until idle; rethrows what the UI thread threw; TimeoutException if it doesn't settle.
    public static void Run(Action action)
    {
        if (!Pump(action, null, Timeout)) throw new TimeoutException(Busy());
    }

    public static void Run(Func<Task> action)
    {
        Task task = null;
        if (!Pump(() => task = action(), () => task, Timeout)) throw new TimeoutException(Busy());
        if (task is { IsFaulted: true }) ExceptionDispatchInfo.Capture(task.Exception.InnerExceptions[0]).Throw();
    }

    // Pumps until no work is queued and no async-void operation is outstanding (or a dialog waits for its answer); false on timeout.
    public static bool RunUntilIdle(TimeSpan timeout) => Pump(null, null, timeout);

    // Pumps for the whole duration (time passes for timers and delays), then until idle.
    public static void RunFor(TimeSpan duration)
    {
        if (!Pump(null, null, duration + Timeout, DateTime.UtcNow + duration)) throw new TimeoutException(Busy());
    }

    static string Busy() => $"The UI did not become idle within {Timeout}: {Context.Outstanding} async operation(s) still running.";

    // Idle also while a dialog or a popup waits for the user.
    static bool Idle(Func<Task> task) => Context.Empty && (Dialogs.Pending != null || CurrentPage is PopupPage || (Context.Outstanding <= 0 && HttpWatch.Quiet && task?.Invoke() is null or { IsCompleted: true }));

    static bool Pump(Action first, Func<Task> task, TimeSpan timeout, DateTime notBefore = default)
    {
        lock (pumpLock)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Context);
            Context.Thread = Environment.CurrentManagedThreadId;
            try
            {
                if (first != null) Execute(_ => first(), null);
                var deadline = DateTime.UtcNow + timeout;
                while (true)
                {
                    while (Context.TryTake(out var item)) Execute(item.Item1, item.Item2);
                    if (Idle(task) && DateTime.UtcNow >= notBefore) return true;
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) return false;
                    Context.Wait(left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50));
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
                if (errors.Count > 0)
                {
                    var list = errors.ToList();
                    errors.Clear();
                    if (list.Count == 1) ExceptionDispatchInfo.Capture(list[0]).Throw();
                    throw new AggregateException(list);
                }
            }
        }
    }

    static void Execute(SendOrPostCallback d, object state)
    {
        try { d(state); }
        catch (Exception ex) { errors.Add(ex); }
    }

    // Starts the app the way the platform does: the Application that UseMauiApp registered, its first window, its first page.
    public static Application StartApp(MauiApp app)
    {
        HttpWatch.Start();
        Application result = null;
        Run(() =>
        {
            result = app.Services.GetService<IApplication>() as Application
                ?? throw new InvalidOperationException("No Application registered: call UseMauiApp<TApp>() on the builder.");
            Application.Current = result;
            result.OpenWindow(result.CreateWindowFor(null));
        });
        return result;
    }

    public static Window Window => Application.Current?.Windows.FirstOrDefault();

    // The page the user sees: top of the modal stack, else the Shell's current section top, a NavigationPage's top, or the window page.
    public static Page CurrentPage => Window?.VisiblePages().LastOrDefault();

    public static Shell CurrentShell => Window?.Page as Shell;

    // The tabs of the current shell item that the user sees.
    public static IReadOnlyList<ShellSection> Tabs => CurrentShell?.CurrentItem?.Items.Where(s => s.IsVisible && s.Items.Any(c => c.IsVisible)).ToList() ?? new List<ShellSection>();

    // The hardware back button.
    public static void Back() => Run(() => Window?.SendBack());

    // A tab tapped by the user (Shell asks OnNavigating with Source ShellSectionChanged first).
    public static void SelectTab(BaseShellItem tab) => Run(() => (CurrentShell ?? throw new InvalidOperationException("No Shell is shown.")).SelectByUser(tab));

    // Text typed by the user into an Entry, Editor or SearchBar (bindings stay; TextChanged fires).
    public static void Type(InputView view, string text) => Run(() =>
    {
        if (!view.IsEnabled || view.IsReadOnly) throw new InvalidOperationException($"{view} does not take input.");
        view.Focus();
        view.SetValueFromRenderer(InputView.TextProperty, text);
    });

    // Picks a value the way the user does (Picker item, DatePicker date, Switch, CheckBox, RadioButton, CollectionView/ListView row ...).
    public static void Select(BindableObject view, BindableProperty property, object value) => Run(() => view.SetValueFromRenderer(property, value));

    // A tap on an element: buttons click, other views run their tap gesture recognizers.
    public static void Tap(Element element) => Run(() =>
    {
        switch (element)
        {
            case Button b: b.SendClicked(); break;
            case ImageButton ib: ib.SendClicked(); break;
            case ToolbarItem t: t.SendClicked(); break;
            case View v when v.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) g.SendTapped(v);
                break;
            default: throw new InvalidOperationException($"{element} can't be tapped.");
        }
    });
}
