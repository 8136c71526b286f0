 
/*
 * Declares the Location data shape: a named place with a type id, phone number, address, company
 * id and a non-nullable ParentId whose default is 0.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using Microsoft.Maui.Maps;

namespace ZenvoNo.Mobile.Locations;
public class Location
{
    public int LocationId { get; set; }
    public string LocationName { get; set; }
    public int LocationTypeId { get; set; }
    public string PhoneNumber { get; set; }
    public string Address { get; set; }
    public int CompanyId { get; set; }
    public int ParentId { get; set; }
}
