/// <summary>
/// Currency record with code, name, precision and rounding values, plus a dated rate held as text.
/// </summary>
public class Currency
{
    public int CurrencyId { get; set; }
    public string CurrencyCode { get; set; }
    public string CurrencyName { get; set; }
    public double Precision { get; set; }
    public double Round { get; set; }

    public DateTime Date { get; set; }
    public string Rate { get; set; }
}
