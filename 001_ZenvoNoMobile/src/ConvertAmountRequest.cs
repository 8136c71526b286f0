/// <summary>
/// JSON body for a conversion request: amount, two currency ids, company and client.
/// </summary>
public class ConvertAmountRequest
{
    public double Amount { get; set; }
    public int FromCurrencyId { get; set; }
    public int ToCurrencyId { get; set; }
    public int CompanyId { get; set; }
    public int ClientId { get; set; }
}
