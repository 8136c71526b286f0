namespace ZenvoNo.Mobile.Classes;

// Paging and filter request of every .../listwherepagination call; the reply's "meta" has the same shape.
public class Pagination
{
    /// <summary>
    /// Property names are written to JSON exactly as declared, so their case must stay as it is.
    /// </summary>
    public int page { get; set; } = 1;
    public int pages { get; set; }
    public int perpage { get; set; }
    public int total { get; set; }
    public string field { get; set; } = "";
    public string sort { get; set; } = "";
    /// <summary>
    /// The only string without a default, so it serializes as null unless set.
    /// </summary>
    public string generalSearch { get; set; }
    public string AdditionalSearch { get; set; } = "";
}
