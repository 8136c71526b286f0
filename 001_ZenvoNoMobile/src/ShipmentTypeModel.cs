/*
 * Data shape for a shipment type exchanged as JSON, tying a named type to a service through
 * ServiceId.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System.Net.Http.Headers;

namespace ZenvoNo.Mobile
{
    public class ShipmentType
    {
        public int ShipmentTypeId
        { get; set; }
        public string ShipmentTypeName
        { get; set; }
        public int ServiceId
        { get; set; }
    }

}
