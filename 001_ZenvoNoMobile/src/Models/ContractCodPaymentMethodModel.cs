/*
 * Plain record pairing a contract id with a payment method id, plus its own row id; no API client
 * is defined for it here.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System.Net.Http;
using static ZenvoNo.Mobile.Classes.SharedClass;
namespace ZenvoNo.Mobile.Models
{
    /// <summary>
    /// Class ContractCodPaymentMethod
    /// </summary>
    public class ContractCodPaymentMethod
    {
        public int ContractCodPaymentMethodId { get; set; }
        public int ContractId { get; set; }
        public int PaymentMethodId { get; set; }
    }
}
