/*
 * Fetches missing-piece records for orders, deliveries and drivers from the server and keeps them
 * in collections a page can bind to. It extends BaseViewModel and holds filter and total fields
 * next to three collections. objList is replaced by the latest fetched list, while Items
 * accumulates every record fetched by the Get methods and ReturnOrder; only RemoveItem and
 * RemoveAllItems take records out of it. Requests go through one HttpClient set up in the
 * constructor with the URL and token from SharedClass. On failure most methods return an empty
 * list, ReturnOrder returns null, and GetMissingDeliveryPeicesByDriver rethrows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using ZenvoNo.Mobile.Classes;
using System.Net.Http.Headers;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Net.Http;
using Newtonsoft.Json;
using ZenvoNo.Mobile.PageModels;

public class MissingPiecesModel : BaseViewModel
{
    HttpClient httpClient;
    public Pagination Pagination = new Pagination();
    public List<MissingPiecesObj> objList { get; set; }
    public ObservableCollection<MissingPiecesObj> Items { get; set; }
    public ObservableCollection<MissingPiecesObj> ItemsGroup { get; set; }
    public string Last = "";
    public string Search = "";
    public int StatusId = 0;
    public int TypeId = 0;
    public int ShipperId = 0;
    public int EmployeeId { get; set; } 
    public int TotalPending = 0;
    public int TotalAccepted = 0;
    public int TotalWithDriver = 0;
    public int TotalDone = 0;
    public int TotalRejected = 0;
    public int TotalFailed = 0;
    public int TotalOnMyWay = 0;
    public int TotalRows = 0;
    public double TotalCODAmount = 0;
    public Command LoadItemsCommand { get; set; }

    public MissingPiecesModel()
    {
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(ZenvoNo.Mobile.Classes.SharedClass.apiUrl ?? "");
        httpClient.DefaultRequestHeaders.Add("token", ZenvoNo.Mobile.Classes.SharedClass.apiToken);
        // Items and ItemsGroup start as separate empty collections; ReturnOrder later makes
        // ItemsGroup refer to the same instance as Items.
        objList = new List<MissingPiecesObj>();
        Items = new ObservableCollection<MissingPiecesObj>();
        ItemsGroup = new ObservableCollection<MissingPiecesObj>();
    }

    /// <summary>
    /// This Method finds the missing pieces in the orders
    /// </summary>
    public async Task<List<MissingPiecesObj>> GetMissingPeices(List<int> OrderIds)
    {
        // Starts empty so that a non-success status or a caught exception gives the caller an
        // empty list rather than null.
        List<MissingPiecesObj> MissingPiecesList = new List<MissingPiecesObj>();
        try
        {
            HttpResponseMessage response;


            // The order ids are sent as a JSON array body, e.g. [12, 15].
            response = await httpClient.PostAsync("order/GetMissingPeices", new StringContent(JsonConvert.SerializeObject(OrderIds), Encoding.UTF8, "application/json"));

            string responseBody = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode == true)
            { 
                MissingPiecesList = JsonConvert.DeserializeObject<List<MissingPiecesObj>>(responseBody);
                // objList becomes the very list returned to the caller, while Items gets the same
                // record objects appended after whatever it already held from earlier calls.
                objList = MissingPiecesList;
                // Adding records one by one raises a CollectionChanged event for each, which views
                // bound to Items react to.
                foreach (MissingPiecesObj MissingPiecesObj in MissingPiecesList)
                {
                    Items.Add(MissingPiecesObj);
                }
            }
        }
        catch (Exception ex)
        {
        }
        return MissingPiecesList;
    }

    /// <summary>
    /// This Method finds the missing pieces in the delivery
    /// </summary>
    public async Task<List<MissingPiecesObj>> GetMissingDeliveryPeices(List<int> OrderIds)
    {
        List<MissingPiecesObj> MissingPiecesList = new List<MissingPiecesObj>();
        try
        {
            HttpResponseMessage response;


            // Same flow as GetMissingPeices, differing only in the endpoint
            // order/GetMissingDeliveryPeices.
            response = await httpClient.PostAsync("order/GetMissingDeliveryPeices", new StringContent(JsonConvert.SerializeObject(OrderIds), Encoding.UTF8, "application/json"));

            string responseBody = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode == true)
            {
                MissingPiecesList = JsonConvert.DeserializeObject<List<MissingPiecesObj>>(responseBody);
                objList = MissingPiecesList;
                foreach (MissingPiecesObj MissingPiecesObj in MissingPiecesList)
                {
                    Items.Add(MissingPiecesObj);
                }
            }
        }
        catch (Exception ex)
        {
        }
        return MissingPiecesList;
    }

    /// <summary>
    /// Checkout variant with the same flow: objList is replaced, records are appended to Items, and
    /// any failure yields an empty list.
    /// </summary>
    public async Task<List<MissingPiecesObj>> GetCheckoutMissingDeliveryPeices(List<int> OrderIds)
    {
        List<MissingPiecesObj> MissingPiecesList = new List<MissingPiecesObj>();
        try
        {
            HttpResponseMessage response;


            response = await httpClient.PostAsync("order/GetCheckoutMissingDeliveryPeices", new StringContent(JsonConvert.SerializeObject(OrderIds), Encoding.UTF8, "application/json"));

            string responseBody = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode == true)
            {
                MissingPiecesList = JsonConvert.DeserializeObject<List<MissingPiecesObj>>(responseBody);
                objList = MissingPiecesList;
                foreach (MissingPiecesObj MissingPiecesObj in MissingPiecesList)
                {
                    Items.Add(MissingPiecesObj);
                }
            }
        }
        catch (Exception ex)
        {
        }
        return MissingPiecesList;
    }
    public async Task<List<MissingPiecesObj>> ReturnOrder(int OrderId)
    {
        List<MissingPiecesObj> MissingPiecesList = new List<MissingPiecesObj>();
        try
        {
            HttpResponseMessage response;


            // The path carries the order and the current employee, e.g. order 42 and employee 7
            // give mobileapp/ReturnOrder/42/7, and the order id is also sent as the body. If
            // SharedClass.CurrentEmployee is null, the resulting exception is caught and null is
            // returned.
            response = await httpClient.PostAsync("mobileapp/ReturnOrder/" + OrderId.ToString() + "/" + SharedClass.CurrentEmployee.EmployeeId.ToString(), new StringContent(JsonConvert.SerializeObject(OrderId), Encoding.UTF8, "application/json"));

            string responseBody = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode == true)
            {
                MissingPiecesList = JsonConvert.DeserializeObject<List<MissingPiecesObj>>(responseBody);
                foreach (MissingPiecesObj MissingPiecesObj in MissingPiecesList)
                {
                    // MissingTotal gets a copy of each record's MissingPieces count. This method
                    // leaves objList untouched.
                    MissingPiecesObj.MissingTotal = MissingPiecesObj.MissingPieces;
                    Items.Add(MissingPiecesObj);
                }
                // From here on ItemsGroup and Items are one collection, so RemoveItem and
                // RemoveAllItems also change what ItemsGroup shows.
                ItemsGroup = Items;
            }
            else
            {
                // Unlike the Get methods, a failure here yields null, so callers must check for it
                // before using the list.
                MissingPiecesList = null;
            }
        }
        catch (Exception)
        {
            MissingPiecesList = null;
        }
        return MissingPiecesList;
    }

    public void RemoveItem(MissingPiecesObj missingPieces)
    {
        // Matches by reference, since MissingPiecesObj does not override Equals; passing a record
        // that is not in Items leaves the collection unchanged.
        Items.Remove(missingPieces);
    }

    public void RemoveAllItems()
    {
        // Empties Items, and ItemsGroup too once ReturnOrder has run, but leaves objList as it
        // was.
        Items.Clear();
    }

    public async Task<List<Order>> GetRelatedOrdersMobile(int OrderId)
    {
        // Returns the orders the server links to OrderId without touching Items or objList; an
        // empty list comes back on any failure.
        List<Order> RelatedOrdersList = new List<Order>();

        try
        {
            HttpResponseMessage response;


            response = await httpClient.PostAsync("order/GetRelatedOrdersMobile/" + OrderId.ToString(), new StringContent(JsonConvert.SerializeObject(OrderId), Encoding.UTF8, "application/json"));

            string responseBody = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode == true)
            {
                RelatedOrdersList = JsonConvert.DeserializeObject<List<Order>>(responseBody);
            }
        }
        catch (Exception ex)
        {
        }
        return RelatedOrdersList;
    }

    /// <summary>
    /// This Method finds the missing pieces in the deliveries of a driver
    /// </summary>
    public async Task<List<MissingPiecesObj>> GetMissingDeliveryPeicesByDriver(int driverId)
    {
        List<MissingPiecesObj> MissingPiecesList = new List<MissingPiecesObj>();
        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("mobileapp/GetMissingDeliveryPeicesByDriver/" + driverId, new StringContent(JsonConvert.SerializeObject(driverId), Encoding.UTF8, "application/json"));

            // This method awaits the body read rather than blocking on Result as the other methods
            // do.
            string responseBody = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode == true)
            {
                MissingPiecesList = JsonConvert.DeserializeObject<List<MissingPiecesObj>>(responseBody);
                objList = MissingPiecesList;
                foreach (MissingPiecesObj MissingPiecesObj in MissingPiecesList)
                {
                    Items.Add(MissingPiecesObj);
                }
            }
        }
        catch (Exception)
        {
            // Unlike the other methods, exceptions reach the caller with their original stack
            // trace, so network and JSON errors must be handled there.
            throw;
        }
        return MissingPiecesList;
    }
}
