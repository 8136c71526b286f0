using Maui.StandIn;
using ZenvoNo.Host;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenvoNo.Mobile.Tests;

// Each test starts the back end replacement and the app through the host's Session, with a fresh app-data folder.
public abstract class AppSession : IAsyncLifetime
{
    protected Session Session { get; private set; }
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own empty temporary folder.
    /// </summary>
    protected string AppData { get; } = Directory.CreateTempSubdirectory("zenvono-test-").FullName;

    public virtual async Task InitializeAsync() => Session = await Session.StartAsync(AppData);

    public async Task DisposeAsync()
    {
        await Session.DisposeAsync();
        // DeviceState and Dialogs are static and outlive the session, so they are reset after each
        // test; this is also why the assembly runs tests one at a time.
        DeviceState.Reset();
        Dialogs.Clear();
    }

    // Runs the commands one by one and returns the screen after the last one.
    protected string Run(params string[] commands)
    {
        // The screen is read first so that a call with no commands still returns the current
        // screen.
        var screen = Session.Show();
        foreach (var command in commands) screen = Session.Execute(command);
        return screen;
    }

    protected string LogIn(string user, string password) =>
        Run($"type txtUsername {user}", $"type txtPassword {password}", "tap LOG IN");
}
