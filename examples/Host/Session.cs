/*
 * Drives the app from text commands. StartAsync starts two BackendServer instances and, unless a
 * directions URL is already set, a DirectionsServer. It puts their URLs into environment
 * variables, then creates and starts the app; DisposeAsync cancels pending dialogs and stops those
 * servers. Execute splits a line into a command word and its argument, finds the target on the
 * current page through Find (x:Name fields read by reflection, then visible text), changes it
 * inside Ui.Run and answers with Show. Show walks the visible element tree through Describe and
 * adds only the dialog and device log entries past logSeen and dialogSeen.
 */
using System.Reflection;
using System.Text;
using Maui.StandIn;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using BarcodeScanning;
using Syncfusion.Maui.SignaturePad;
using Syncfusion.Maui.Toolkit.SegmentedControl;
using Syncfusion.SfChart.XForms;
using ZenvoNo.Backend;
using ZenvoNo.Mobile;
using ZenvoNo.Mobile.Classes;

namespace ZenvoNo.Host;

// The host's part: starts the back end replacement (live and test), points the app at it, starts the app through
// MauiProgram, prints the page the user sees and carries out the user's commands.
public sealed class Session : IAsyncDisposable
{
    /// <summary>
    /// Two separate servers; the app is pointed at them through ZENVONO_API_URL and
    /// ZENVONO_API_URL_TEST.
    /// </summary>
    public BackendServer Live { get; private set; }
    public BackendServer Test { get; private set; }
    // The directions stand-in, unless the setting ZENVONO_DIRECTIONS_URL names a service already.
    DirectionsServer directions;
    /// <summary>
    /// Read once, when the type is first used, so the value StartAsync sets later does not count as
    /// given.
    /// </summary>
    static readonly string givenDirectionsUrl = Environment.GetEnvironmentVariable("ZENVONO_DIRECTIONS_URL");
    /// <summary>
    /// How many entries of DeviceState.Log and Dialogs.Log are already reported; StartAsync sets
    /// both to the counts at start, so earlier entries are never shown.
    /// </summary>
    int logSeen, dialogSeen;

    public static async Task<Session> StartAsync(string appData = null)
    {
        var session = new Session { Live = await BackendServer.StartAsync(), Test = await BackendServer.StartAsync() };
        Environment.SetEnvironmentVariable("ZENVONO_API_URL", session.Live.BaseUrl);
        Environment.SetEnvironmentVariable("ZENVONO_API_URL_TEST", session.Test.BaseUrl);
        // directions is set only here, so it stays null when a URL was given, and DisposeAsync
        // then has nothing of its own to stop.
        if (string.IsNullOrEmpty(givenDirectionsUrl))
            Environment.SetEnvironmentVariable("ZENVONO_DIRECTIONS_URL", (session.directions = await DirectionsServer.StartAsync()).BaseUrl);
        if (appData != null) Environment.SetEnvironmentVariable("ZENVONO_APPDATA", appData);
        // Passes true only when the stored isDev preference is exactly the string True; a missing
        // preference gives the empty default and so false.
        SharedClass.ChangeMasterConnection(Preferences.Get("isDev", "") == "True");
        session.logSeen = DeviceState.Log.Count;
        session.dialogSeen = Dialogs.Log.Count;
        Ui.StartApp(MauiProgram.CreateMauiApp());
        return session;
    }

    /// <summary>
    /// The dialog loop repeats until none is pending, so a dialog that opens when another is
    /// cancelled is cancelled too; only then are the servers stopped.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        while (Dialogs.Pending != null) Dialogs.Cancel();
        await Live.DisposeAsync();
        await Test.DisposeAsync();
        if (directions != null) await directions.DisposeAsync();
    }

    public const string Help = "commands: show | tap <name or text> | type <name or placeholder> <text> | select <name> <index (a date: days from today)> | " +
        "scan <code> | toggle <name> on|off | wait <seconds> | search <name> <text> | refresh | answer <button or text> | back | network on|off | permission granted|denied | " +
        "location <latitude> <longitude> [name of a place the geocoder finds there] | photo <file>|none | draw <x,y> <x,y> ... | quit";

    // Carries out one command line and returns what the screen shows afterwards.
    public string Execute(string line)
    {
        // At most two parts: the command word, then the rest of the line, which may hold spaces
        // (the text of type, the words of search).
        var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return Show();
        var arg = parts.Length > 1 ? parts[1] : "";
        switch (parts[0].ToLowerInvariant())
        {
            case "show": break;
            case "tap": Tap(arg); break;
            case "type":
                var (target, text) = Split(arg);
                Ui.Run(() => ((InputView)Find(target, e => e is InputView)).Text = text);
                break;
            case "select":
                var (name, index) = Split(arg);
                // The index is parsed in the current culture; for a date picker it counts days
                // from today.
                Ui.Run(() => Select(Find(name, e => e is SfSegmentedControl or Picker or ListView or DatePicker), int.Parse(index)));
                break;
            case "scan": Scan(arg); break;
            case "toggle":
                var (which, state) = Split(arg);
                Ui.Run(() => ((Switch)Find(which, e => e is Switch)).IsToggled = state == "on");
                break;
            // Seconds in invariant culture: wait 1.5 passes a span of 1.5 seconds to Ui.RunFor.
            case "wait": Ui.RunFor(TimeSpan.FromSeconds(double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture))); break;
            case "search":
                var (bar, words) = Split(arg);
                // Pressing the search button after setting Text runs SearchCommand when it can
                // execute and raises SearchButtonPressed.
                Ui.Run(() => { var b = (SearchBar)Find(bar, e => e is SearchBar); b.Text = words; b.OnSearchButtonPressed(); });
                break;
            // Only the first visible RefreshView is set refreshing; First throws when the page has
            // none.
            case "refresh": Ui.Run(() => Visible(Ui.CurrentPage).OfType<RefreshView>().First().IsRefreshing = true); break;
            case "answer": Dialogs.Answer(arg); break;
            case "back": Ui.Back(); break;
            // Any argument but off turns the network on, just as any argument but denied grants
            // permissions below.
            case "network": DeviceState.NetworkAccess = arg == "off" ? NetworkAccess.None : NetworkAccess.Internet; break;
            case "permission": DeviceState.PermissionAnswer = arg == "denied" ? PermissionStatus.Denied : PermissionStatus.Granted; break;
            case "location":
                var (latitude, rest) = Split(arg);
                // location 52.1 4.3 Town Hall gives latitude 52.1, longitude 4.3 and place Town
                // Hall; without a place the device moves there, with one the name is mapped to
                // that point in DeviceState.Places.
                var (longitude, place) = Split(rest);
                var at = new Microsoft.Maui.Devices.Sensors.Location(Number(latitude), Number(longitude));
                if (place == "") DeviceState.Location = at;
                else lock (DeviceState.Places) DeviceState.Places[place] = at;
                break;
            case "photo": DeviceState.PhotoFile = arg == "none" ? null : Path.GetFullPath(arg); break;
            case "draw":
                // Space-separated x,y pairs in invariant culture: draw 0,0 10,5 draws one stroke
                // through (0,0) and (10,5).
                var stroke = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(',')).Select(p => new Microsoft.Maui.Graphics.Point(Number(p[0]), Number(p[1]))).ToArray();
                Ui.Run(() => Visible(Ui.CurrentPage).OfType<SfSignaturePad>().First().Draw(stroke));
                break;
            // An unknown command word answers with Help instead of the screen.
            default: return Help;
        }
        return Show();
    }

    static double Number(string text) => double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Splits off the first word: Email a b gives (Email, a b); without a space the second part is
    /// empty.
    /// </summary>
    static (string, string) Split(string arg)
    {
        var p = arg.Split(' ', 2);
        return (p[0], p.Length > 1 ? p[1] : "");
    }

    /// <summary>
    /// Each control takes the index its own way: segments and pickers select it, a ListView gets a
    /// tap on that row, a date picker gets today plus index days, so -1 is yesterday.
    /// </summary>
    static void Select(Element element, int index)
    {
        if (element is SfSegmentedControl segments) segments.SelectedIndex = index;
        if (element is Picker picker) picker.SelectedIndex = index;
        if (element is ListView list) list.NotifyRowTapped(index);
        if (element is DatePicker date) date.Date = DateTime.Today.AddDays(index);
    }

    // A code read the way the page reads codes: its camera when one is on and shown, else the scanner typing into its (scanner) entry.
    static void Scan(string code)
    {
        // Searched in this order: an enabled camera, a scanning ZXing view, an enabled
        // NoKeyboardEntry, then any enabled Entry.
        var shown = Visible(Ui.CurrentPage ?? throw new InvalidOperationException("No page is shown.")).ToList();
        if (shown.OfType<CameraView>().FirstOrDefault(c => c.CameraEnabled) is { } camera) { Ui.Run(() => camera.Detect(code)); return; }
        if (shown.OfType<ZXing.Net.Mobile.Forms.ZXingScannerView>().FirstOrDefault(c => c.IsScanning) is { } zxing) { Ui.Run(() => zxing.Scan(code)); return; }
        var entry = shown.OfType<NoKeyboardEntry>().FirstOrDefault(x => x.IsEnabled) ?? shown.OfType<Entry>().FirstOrDefault(x => x.IsEnabled)
            ?? throw new InvalidOperationException("Nothing on this page reads codes.");
        // The code is typed, then the return key is sent, which raises Completed and runs
        // ReturnCommand.
        Ui.Run(() => { entry.Text = code; entry.SendCompleted(); });
    }

    /// <summary>
    /// A visible shell tab with that title wins only when the page sits in a ShellContent and the
    /// tab is not the current one; the current tab's title falls through to the element search.
    /// </summary>
    void Tap(string target)
    {
        var shell = Ui.CurrentShell;
        var tab = shell?.Items.SelectMany(i => i.Items).SelectMany(s => s.Items)
            .FirstOrDefault(c => c.IsVisible && string.Equals(c.Title, target, StringComparison.OrdinalIgnoreCase));
        if (tab != null && Ui.CurrentPage?.Parent is ShellContent current && current != tab) { Ui.SelectTab(tab); return; }
        var e = Find(target, e => e is Button or ImageButton || e is View v && v.GestureRecognizers.Count > 0 || RowOf(e).List != null);
        // A label in a list row with no tap gesture of its own selects the row's item; anything
        // else is tapped at the nearest part with a tap gesture, or itself.
        if (e is Label && RowOf(e) is ({ } list, var item) && Tappable(e) == null) Ui.Select(list, SelectableItemsView.SelectedItemProperty, item);
        else Ui.Tap(Tappable(e) ?? e);
    }

    // The list and item of the row (of a CollectionView) that holds the element.
    static (SelectableItemsView List, object Item) RowOf(Element e)
    {
        // The element whose parent is the list is the row, and its BindingContext is the item;
        // outside any list both are null.
        for (; e?.Parent != null; e = e.Parent)
            if (e.Parent is SelectableItemsView list) return (list, e.BindingContext);
        return (null, null);
    }

    // The element itself or, in a list row, the part of the row around it that has a tap gesture.
    static Element Tappable(Element e)
    {
        // The walk stops at the first ItemsView, so a gesture on the list or above it is never
        // used; a Button or ImageButton counts only as the element itself.
        for (var a = e; a != null && a is not ItemsView; a = a.Parent)
            if (a is View { GestureRecognizers.Count: > 0 } || a == e && a is Button or ImageButton) return a;
        return null;
    }

    // An element of the current page by x:Name, text or placeholder.
    static Element Find(string target, Func<Element, bool> kind)
    {
        var page = Ui.CurrentPage ?? throw new InvalidOperationException("No page is shown.");
        // Names match case-insensitively and come first, visible or not; failing that, the first
        // visible element of the kind with matching text.
        var named = Names(page).FirstOrDefault(n => string.Equals(n.Key, target, StringComparison.OrdinalIgnoreCase)).Value;
        if (named != null && kind(named)) return named;
        return Visible(page).FirstOrDefault(e => kind(e) && string.Equals(TextOf(e), target, StringComparison.OrdinalIgnoreCase))
            ?? throw new InvalidOperationException($"Nothing called '{target}' on this page.");
    }

    // The x:Name fields of the page (of the popup a popup page shows).
    static Dictionary<string, Element> Names(Page page)
    {
        // Public and non-public fields of an Element type that are not null; an element held by
        // two fields keeps the name of the first in reflection order.
        object owner = page is PopupPage p ? p.Popup : page;
        return owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            .Where(f => typeof(Element).IsAssignableFrom(f.FieldType) && f.GetValue(owner) != null)
            .GroupBy(f => f.GetValue(owner)).ToDictionary(g => g.First().Name, g => (Element)g.Key);
    }

    static IEnumerable<Element> Visible(Element element)
    {
        // Depth-first, parent before children; a hidden element drops its whole subtree, and
        // elements that are not visual are always included.
        if (element is VisualElement { IsVisible: false }) yield break;
        yield return element;
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            foreach (var e in Visible(child)) yield return e;
    }

    /// <summary>
    /// A textless button is named by its subclass name, else its font icon as a hex code point
    /// (icon E5CD), else StyleId; an empty Entry gives its placeholder; an ImageButton gives its
    /// file or the last two dot parts of a resource name (close.png).
    /// </summary>
    static string TextOf(Element e) => e switch
    {
        Button { Text: null or "" } b => b.GetType() != typeof(Button) ? b.GetType().Name : b.ImageSource is FontImageSource { Glyph: { } g } ? $"icon {char.ConvertToUtf32(g, 0):X}" : b.StyleId,
        Button b => b.Text,
        Label l => l.Text,
        InputView i => string.IsNullOrEmpty(i.Text) ? (i as Entry)?.Placeholder : i.Text,
        ImageButton ib => ib.Source is FileImageSource f ? f.File : ib.Source?.ToString() is { } r && r.StartsWith("Resource: ") ? string.Join('.', r.Split('.')[^2..]) : null,
        _ => null,
    };

    // The page the user sees, as text: title, tabs, labels, entries, buttons, then dialogs and device events.
    public string Show()
    {
        var sb = new StringBuilder();
        var page = Ui.CurrentPage;
        if (page == null) return "(no page)";
        var shell = Ui.CurrentShell;
        sb.AppendLine($"== {page.GetType().Name}{(string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title)} ==");
        if (shell != null && page.Parent is ShellContent current)
        {
            var tabs = shell.CurrentItem?.Items.SelectMany(s => s.Items).Where(c => c.IsVisible && c.Title != null).ToList();
            // Shown only with more than one visible titled tab; the current one is starred.
            if (tabs?.Count > 1) sb.AppendLine("tabs: " + string.Join(" | ", tabs.Select(c => c == current ? $"*{c.Title}*" : c.Title)));
        }
        var names = Names(page).ToDictionary(n => n.Value, n => n.Key);
        foreach (var e in Visible(page)) Describe(e, names, sb);
        var dialogs = Dialogs.Log.Skip(dialogSeen).ToList();
        foreach (var d in dialogs) sb.AppendLine($"dialog: {d}{(d.IsAnswered ? $" -> {d.Answer}" : "")}");
        // Advances only when every listed dialog is answered, so an open dialog and the answered
        // ones before it are shown on each call.
        if (dialogs.All(d => d.IsAnswered)) dialogSeen += dialogs.Count;
        foreach (var what in DeviceState.Log.Skip(logSeen)) sb.AppendLine($"device: {what}");
        logSeen = DeviceState.Log.Count;
        return sb.ToString().TrimEnd();
    }

    /// <summary>
    /// One line per described element, none for empty labels: a selected row's label is starred, a
    /// password shows one asterisk per character, an image appears only with a gesture, and chart
    /// points show Y to two decimals.
    /// </summary>
    static void Describe(Element e, Dictionary<Element, string> names, StringBuilder sb)
    {
        var name = names.TryGetValue(e, out var n) ? n : null;
        var line = e switch
        {
            Label l when !string.IsNullOrEmpty(l.Text) && RowOf(l) is ({ } list, var item) => list.SelectedItem == item ? $"*{l.Text}*" : l.Text,
            Label l when !string.IsNullOrEmpty(l.Text) => (l.GestureRecognizers.Count > 0 ? "[link] " : "") + l.Text,
            Entry x => $"[entry {name ?? x.Placeholder}] " + (string.IsNullOrEmpty(x.Text) ? $"({x.Placeholder})" : x.IsPassword ? new string('*', x.Text.Length) : x.Text),
            Button b => $"[button] {TextOf(b)}",
            SearchBar x => $"[search {name ?? x.Placeholder}] " + (string.IsNullOrEmpty(x.Text) ? $"({x.Placeholder})" : x.Text),
            ImageButton ib => $"[image button {name ?? TextOf(ib)}]",
            Image i when i.GestureRecognizers.Count > 0 => $"[image {name}] {i.Source}",
            ActivityIndicator { IsRunning: true } => "(working...)",
            SfSegmentedControl s => $"[segments {name}] selected {s.SelectedIndex}",
            Picker p => $"[picker {name ?? p.Title}] {p.Title}: " + string.Join(" | ", p.Items.Select((t, i) => i == p.SelectedIndex ? $"*{t}*" : t)),
            SfChart c => $"[chart] {c.Title?.Text}" + string.Concat(c.Series.Select(x => "\n  " + string.Join(", ", x.Points.Select(p => $"{p.X}: {p.Y:N2}")))),
            CameraView c => $"[camera {name}] {(c.CameraEnabled ? "on" : "off")}",
            SfSignaturePad s => $"[signature pad {name}] {s.Strokes.Count} strokes",
            Switch x => $"[switch {name}] {(x.IsToggled ? "on" : "off")}",
            DatePicker d => $"[date {name}] {d.Date:yyyy-MM-dd}",
            Map m => $"[map {name}] pins: " + string.Join(" | ", m.Pins.Select(p => $"{p.Label} ({p.Location.Latitude}, {p.Location.Longitude})"))
                + string.Concat(m.MapElements.OfType<Polyline>().Select(l => "\n  line: " + string.Join(" -> ", l.Geopath.Select(g => $"({g.Latitude}, {g.Longitude})")))),
            TextCell c when !string.IsNullOrEmpty(c.Text) => c.Text,
            _ => null,
        };
        if (line != null) sb.AppendLine(line);
    }
}
