namespace ZenvoNo.Mobile.Classes;

// The reply of the mobileapp status routes: Object holds the changed row as JSON text.
public class ApiResponse
{
    public bool Success { get; set; }
    public string Message { get; set; }
    public string Object { get; set; }
}
