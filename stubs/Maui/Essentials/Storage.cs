// Stands in for MAUI Essentials storage (Preferences, SecureStorage, FileSystem, FileResult), kept in JSON files under the app-data folder.
using System.Globalization;
using System.Text.Json;

namespace Microsoft.Maui.Storage;

// A string map saved to a JSON file after each change.
sealed class JsonStore(string name)
{
    Dictionary<string, string> data;
    string loadedFrom;
    string File => Path.Combine(FileSystem.AppDataDirectory, name);

    // Read again when the app-data folder changes (a new device state, e.g. another test).
    Dictionary<string, string> Data
    {
        get
        {
            if (data != null && loadedFrom == File) return data;
            loadedFrom = File;
            try { data = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : null; }
            catch (JsonException) { data = null; }
            return data ??= new();
        }
    }

    public string Get(string key) { lock (this) return Data.GetValueOrDefault(key); }
    public bool Contains(string key) { lock (this) return Data.ContainsKey(key); }
    public void Set(string key, string value) { lock (this) { Data[key] = value; Save(); } }
    public bool Remove(string key) { lock (this) { var r = Data.Remove(key); Save(); return r; } }
    public void Clear() { lock (this) { Data.Clear(); Save(); } }
    void Save() => System.IO.File.WriteAllText(File, JsonSerializer.Serialize(data));
}

public static class Preferences
{
    static readonly Dictionary<string, JsonStore> stores = new();

    static JsonStore Store(string sharedName)
    {
        lock (stores)
        {
            // Each shared name gets its own JSON file in the app-data folder, not the platform's
            // preferences store that MAUI uses.
            var file = sharedName == null ? "preferences.json" : $"preferences.{sharedName}.json";
            return stores.TryGetValue(file, out var s) ? s : stores[file] = new JsonStore(file);
        }
    }

    static T Read<T>(string key, T defaultValue, string sharedName, Func<string, T> parse)
    {
        var s = Store(sharedName).Get(key);
        if (s == null) return defaultValue;
        try { return parse(s); }
        catch (FormatException) { return defaultValue; }
    }

    static void Write(string key, string value, string sharedName)
    {
        if (value == null) Store(sharedName).Remove(key);
        else Store(sharedName).Set(key, value);
    }

    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static bool ContainsKey(string key, string sharedName = null) => Store(sharedName).Contains(key);
    public static void Remove(string key, string sharedName = null) => Store(sharedName).Remove(key);
    public static void Clear(string sharedName = null) => Store(sharedName).Clear();

    public static string Get(string key, string defaultValue, string sharedName = null) => Read(key, defaultValue, sharedName, s => s);
    public static bool Get(string key, bool defaultValue, string sharedName = null) => Read(key, defaultValue, sharedName, bool.Parse);
    public static int Get(string key, int defaultValue, string sharedName = null) => Read(key, defaultValue, sharedName, s => int.Parse(s, Inv));
    public static double Get(string key, double defaultValue, string sharedName = null) => Read(key, defaultValue, sharedName, s => double.Parse(s, Inv));
    public static float Get(string key, float defaultValue, string sharedName = null) => Read(key, defaultValue, sharedName, s => float.Parse(s, Inv));
    public static long Get(string key, long defaultValue, string sharedName = null) => Read(key, defaultValue, sharedName, s => long.Parse(s, Inv));
    public static DateTime Get(string key, DateTime defaultValue, string sharedName = null) => Read(key, defaultValue, sharedName, s => DateTime.FromBinary(long.Parse(s, Inv)));

    public static void Set(string key, string value, string sharedName = null) => Write(key, value, sharedName);
    public static void Set(string key, bool value, string sharedName = null) => Write(key, value.ToString(), sharedName);
    public static void Set(string key, int value, string sharedName = null) => Write(key, value.ToString(Inv), sharedName);
    public static void Set(string key, double value, string sharedName = null) => Write(key, value.ToString("R", Inv), sharedName);
    public static void Set(string key, float value, string sharedName = null) => Write(key, value.ToString("R", Inv), sharedName);
    public static void Set(string key, long value, string sharedName = null) => Write(key, value.ToString(Inv), sharedName);
    public static void Set(string key, DateTime value, string sharedName = null) => Write(key, value.ToBinary().ToString(Inv), sharedName);
}

public static class SecureStorage
{
    /// <summary>
    /// Values sit as plain text in securestorage.json under the app-data folder, unlike MAUI, which
    /// keeps them in the platform keychain or keystore.
    /// </summary>
    static readonly JsonStore store = new("securestorage.json");

    public static Task<string> GetAsync(string key) => Task.FromResult(store.Get(key));

    public static Task SetAsync(string key, string value)
    {
        ArgumentNullException.ThrowIfNull(value);
        store.Set(key, value);
        return Task.CompletedTask;
    }

    public static bool Remove(string key) => store.Remove(key);
    public static void RemoveAll() => store.Clear();
}

public static class FileSystem
{
    // ZENVONO_APPDATA if set, else a folder under the user's local application data.
    public static string AppDataDirectory
    {
        get
        {
            var dir = Environment.GetEnvironmentVariable("ZENVONO_APPDATA");
            if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ZenvoNo.Mobile");
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(AppDataDirectory, "cache")).FullName;

    /// <summary>
    /// Looks for the file beside the app's binaries, then under Resources/Raw there, where MAUI
    /// reads it from the installed app package; a missing file throws FileNotFoundException in
    /// both.
    /// </summary>
    static string PackageFile(string filename) => new[] { filename, Path.Combine("Resources", "Raw", filename) }
        .Select(f => Path.Combine(AppContext.BaseDirectory, f)).FirstOrDefault(System.IO.File.Exists);

    public static Task<Stream> OpenAppPackageFileAsync(string filename)
        => Task.FromResult<Stream>(File(filename));

    static FileStream File(string filename) => PackageFile(filename) is { } f ? System.IO.File.OpenRead(f) : throw new FileNotFoundException($"App package file not found: {filename}", filename);

    public static Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(PackageFile(filename) != null);
}

public class FileBase
{
    public FileBase(string fullPath) { FullPath = fullPath; FileName = Path.GetFileName(fullPath); }
    public string FullPath { get; }
    public string FileName { get; set; }
    public string ContentType { get; set; }
    public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(System.IO.File.OpenRead(FullPath));
}

public class FileResult(string fullPath) : FileBase(fullPath);
