/*
 * Loads and edits one employee's pickup and delivery tasks through a REST API and exposes them as
 * bindable collections. Every request goes through one HttpClient carrying the API token.
 * ExecuteLoadItemsCommand builds a filter string from the public filter fields and fetches one
 * page into Items and ItemsGroup. GetCountAll computes per-status totals. Both methods write the
 * same Pagination.AdditionalSearch, so each rebuilds it before use. Set EmployeeId, StatusId,
 * TypeId and ShipperId before running the command, because they are read when the load starts.
 */
using Microsoft.Maui.Controls;
using ZenvoNo.Mobile.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using System.Linq;
using ZenvoNo.Mobile.Classes;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;


namespace ZenvoNo.Mobile.PageModels
{
    /// <summary>
    /// Holds the collections a page binds to and the filter and total fields. The remaining methods
    /// are thin wrappers over the pickupdelivery endpoints.
    /// </summary>
    public class PickupDeliveryModel : BaseViewModel
    {
        /// <summary>
        /// Base address and token are read from SharedClass once, in the constructor. A token that
        /// changes later is not picked up by this instance.
        /// </summary>
        private HttpClient httpClient;
        /// <summary>
        /// Replaced by each call to Get(string). ExecuteLoadItemsCommand declares a local list with
        /// the same name and does not change this field.
        /// </summary>
        private List<PickupDelivery> objList;

        /// <summary>
        /// Rows currently shown. Loads append to it, and a fresh load clears it first.
        /// </summary>
        public ObservableCollection<PickupDelivery> Items { get; set; }
        /// <summary>
        /// One entry per shipper, covering only pickup-type rows, with a row count for each.
        /// </summary>
        public ObservableCollection<PickupDeliveryGroup> ItemsGroup { get; set; }
        public int EmployeeId { get; set; }
        public Command LoadItemsCommand { get; set; }
        /// <summary>
        /// Paging state sent to listwherepagination. After each accepted page, page moves on by
        /// one, so the next non-reset load asks for the following page.
        /// </summary>
        public Pagination Pagination = new Pagination();
        /// <summary>
        /// While this is empty, every load is a fresh load that clears Items and restarts at page
        /// 1. This class never assigns it.
        /// </summary>
        public string Last = "";
        public string Search = "";
        /// <summary>
        /// Appended to every list filter as an exact status match, so the default 0 also filters,
        /// to status 0.
        /// </summary>
        public int StatusId = 0;
        /// <summary>
        /// Zero adds no type clause.
        /// </summary>
        public int TypeId = 0;
        /// <summary>
        /// Read together with a parameter of Type "Shipper" to limit Items to that shipper's rows.
        /// </summary>
        public int ShipperId = 0;

        /// <summary>
        /// Per-status counts set by GetCountAll. Each stays 0 when no row has that status.
        /// </summary>
        public int TotalPending = 0;
        public int TotalAccepted = 0;
        public int TotalWithDriver = 0;
        public int TotalDone = 0;
        public int TotalRejected = 0;
        public int TotalFailed = 0;

        public int TotalOnMyWay = 0;

        /// <summary>
        /// Reset to 0 at the start of every load. It is set to Items.Count only when a load reaches
        /// one of the two shipper branches.
        /// </summary>
        public int TotalRows = 0;
        /// <summary>
        /// Sum of CODAmount over the orders found in COD mode.
        /// </summary>
        public double TotalCODAmount = 0;
        public PickupDeliveryModel()
        {
            httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
            httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
            objList = new List<PickupDelivery>();
            Items = new ObservableCollection<PickupDelivery>();
            ItemsGroup = new ObservableCollection<PickupDeliveryGroup>();
            // The lambda awaits the load, so exceptions surface inside ExecuteLoadItemsCommand's
            // own catch.
            LoadItemsCommand = new Command<ExcuteParameter>(async parameter => await ExecuteLoadItemsCommand(parameter));
        }

        /// <summary>
        /// Builds the filter, fetches one page and fills Items and ItemsGroup. While IsBusy is set,
        /// a second call returns at once without loading anything.
        /// </summary>
        public async Task ExecuteLoadItemsCommand(ExcuteParameter parameter)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            TotalRows = 0;
            try
            {
                List<PickupDelivery> objList = new List<PickupDelivery>();
                // A fresh load happens when there is no Last marker, no parameter, or a Reload or
                // COD request. A null parameter is replaced by one dated SharedClass.SelectedDate,
                // so the later reads of parameter.Date and parameter.Type have a value.
                if (Last == "" || parameter == null || parameter.Type == "Reload" || parameter.Type == "COD")
                {
                    Items.Clear();
                    Pagination.page = 1;
                    if (parameter == null)
                    {
                        parameter = new ExcuteParameter();
                        parameter.Date = SharedClass.SelectedDate;
                    }
                }
                // A perpage of 0 means unset, and 1000 is used in that case.
                if (Pagination.perpage == 0)
                {
                    Pagination.perpage = 1000;
                }
                Dictionary<string, object> objectList;
                // COD mode: orders whose COD this employee collected but nobody has received are
                // fetched and their amounts summed. Their distinct ids are joined with commas, so
                // ids 5, 7, 5 give "5,7" and the filter "OrderId IN (5,7)".
                if (parameter.Type == "COD")
                {
                    OrderModel orderModel = new OrderModel();
                    List<Order> orderList = await orderModel.Get("CODCollectedEmployeeId = " + EmployeeId + " AND CODReceivedEmployeeId = 0");
                    TotalCODAmount = orderList.Sum(x => x.CODAmount);
                    string orderId = orderList.Select(x => x.OrderId.ToString()).Distinct().ToList().Aggregate((x, y) => x + ',' + y);
                    Pagination.AdditionalSearch = "EmployeeId = " + EmployeeId + " AND OrderId IN (" + orderId + ")";
                }
                else
                {
                    // Otherwise rows must have been assigned on the chosen day. Both sides are
                    // formatted as day-month-year text, so the time of day plays no part.
                    Pagination.AdditionalSearch = "EmployeeId = " + EmployeeId + " AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + parameter.Date.ToString("dd-MM-yyyy") + "\") ";
                }
                if (StatusId == 2)
                {
                    Pagination.AdditionalSearch += " AND PickupDeliveryStatusId = " + 2 + " ";
                }
                else
                {
                    Pagination.AdditionalSearch += " AND PickupDeliveryStatusId = " + StatusId;
                }
                // The type clause is added only when a type is chosen.
                if (TypeId != 0)
                {
                    Pagination.AdditionalSearch += " AND PickupDeliveryTypeId = " + TypeId + " ";
                }
                if (parameter.PickupDeliveryCategoryId == 2)
                {
                    Pagination.AdditionalSearch += " AND (PickupDeliveryCategoryId = " + 2 + " OR PickupDeliveryCategoryId = " + 2 + ")";
                }
                // A successful response is a dictionary with "meta" (paging) and "data" (rows). On
                // failure an empty dictionary comes back, and all processing is skipped.
                objectList = await GetPagination(Pagination);
                if (objectList != null && objectList.Count > 0)
                {
                    var meta = objectList["meta"];
                    if (meta != null)
                    {
                        // meta is round-tripped through JSON so it can be read as a Pagination.
                        Pagination pagination = JsonConvert.DeserializeObject<Pagination>(JsonConvert.SerializeObject(meta));
                        // The page is used only while the requested page is within the server's
                        // page count. Past the last page, ItemsGroup is cleared and Items stays as
                        // it was.
                        if (Pagination.page <= pagination.pages)
                        {
                            Pagination.page = pagination.page + 1;
                            Pagination.total = pagination.total;
                            var data = objectList["data"];
                            if (data != null)
                            {
                                objList = JsonConvert.DeserializeObject<List<PickupDelivery>>(JsonConvert.SerializeObject(data));
                                // Pickup rows (type 1) are grouped by shipper id, name and city,
                                // counted, and sorted by shipper name. Rows of other types belong
                                // to no group.
                                List<PickupDeliveryGroup> PickupDeliveryGroupList = objList.Where(a => a.PickupDeliveryTypeId == 1).GroupBy(x => new
                                {
                                    x.ShipperId,
                                    x.ShipperName,
                                    x.ShipperAddressCityId,
                                    x.ShipperAddressCity,
                                })
                                .Select(x => new PickupDeliveryGroup
                                {
                                    ShipperId = x.Key.ShipperId,
                                    ShipperName = x.Key.ShipperName,
                                    ShipperAddressCity = x.Key.ShipperAddressCity,
                                    Count = x.Count(),
                                }).OrderBy(x => x.ShipperName).ToList();
                                // Unfiltered load: the groups replace ItemsGroup, and Items
                                // receives the rows of the first shipper by name. If there are no
                                // pickup groups, every row is added. The return still runs
                                // finally, which clears IsBusy.
                                if (ShipperId == 0 && parameter.Type != "Shipper")
                                {
                                    ItemsGroup.Clear();
                                    foreach (var group in PickupDeliveryGroupList)
                                    {
                                        ItemsGroup.Add(group);
                                    }
                                    if (PickupDeliveryGroupList.Count > 0)
                                    {
                                        foreach (var row in objList.Where(x => x.ShipperId == PickupDeliveryGroupList.FirstOrDefault().ShipperId))
                                        {
                                            Items.Add(row);
                                        }
                                    }
                                    else
                                    {
                                        foreach (var row in objList)
                                        {
                                            Items.Add(row);
                                        }
                                    }
                                    TotalRows = Items.Count;
                                    return;
                                }
                                // Shipper load: only rows matching ShipperId are appended. Any
                                // other combination, such as ShipperId set without "Shipper", adds
                                // nothing to Items.
                                if (ShipperId != 0 && parameter.Type == "Shipper")
                                {
                                    foreach (var row in objList.Where(x => x.ShipperId == ShipperId))
                                    {
                                        Items.Add(row);
                                    }
                                    TotalRows = Items.Count;
                                    return;
                                }
                            }
                        }
                        else
                        {
                            ItemsGroup.Clear();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and shown in an alert. The alert task is not awaited, so
                // finally runs at once.
                System.Diagnostics.Debug.WriteLine(ex);
                _ = Application.Current?.MainPage?.DisplayAlert("Error", ex.Message, "OK");
            }
            finally
            {
                // Cleared on every path, so a later load is not blocked.
                IsBusy = false;
            }
        }
        /// <summary>
        /// Removal from the observable collection updates any bound list.
        /// </summary>
        public void RemoveItem(PickupDelivery pickupDelivery)
        {
            Items.Remove(pickupDelivery);
        }
        public void RemoveAllItems()
        {
            Items.Clear();
        }
        /// <summary>
        /// Fetches all of the employee's rows for the date, with no status or type filter, through
        /// Get(string). It groups them by employee and status and stores the count for each status
        /// in its Total field. For example, three Pending rows and one Done row give TotalPending
        /// 3, TotalDone 1 and 0 elsewhere.
        /// </summary>
        public async Task GetCountAll(ExcuteParameter parameter)
        {
            // Overwrites the shared AdditionalSearch. A null parameter falls back to
            // SharedClass.SelectedDate.
            Pagination.AdditionalSearch = "EmployeeId = " + EmployeeId + " AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + ((parameter == null) ? SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") : parameter.Date.ToString("dd-MM-yyyy")) + "\") ";

            var countData = (await Get(Pagination.AdditionalSearch)).Select(a => a)
                    .GroupBy(x => new { x.EmployeeId, x.PickupDeliveryStatusId })
                    .Select(x => new PickupDeliveryCount
                    {
                        EmployeeId = x.Key.EmployeeId,
                        PickupDeliveryStatusId = x.Key.PickupDeliveryStatusId,
                        Count = x.Count(),
                    }).ToList();

            // FirstOrDefault on an empty match yields 0, so a status with no rows gives a total of
            // 0.
            TotalPending = countData.Where(x => x.PickupDeliveryStatusId == (int)Enums.PickupDeliveryStatus.Pending).Select(x => x.Count).FirstOrDefault();
            TotalWithDriver = countData.Where(x => x.PickupDeliveryStatusId == (int)Enums.PickupDeliveryStatus.WithDriver).Select(x => x.Count).FirstOrDefault();
            TotalOnMyWay = countData.Where(x => x.PickupDeliveryStatusId == (int)Enums.PickupDeliveryStatus.OnMyWay).Select(x => x.Count).FirstOrDefault();
            TotalAccepted = countData.Where(x => x.PickupDeliveryStatusId == (int)Enums.PickupDeliveryStatus.Accepted).Select(x => x.Count).FirstOrDefault();
            TotalDone = countData.Where(x => x.PickupDeliveryStatusId == (int)Enums.PickupDeliveryStatus.Done).Select(x => x.Count).FirstOrDefault();
            TotalRejected = countData.Where(x => x.PickupDeliveryStatusId == (int)Enums.PickupDeliveryStatus.Rejected).Select(x => x.Count).FirstOrDefault();
            TotalFailed = countData.Where(x => x.PickupDeliveryStatusId == (int)Enums.PickupDeliveryStatus.Failed).Select(x => x.Count).FirstOrDefault();
        }
        /// <summary>
        /// An empty expression lists every record. Otherwise the expression is concatenated into
        /// the listwhere path as is. Returns an empty list on a non-success status or an exception.
        /// </summary>
        public async Task<List<PickupDelivery>> Get(string expression = "")
        {
            objList = new List<PickupDelivery>();
            try
            {
                HttpResponseMessage response;
                if (expression == "")
                {
                    response = await httpClient.GetAsync("pickupdelivery");
                }
                else
                {
                    response = await httpClient.GetAsync("pickupdelivery/listwhere/" + expression);
                }
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    objList = JsonConvert.DeserializeObject<List<PickupDelivery>>(content);
                }
                return objList;
            }
            catch (Exception)
            {
                return objList;
            }
        }
        /// <summary>
        /// Posts the whole Pagination object as JSON. On a non-success status or an exception, an
        /// empty dictionary is returned, so callers should test Count before reading keys.
        /// </summary>
        public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
        {
            Dictionary<string, object> objectList = new Dictionary<string, object>();
            try
            {
                HttpResponseMessage response = await httpClient.PostAsync("pickupdelivery/listwherepagination", (new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json")));
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
                }
                return objectList;
            }
            catch (Exception)
            {
                return objectList;
            }
        }
        /// <summary>
        /// Returns a new blank PickupDelivery, not null, when the request fails or throws, so a
        /// null check cannot detect failure.
        /// </summary>
        public async Task<PickupDelivery> Get(int id)
        {
            PickupDelivery pickupdelivery = new PickupDelivery();
            try
            {
                HttpResponseMessage response = await httpClient.GetAsync("pickupdelivery/" + id.ToString());
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    pickupdelivery = JsonConvert.DeserializeObject<PickupDelivery>(content);
                }
                return pickupdelivery;
            }
            catch (Exception)
            {
                return pickupdelivery;
            }
        }
        /// <summary>
        /// Returns the server's copy of the created record on success, and null on a non-success
        /// status or an exception.
        /// </summary>
        public async Task<PickupDelivery> Add(PickupDelivery item)
        {
            try
            {
                HttpResponseMessage response = await httpClient.PostAsync("pickupdelivery", (new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")));
                string content = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<PickupDelivery>(content);
                }
                else
                {
                    item = null;
                }
                return item;
            }
            catch (Exception)
            {
                item = null;
                return item;
            }
        }
        /// <summary>
        /// Same contract as Add, applied to a whole list in one request.
        /// </summary>
        public async Task<List<PickupDelivery>> AddList(List<PickupDelivery> item)
        {
            try
            {
                HttpResponseMessage response = await httpClient.PostAsync("pickupdelivery/list", (new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")));
                string content = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<List<PickupDelivery>>(content);
                }
                else
                {
                    item = null;
                }
                return item;
            }
            catch (Exception)
            {
                item = null;
                return item;
            }
        }
        /// <summary>
        /// Sends the record with PUT to the edit route. Returns the server's copy, or null on
        /// failure.
        /// </summary>
        public async Task<PickupDelivery> Edit(PickupDelivery item)
        {
            try
            {
                HttpResponseMessage response = await httpClient.PutAsync("pickupdelivery/edit", (new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")));
                string content = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<PickupDelivery>(content);
                }
                else
                {
                    item = null;
                }
                return item;
            }
            catch (Exception)
            {
                item = null;
                return item;
            }
        }
        /// <summary>
        /// Updates a list in one PUT. Returns the server's list, or null on failure.
        /// </summary>
        public async Task<List<PickupDelivery>> EditList(List<PickupDelivery> item)
        {
            try
            {
                HttpResponseMessage response = await httpClient.PutAsync("pickupdelivery/list", (new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")));
                string content = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<List<PickupDelivery>>(content);
                }
                else
                {
                    item = null;
                }
                return item;
            }
            catch (Exception)
            {
                item = null;
                return item;
            }
        }
        /// <summary>
        /// Returns true only for a success status. The response body is read but not used.
        /// </summary>
        public async Task<bool> Delete(long id)
        {
            bool isDelete = false;
            try
            {
                HttpResponseMessage response = await httpClient.DeleteAsync("pickupdelivery/" + id);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    isDelete = true;
                }
                else
                {
                    isDelete = false;
                }
                return isDelete;
            }
            catch (Exception)
            {
                isDelete = false;
                return isDelete;
            }
        }
        /// <summary>
        /// The list travels in a POST body to the deletelist route. Only the status code decides
        /// the result.
        /// </summary>
        public async Task<bool> DeleteList(List<PickupDelivery> item)
        {
            bool isDelete = false;
            try
            {
                HttpResponseMessage response = await httpClient.PostAsync("pickupdelivery/deletelist", (new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")));
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    isDelete = true;
                }
                else
                {
                    isDelete = false;
                }
                return isDelete;
            }
            catch (Exception)
            {
                isDelete = false;
                return isDelete;
            }
        }
        /// <summary>
        /// Reports failed rows with a failure status id and a new schedule date. Returns the
        /// server's updated rows, or null on failure.
        /// </summary>
        public async Task<List<PickupDelivery>> HandleDeliveryFailure(List<PickupDelivery> pickupDeliveryList, int pickupDeliveryFailureStatusId,DateTime ScheduleDate)
        {
            List<PickupDelivery> items = null;
            try
            {
                // hh with tt gives 12-hour time, and the designators depend on the current
                // culture.
                var dateString = ScheduleDate.ToString("MM/dd/yyyy hh:mm:ss tt");
                // Arabic AM/PM designators are replaced with English ones
                if (dateString.Contains("ص") || dateString.Contains("م"))
                {
                    dateString = dateString.Replace("ص", "AM").Replace("م", "PM");
                }
                // All values are strings. The list is serialized first, so it reaches the server
                // as JSON text nested inside the outer JSON object.
                var data = new Dictionary<string, string>
                {
                    { "pickupDeliveryList", JsonConvert.SerializeObject(pickupDeliveryList) },
                    { "pickupDeliveryFailureStatusId", pickupDeliveryFailureStatusId.ToString() },
                    { "ScheduleDate", dateString.ToString() }
                };
                HttpResponseMessage response = await httpClient.PostAsync("pickupdelivery/HandleDeliveryFailure", (new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json")));
                string content = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    items = JsonConvert.DeserializeObject<List<PickupDelivery>>(content);
                }
                else
                {
                    items = null;
                }
                return items;
            }
            catch (Exception)
            {
                items = null;
                return items;
            }
        }

    }
}
