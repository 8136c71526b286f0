// Stand-in control surface (no MAUI counterpart): dialogs that wait for the host's answer, and the device state the host sets and reads.
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;

namespace Maui.StandIn;

public enum DialogKind { Alert, ActionSheet, Prompt }

public sealed class Dialog
{
    internal readonly TaskCompletionSource<string> Result = new(TaskCreationOptions.RunContinuationsAsynchronously);
    public DialogKind Kind { get; init; }
    public Page Page { get; init; }
    public string Title { get; init; }
    public string Message { get; init; }
    public string Accept { get; init; }
    public string Cancel { get; init; }
    public string Destruction { get; init; }
    public IReadOnlyList<string> Buttons { get; init; } = Array.Empty<string>();
    public string Placeholder { get; init; }
    public string InitialValue { get; init; }
    public bool IsAnswered { get; private set; }
    public string Answer { get; private set; }

    // The buttons a person can press, in screen order.
    public IReadOnlyList<string> Choices => Kind switch
    {
        DialogKind.ActionSheet => new[] { Destruction }.Concat(Buttons).Append(Cancel).Where(b => b != null).ToList(),
        _ => new[] { Accept, Cancel }.Where(b => b != null).ToList(),
    };

    internal void Complete(string answer)
    {
        IsAnswered = true;
        Answer = answer;
        Result.TrySetResult(answer);
    }

    public override string ToString()
    {
        var text = $"[{Kind}] {Title}";
        if (!string.IsNullOrEmpty(Message)) text += $": {Message}";
        if (Kind == DialogKind.Prompt && Placeholder != null) text += $" (placeholder: {Placeholder})";
        return text + " | " + string.Join(" | ", Choices);
    }
}

public static class Dialogs
{
    static readonly List<Dialog> pending = new(), log = new();

    public static event Action<Dialog> Shown;

    // The oldest dialog that waits for an answer, or null.
    public static Dialog Pending { get { lock (pending) return pending.FirstOrDefault(); } }
    public static IReadOnlyList<Dialog> Log { get { lock (pending) return log.ToList(); } }

    internal static Task<string> Show(Dialog d)
    {
        lock (pending) { pending.Add(d); log.Add(d); }
        Shown?.Invoke(d);
        Ui.Context.Wake();
        return d.Result.Task;
    }

    // Answers the pending dialog: a button's text, or for a prompt the text typed (its cancel button's text cancels); then pumps the UI.
    public static void Answer(string answer)
    {
        var d = Pending ?? throw new InvalidOperationException("No dialog is waiting for an answer.");
        string result;
        if (d.Kind == DialogKind.Prompt)
            result = answer == d.Cancel ? null : answer;
        else
            result = d.Choices.FirstOrDefault(c => string.Equals(c, answer, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException($"'{answer}' is not a button of {d}");
        lock (pending) pending.Remove(d);
        Ui.Run(() => d.Complete(result));
    }

    // Forgets pending dialogs (unanswered) and the log, e.g. between tests.
    public static void Clear() { lock (pending) { pending.Clear(); log.Clear(); } }

    // Presses the cancel button of the pending dialog.
    public static void Cancel() => Answer(Pending?.Cancel ?? throw new InvalidOperationException("The pending dialog has no cancel button."));
}

public static class DeviceState
{
    static readonly List<string> log = new();
    static NetworkAccess network = NetworkAccess.Internet;
    internal static readonly Dictionary<Type, PermissionStatus> Permissions = new();

    // Network access the device reports; a change raises Connectivity.ConnectivityChanged.
    public static NetworkAccess NetworkAccess
    {
        get => network;
        set { if (network == value) return; network = value; Connectivity.Raise(); }
    }

    // What the user answers to a permission request.
    public static PermissionStatus PermissionAnswer { get; set; } = PermissionStatus.Granted;

    // The device's location (null: none known) and the photo file the camera returns (null: the user cancels).
    public static Microsoft.Maui.Devices.Sensors.Location Location { get; set; }
    public static string PhotoFile { get; set; }

    // Places the device's geocoder knows, by name (an address naming one resolves to it).
    public static Dictionary<string, Microsoft.Maui.Devices.Sensors.Location> Places { get; } = new(StringComparer.OrdinalIgnoreCase);

    public static string AppName { get; set; } = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "App";
    public static string AppVersion { get; set; } = "1.0";

    // Things the app asked the device to show or do (settings opened, toasts, launched URIs, calls, sounds).
    public static IReadOnlyList<string> Log { get { lock (log) return log.ToList(); } }
    public static event Action<string> Logged;

    public static void Record(string what)
    {
        lock (log) log.Add(what);
        Logged?.Invoke(what);
    }

    public static void ClearLog() { lock (log) log.Clear(); }

    // Back to a fresh device: network on, permissions granted on request and not yet asked, no location or photo, empty log.
    public static void Reset()
    {
        NetworkAccess = NetworkAccess.Internet;
        PermissionAnswer = PermissionStatus.Granted;
        lock (Permissions) Permissions.Clear();
        Location = null;
        lock (Places) Places.Clear();
        PhotoFile = null;
        ClearLog();
    }
}
