namespace ZenvoNo.Mobile.Pages;

// Turns a stored attachment (a base64 data URI, as the proof pages upload) into a local file the pages can show.
public class GenericController
{
    public GenericController(HttpClient httpClient) { }

    /// <summary>
    /// Expects "data:&lt;type&gt;/&lt;ext&gt;;base64,&lt;data&gt;". For example,
    /// "data:image/png;base64,..." writes "&lt;name&gt;.png" in the cache directory. Null input or
    /// missing separators return null.
    /// </summary>
    public async Task<string> LoadFile(string fileAttachment, string fileName)
    {
        int comma = fileAttachment?.IndexOf(',') ?? -1, slash = fileAttachment?.IndexOf('/') ?? -1, semicolon = fileAttachment?.IndexOf(';') ?? -1;
        if (comma < 0 || slash < 0 || semicolon < slash) return null;
        // Without a file name a random GUID is used, so each call writes a new file.
        var name = string.IsNullOrEmpty(fileName) ? Guid.NewGuid().ToString() : fileName;
        var path = Path.Combine(FileSystem.CacheDirectory, $"{name}.{fileAttachment[(slash + 1)..semicolon]}");
        await File.WriteAllBytesAsync(path, Convert.FromBase64String(fileAttachment[(comma + 1)..]));
        return path;
    }
}
