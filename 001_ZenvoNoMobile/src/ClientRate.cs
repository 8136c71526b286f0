/*
 * Plain JSON shape holding a client id, a currency id, a double rate and an effective date.
 */
using Newtonsoft.Json;
using System;

namespace ZenvoNo.Mobile
{
    public class ClientRate
    {
        public int ClientRateId { get; set; }
        public int ClientId { get; set; }
        public int CurrencyId { get; set; }
        public double Rate { get; set; }
        public DateTime EffectiveDate { get; set; }
    }
}
