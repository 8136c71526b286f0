// Stands in for Microsoft.Maui.Dispatching (IDispatcher, timers) on the stand-in's UI thread.
using Maui.StandIn;

namespace Microsoft.Maui.Dispatching;

public interface IDispatcher
{
    bool IsDispatchRequired { get; }
    bool Dispatch(Action action);
    bool DispatchDelayed(TimeSpan delay, Action action);
    IDispatcherTimer CreateTimer();
}

public interface IDispatcherTimer
{
    TimeSpan Interval { get; set; }
    bool IsRepeating { get; set; }
    bool IsRunning { get; }
    event EventHandler Tick;
    void Start();
    void Stop();
}

public sealed class Dispatcher : IDispatcher
{
    static readonly Dispatcher instance = new();
    /// <summary>
    /// Returns one shared dispatcher for every thread, where MAUI gives null on a thread that has
    /// no dispatcher.
    /// </summary>
    public static IDispatcher GetForCurrentThread() => instance;
    public bool IsDispatchRequired => !Ui.IsUiThread;
    public bool Dispatch(Action action) { Ui.Context.Post(_ => action(), null); return true; }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Timer t = null;
        t = new Timer(_ => { t.Dispose(); Dispatch(action); }, null, delay, Timeout.InfiniteTimeSpan);
        return true;
    }

    public IDispatcherTimer CreateTimer() => new UiTimer();

    sealed class UiTimer : IDispatcherTimer
    {
        Timer timer;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            var period = Interval <= TimeSpan.Zero ? TimeSpan.FromMilliseconds(1) : Interval;
            timer = new Timer(_ => Ui.Context.Post(__ =>
            {
                if (timer == null) return;
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }, null), null, period, IsRepeating ? period : Timeout.InfiniteTimeSpan);
        }

        public void Stop() { timer?.Dispose(); timer = null; }
    }
}

public static class DispatcherExtensions
{
    public static Task<T> DispatchAsync<T>(this IDispatcher dispatcher, Func<T> func) => dispatcher.DispatchAsync(() => Task.FromResult(func()));
    public static Task DispatchAsync(this IDispatcher dispatcher, Action action) => dispatcher.DispatchAsync(() => { action(); return true; });
    public static Task DispatchAsync(this IDispatcher dispatcher, Func<Task> funcTask) => dispatcher.DispatchAsync(async () => { await funcTask(); return true; });

    public static Task<T> DispatchAsync<T>(this IDispatcher dispatcher, Func<Task<T>> funcTask)
    {
        if (!dispatcher.IsDispatchRequired)
        {
            try { return funcTask(); }
            catch (Exception ex) { return Task.FromException<T>(ex); }
        }
        var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        dispatcher.Dispatch(async () =>
        {
            try { tcs.SetResult(await funcTask()); }
            catch (Exception ex) { tcs.SetException(ex); }
        });
        return tcs.Task;
    }

    public static void StartTimer(this IDispatcher dispatcher, TimeSpan interval, Func<bool> callback)
    {
        var t = dispatcher.CreateTimer();
        t.Interval = interval;
        t.Tick += (s, e) => { if (!callback()) t.Stop(); };
        t.Start();
    }
}
