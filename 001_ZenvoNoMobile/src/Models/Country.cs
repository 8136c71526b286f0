/*
 * A country as the app shows it, by name only.
 */
namespace ZenvoNo.Mobile.Models;

public class Country
{
    public string CountryName { get; set; }
}
