/*
 * Plain JSON shape for a client record with no behavior of its own; ParentId and ContractId are
 * nullable, so they may be null, and GUID maps to a Guid value.
 */
using Newtonsoft.Json;
using System;

namespace ZenvoNo.Mobile
{
    public class Client
    {
        public int ClientId { get; set; }
        public string ClientName { get; set; }
        public int ClientTypeId { get; set; }
        public string Website { get; set; }
        public int IndustryId { get; set; }
        public Guid GUID { get; set; }
        public string FinancialNumber { get; set; }
        public bool Cash { get; set; }
        public int? ParentId { get; set; }
        public int? ContractId { get; set; }
        public int UsersId { get; set; }
        public string Email { get; set; }
        public string AccountingNumber { get; set; }
    }


}
