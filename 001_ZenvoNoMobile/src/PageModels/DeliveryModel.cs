/*
 * A view model for a mobile delivery screen that loads pickup-delivery records from a REST API
 * over one shared HttpClient and exposes them as bindable collections (Items for single records,
 * ItemsGroup for per-bin summaries). Older loaders build a text filter expression on the client
 * and send it inside the shared Pagination body, while the "New" loaders post raw parameters and
 * let the server build the filter. All loaders share the IsBusy flag, the Pagination object and
 * the caller-set EmployeeId, StatusId and BinsId, so callers set those fields before calling a
 * loader. Two count methods fill the Total fields, one by counting fetched records on the client
 * and one from a server-side count. The remaining methods are thin create, read, update and delete
 * wrappers that return null, false or an empty object when a request fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Views;
using System.Resources;
using System.Net.Http.Headers;

namespace ZenvoNo.Mobile.PageModels
{
    public class DeliveryModel : BaseViewModel
    {
        /// <summary>
        /// Created once in the constructor with the API base address and token header, so every
        /// request below uses a path relative to that base and carries the token.
        /// </summary>
        HttpClient httpClient;
        /// <summary>
        /// Holds the most recent raw list: Get(expression) replaces it, the item loaders set it to
        /// the ungrouped and unfiltered records, and the grouped server load leaves it as an empty
        /// list.
        /// </summary>
        public List<PickupDelivery> objList;
        public ObservableCollection<PickupDelivery> Items { get; set; }
        public ObservableCollection<PickupDeliveryGroup> ItemsGroup { get; set; }
        /// <summary>
        /// Shared paging state: loaders reset page to 1 on a fresh load and set it to the server's
        /// page plus one after each response, and GetCountAll reuses whatever page and perpage the
        /// last load left here.
        /// </summary>
        public Pagination Pagination = new Pagination();

        /// <summary>
        /// StatusId and BinsId are read by the loaders at call time; a BinsId of 0 means no bin
        /// filter is applied.
        /// </summary>
        public int StatusId;
        public int TypeId;
        public int BinsId;
        public int TotalPending;
        public int TotalCheckOut;
        public int TotalDelivery;
        public int TotalDone;
        public int TotalRejected;
        public int TotalFailed;
        public int TotalNotDelivered;
        public int TotalReturned;
        public int TotalCOD;
        public int EmployeeId { get; set; }
        public int TotalRows;
        /// <summary>
        /// While Last is empty, every load clears its collection and restarts at page 1; once it is
        /// set, a load appends to the existing items unless parameter.Type is "Reload".
        /// </summary>
        public string Last = "";
        public string Search = "";
        public double TotalCODAmount;

        public Command LoadItemsCommand { get; set; }


        public DeliveryModel()
        {
            httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri($"{SharedClass.apiUrl}");
            httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
            objList = new List<PickupDelivery>();
            Items = new ObservableCollection<PickupDelivery>();
            ItemsGroup = new ObservableCollection<PickupDeliveryGroup>();

            // The bound command always uses the server-side loader without parent grouping,
            // passing the view's command parameter through.
            LoadItemsCommand = new Command<ExcuteParameter>(async (parameter) => await ExecuteLoadItemsCommandNew(parameter, false, false));

        }
        #region New
        /// <summary>
        /// Fetches one page of records through GetPagination with a client-built filter, then
        /// counts them per zone and bin into ItemsGroup.
        /// </summary>
        public async Task ExecuteLoadItemsGroupCommand(ExcuteParameter parameter)
        {
            // IsBusy is shared by every Execute method, so starting any load while another is
            // running returns at once without loading anything.
            if (IsBusy)
                return;

            IsBusy = true;
            TotalRows = 0;

            try
            {
                // A fresh load, a null parameter or a "Reload" request empties the groups and
                // rewinds paging before the query is built.
                if (Last == "" || parameter == null || parameter.Type == "Reload")
                {
                    ItemsGroup.Clear();
                    Pagination.page = 1;

                    // With no parameter the selected date is used, with type id 1 and category id
                    // 1.
                    if (parameter == null)
                    {
                        parameter = new ExcuteParameter();
                        parameter.Date = SharedClass.SelectedDate;
                        parameter.PickupDeliveryTypeId = 1;
                        parameter.PickupDeliveryCategoryId = 1;
                    }
                }

                //define number of orders from backend
                if (Pagination.perpage == 0)
                {
                    // perpage is only set when still 0, so a value set earlier by a caller or a
                    // previous load is kept.
                    Pagination.perpage = 1000;
                }



                // The date is matched as text in day-month-year form with hyphens, so only records
                // whose assign date string starts with the same text pass the filter.
                Pagination.AdditionalSearch = $"EmployeeId = {EmployeeId} AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + parameter.Date.ToString("dd-MM-yyyy") + "\") ";
                Pagination.AdditionalSearch += $" AND PickupDeliveryStatusId = {StatusId}";
                // The server filter uses the parameter's type id, but the grouping below keeps
                // only type id 2, so a call whose parameter type is not 2 ends with ItemsGroup
                // empty.
                Pagination.AdditionalSearch += $" AND PickupDeliveryTypeId = {parameter.PickupDeliveryTypeId} ";
                Pagination.AdditionalSearch += $" AND Canceled = false";


                // GetPagination returns an empty dictionary on any failure, which the Count check
                // below treats as no data and leaves ItemsGroup as it was.
                var values = await GetPagination(Pagination);
                if (values != null)
                {
                    if (values != null)
                    {
                        if (values.Count > 0)
                        {
                            var obj = values["meta"];
                            if (obj != null)
                            {
                                var pagination = JsonConvert.DeserializeObject<Pagination>(JsonConvert.SerializeObject(obj));
                                // Groups are rebuilt only while the current page does not exceed
                                // the server's page count; for example, with pages 3 and page 4
                                // the groups are cleared instead.
                                if (Pagination.page <= pagination.pages)
                                {
                                    Pagination.page = pagination.page + 1;
                                    Pagination.total = pagination.total;
                                    var obj1 = values["data"];
                                    if (obj1 != null)
                                    {
                                        var data = (JsonConvert.DeserializeObject<List<PickupDelivery>>(JsonConvert.SerializeObject(obj1)));
                                        // Records with a BinsId of 0 or less are dropped before
                                        // grouping.
                                        var data1 = data.Where(d => d.BinsId > 0);
                                        var dataList = data1.ToList();

                                        // Records sharing zone, bin and type form one group whose
                                        // Count is the number of records; the status comes from
                                        // StatusId, and groups are sorted by bin name.
                                        List<PickupDeliveryGroup> pickupDeliveryGroup = dataList.Where(a => a.PickupDeliveryTypeId == 2).GroupBy(x => new { x.ZoneId, x.ZoneName, x.BinsId, x.BinsName, x.PickupDeliveryTypeId }).Select(x => new PickupDeliveryGroup
                                        {
                                            ZoneId = x.Key.ZoneId,
                                            ZoneName = x.Key.ZoneName,
                                            BinsId = x.Key.BinsId,
                                            BinsName = x.Key.BinsName,
                                            PickupDeliveryTypeId = x.Key.PickupDeliveryTypeId,
                                            PickupDeliveryStatusId = StatusId,
                                            Count = x.Count()
                                        }).OrderBy(x => x.BinsName).ToList();

                                        // Clearing here means ItemsGroup shows only this page's
                                        // groups, even when the call is not a fresh load.
                                        ItemsGroup.Clear();
                                        foreach (var p in pickupDeliveryGroup)
                                            ItemsGroup.Add(p);

                                        // TotalRows is the number of groups, not the number of
                                        // records.
                                        TotalRows = ItemsGroup.Count();
                                    }
                                }
                                else
                                {
                                    ItemsGroup.Clear();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Running in finally clears IsBusy even after an exception, so later loads are not
                // blocked.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads records into Items with a filter built on the client; a "COD" request first
        /// narrows the query to orders carrying cash-on-delivery amounts.
        /// </summary>
        public async Task ExecuteLoadItemsCommand(ExcuteParameter parameter, bool GroupByParent = false, bool IsReturned = false)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            TotalRows = 0;

            try
            {
                List<PickupDelivery> retvalue = new List<PickupDelivery>();
                if (Last == "" || parameter == null || parameter.Type == "Reload")
                {
                    Items.Clear();
                    Pagination.page = 1;

                    if (parameter == null)
                    {
                        parameter = new ExcuteParameter();
                        parameter.Date = SharedClass.SelectedDate;
                        parameter.PickupDeliveryTypeId = 1;
                    }
                }

                //define number of orders from backend
                if (Pagination.perpage == 0)
                {
                    Pagination.perpage = 1000;
                }

                // For "COD", orders are fetched through OrderModel with their own Pagination so
                // the shared paging state is untouched, and their amounts and count fill
                // TotalCODAmount and TotalCOD.
                if (parameter.Type == "COD")
                {
                    List<Order> OrderList = new List<Order>();
                    Pagination codPagination = new Pagination();
                    OrderModel orderModel = new OrderModel();
                    codPagination.AdditionalSearch = $"ParentId = 0 AND CODAmount > 0 AND CODCollectedEmployeeId = {EmployeeId} AND CODReceivedEmployeeId = 0";
                    // If the order request fails, the empty dictionary has no "data" key, the
                    // indexer throws, and the outer catch ends the load with Items unchanged apart
                    // from any earlier clear.
                    var codData = (await orderModel.GetPagination(codPagination))["data"];
                    if (codData != null)
                    {
                        OrderList = JsonConvert.DeserializeObject<List<Order>>(JsonConvert.SerializeObject(codData));
                    }
                    TotalCODAmount = OrderList.Sum(x => x.CODAmount);
                    TotalCOD = OrderList.Count();
                    // Order ids are de-duplicated and joined with commas; for example, ids 12, 15,
                    // 12 give "12,15". With no orders, Aggregate throws on the empty sequence and
                    // the load stops in the catch below.
                    var orderIds = OrderList.Select(x => x.OrderId.ToString()).Distinct().ToList().Aggregate((x, y) => x + "," + y);
                    // Matches the orders themselves and any records whose ParentId is one of them,
                    // replacing the date filter used otherwise.
                    Pagination.AdditionalSearch = $"EmployeeId = {EmployeeId} AND (OrderId IN ({orderIds}) OR ParentId IN ({orderIds}))";
                }
                else
                {
                    Pagination.AdditionalSearch = $"EmployeeId = {EmployeeId} AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + parameter.Date.ToString("dd-MM-yyyy") + "\") ";
                }

                Pagination.AdditionalSearch += $" AND PickupDeliveryStatusId = {StatusId}";
                Pagination.AdditionalSearch += $" AND PickupDeliveryTypeId = {parameter.PickupDeliveryTypeId} ";
                // Category 2 widens to every category except 1; for example, records in categories
                // 2, 3 and 4 all match, while any other category is matched exactly.
                if (parameter.PickupDeliveryCategoryId == 2)
                {
                    Pagination.AdditionalSearch += $" And PickupDeliveryCategoryId != {1}";
                }
                else
                {
                    Pagination.AdditionalSearch += $" AND PickupDeliveryCategoryId = {parameter.PickupDeliveryCategoryId} ";
                }
                // The bin filter is applied here on the server and again on the client when items
                // are added.
                if (BinsId != 0)
                {
                    Pagination.AdditionalSearch += $" AND BinsId = {BinsId} ";
                }

                var values = await GetPagination(Pagination);
                if (values != null)
                {
                    if (values.Count > 0)
                    {
                        var obj = values["meta"];
                        if (obj != null)
                        {
                            var pagination = JsonConvert.DeserializeObject<Pagination>(JsonConvert.SerializeObject(obj));

                            // Unlike the group loader, the page count is not checked here, so each
                            // response advances the page.
                            Pagination.page = pagination.page + 1;
                            Pagination.total = pagination.total;
                            var obj1 = values["data"];
                            if (obj1 != null)
                            {
                                retvalue = (JsonConvert.DeserializeObject<List<PickupDelivery>>(JsonConvert.SerializeObject(obj1)));
                                // objList keeps the full page before grouping and bin filtering,
                                // for callers that need every record.
                                objList = retvalue;
                                if (parameter.Type == "COD")
                                {
                                    objList = retvalue;
                                }
                                // Grouping keeps the first record per MainParentId; for example,
                                // records with MainParentId 7, 7 and 9 become two items.
                                if (GroupByParent)
                                {
                                    retvalue = retvalue.GroupBy(f =>
                                    f.MainParentId).Select(d => d.FirstOrDefault()).ToList();
                                }

                                // Each added record gets exactly one of the two flags, parent
                                // section when grouped and child section otherwise.
                                if (BinsId != 0)
                                {
                                    foreach (var ord in retvalue.Where(x => x.BinsId == BinsId))
                                    {
                                        if (GroupByParent)
                                        {
                                            ord.ShowParentSection = true;
                                        }
                                        else
                                        {
                                            ord.ShowChiledSection = true;
                                        }
                                        // Items is appended to, so a load that is not a fresh load
                                        // adds this page after the earlier ones.
                                        Items.Add(ord);
                                    }
                                }
                                else
                                {

                                    foreach (var ord in retvalue)
                                    {
                                        if (GroupByParent)
                                        {
                                            ord.ShowParentSection = true;
                                        }
                                        else
                                        {
                                            ord.ShowChiledSection = true;
                                        }
                                        Items.Add(ord);
                                    }
                                }
                                // TotalRows counts everything in Items, including records from
                                // earlier pages.
                                TotalRows = Items.Count;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same flow as ExecuteLoadItemsCommand, but the server builds the filter from the posted
        /// parameters and returns one page of records.
        /// </summary>
        public async Task ExecuteLoadItemsCommandNew(ExcuteParameter parameter, bool GroupByParent = false, bool IsReturned = false)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            TotalRows = 0;

            try
            {
                List<PickupDelivery> retvalue = new List<PickupDelivery>();
                if (Last == "" || parameter == null || parameter.Type == "Reload")
                {
                    Items.Clear();
                    Pagination.page = 1;

                    if (parameter == null)
                    {
                        parameter = new ExcuteParameter();
                        parameter.Date = SharedClass.SelectedDate;
                        parameter.PickupDeliveryTypeId = 1;
                    }
                }

                var rParams = new Dictionary<string, string>();
                // The parameter is serialized to a JSON string and then placed inside a dictionary
                // that is serialized again, so the server receives it as a nested JSON string.
                rParams.Add("Parameter", JsonConvert.SerializeObject(parameter));
                rParams.Add("EmployeeId", $"{EmployeeId}");
                rParams.Add("StatusId", $"{StatusId}");
                rParams.Add("BinsId", $"{BinsId}");
                // bool.ToString sends "True" or "False".
                rParams.Add("GroupByParent", GroupByParent.ToString());

                try
                {
                    var uri = $"pickupdelivery/LoadItemsMobileDelivery";

                    var response = await httpClient.PostAsync($"{uri}", new StringContent(JsonConvert.SerializeObject(rParams), Encoding.UTF8, "application/json"));
                    string result = response.Content.ReadAsStringAsync().Result;

                    // On an error status nothing is added and TotalRows stays 0, though Items may
                    // already have been cleared above.
                    if (response.IsSuccessStatusCode)
                    {
                        var values = JsonConvert.DeserializeObject<Dictionary<string, object>>(result);

                        if (values != null)
                        {
                            if (values.Count > 0)
                            {
                                // A response without a "meta" or "data" key makes the indexer
                                // throw; the inner catch then ends the load quietly.
                                var obj = values["meta"];
                                if (obj != null)
                                {
                                    var pagination = JsonConvert.DeserializeObject<Pagination>(JsonConvert.SerializeObject(obj));

                                    Pagination.page = pagination.page + 1;
                                    Pagination.total = pagination.total;
                                    var obj1 = values["data"];
                                    if (obj1 != null)
                                    {
                                        retvalue = (JsonConvert.DeserializeObject<List<PickupDelivery>>(JsonConvert.SerializeObject(obj1)));
                                        objList = retvalue;
                                        if (parameter.Type == "COD")
                                        {
                                            objList = retvalue;
                                        }
                                        if (GroupByParent)
                                        {
                                            retvalue = retvalue.GroupBy(f =>
                                            f.MainParentId).Select(d => d.FirstOrDefault()).ToList();
                                        }

                                        // BinsId is also sent to the server, but records are still
                                        // filtered by bin here before being shown.
                                        if (BinsId != 0)
                                        {
                                            foreach (var ord in retvalue.Where(x => x.BinsId == BinsId))
                                            {
                                                if (GroupByParent)
                                                {
                                                    ord.ShowParentSection = true;
                                                }
                                                else
                                                {
                                                    ord.ShowChiledSection = true;
                                                }
                                                Items.Add(ord);
                                            }
                                        }
                                        else
                                        {

                                            foreach (var ord in retvalue)
                                            {
                                                if (GroupByParent)
                                                {
                                                    ord.ShowParentSection = true;
                                                }
                                                else
                                                {
                                                    ord.ShowChiledSection = true;
                                                }
                                                Items.Add(ord);
                                            }
                                        }
                                        TotalRows = Items.Count;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }

            }
            catch (Exception ex)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Removing from the observable collection raises a change notification, so the bound list
        /// updates without a reload.
        /// </summary>
        public void RemoveItem(PickupDelivery pickupDelivery)
        {
            Items.Remove(pickupDelivery);
        }

        public void RemoveItemGroup(PickupDeliveryGroup pickupDeliveryGroup)
        {
            ItemsGroup.Remove(pickupDeliveryGroup);
        }
        public void RemoveAllItems()
        {
            Items.Clear();
        }

        /// <summary>
        /// Counts records per status on the client from one page fetched with the shared
        /// Pagination, so page and perpage are whatever the last load left.
        /// </summary>
        public async Task GetCountAll(ExcuteParameter parameter)
        {
            // Only this expression replaces the shared filter, and a null parameter falls back to
            // the selected date.
            Pagination.AdditionalSearch = $"EmployeeId = {EmployeeId} AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + (parameter == null ? SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") : parameter.Date.ToString("dd-MM-yyyy")) + "\") ";


            List<PickupDelivery> PickupDeliveryList = new List<PickupDelivery>();
            // If the request fails the list stays empty and every total below becomes 0.
            var values = await GetPagination(Pagination);
            if (values != null)
            {
                if (values.Count > 0)
                {
                    var obj = values["meta"];
                    if (obj != null)
                    {
                        var obj1 = values["data"];
                        if (obj1 != null)
                        {
                            PickupDeliveryList = (JsonConvert.DeserializeObject<List<PickupDelivery>>(JsonConvert.SerializeObject(obj1)));
                        }
                    }
                }
            }

            var data1 = PickupDeliveryList.Where(d => d.BinsId > 0);
            // A null parameter keeps all types and categories; otherwise only the parameter's type
            // and category are counted.
            var dataList = data1.Where(x => parameter == null || (x.PickupDeliveryTypeId == parameter.PickupDeliveryTypeId && x.PickupDeliveryCategoryId == parameter.PickupDeliveryCategoryId)).Select(a => a);
            // One count per employee, status and category combination; for example, four category
            // 1 records with status 2 give a single entry with Count 4.
            List<PickupDeliveryCount> PickupDeliveryCountList = dataList.GroupBy(x => new { x.EmployeeId, x.PickupDeliveryStatusId, x.PickupDeliveryCategoryId }).Select(x => new PickupDeliveryCount
            {
                EmployeeId = x.Key.EmployeeId,
                PickupDeliveryStatusId = x.Key.PickupDeliveryStatusId,
                PickupDeliveryCategoryId = x.Key.PickupDeliveryCategoryId,
                Count = x.Count()
            }).ToList();



            // Each of these six totals takes the count for category 1 and one status id, and
            // FirstOrDefault yields 0 when no such group exists.
            TotalPending = PickupDeliveryCountList.Where(x => x.PickupDeliveryCategoryId == 1 && x.PickupDeliveryStatusId == 1).Select(x => x.Count).FirstOrDefault();
            TotalCheckOut = PickupDeliveryCountList.Where(x => x.PickupDeliveryCategoryId == 1 && x.PickupDeliveryStatusId == 2).Select(x => x.Count).FirstOrDefault();
            TotalDelivery = PickupDeliveryCountList.Where(x => x.PickupDeliveryCategoryId == 1 && x.PickupDeliveryStatusId == 3).Select(x => x.Count).FirstOrDefault();
            TotalDone = PickupDeliveryCountList.Where(x => x.PickupDeliveryCategoryId == 1 && x.PickupDeliveryStatusId == 4).Select(x => x.Count).FirstOrDefault();
            TotalRejected = PickupDeliveryCountList.Where(x => x.PickupDeliveryCategoryId == 1 && x.PickupDeliveryStatusId == 5).Select(x => x.Count).FirstOrDefault();
            TotalFailed = PickupDeliveryCountList.Where(x => x.PickupDeliveryCategoryId == 1 && x.PickupDeliveryStatusId == 6).Select(x => x.Count).FirstOrDefault();
            // These last two totals count the whole fetched list, ignoring the parameter filter;
            // not delivered means category 2, 3 or 4 with type 1 and status 3.
            TotalNotDelivered = PickupDeliveryList.Where(x => ((x.PickupDeliveryCategoryId == 2 || x.PickupDeliveryCategoryId == 3 || x.PickupDeliveryCategoryId == 4) && (x.PickupDeliveryTypeId == 1 ? x.PickupDeliveryStatusId == 3 : false))).Count();
            // Returned counts category 2, type 1, status 4.
            TotalReturned = PickupDeliveryList.Where(x => x.PickupDeliveryCategoryId == 2 && x.PickupDeliveryTypeId == 1 && x.PickupDeliveryStatusId == 4).Count();


        }



        /// <summary>
        /// An empty expression fetches every record; otherwise the expression is placed in the URL
        /// path as given. Any failure returns the empty list assigned first, which also stays in
        /// objList.
        /// </summary>
        public async Task<List<PickupDelivery>> Get(string expression = "")
        {
            objList = new List<PickupDelivery>();
            try
            {
                HttpResponseMessage response;
                if (expression == "")
                    response = await httpClient.GetAsync($"pickupdelivery");
                else
                    response = await httpClient.GetAsync($"pickupdelivery/listwhere/{expression}");

                string result = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                {
                    objList = JsonConvert.DeserializeObject<List<PickupDelivery>>(result);
                }
            }
            catch (Exception)
            {
            }

            return objList;
        }

        /// <summary>
        /// Posts the paging object as the request body and returns the server's top-level JSON
        /// object as a dictionary, expected to hold "meta" and "data"; any failure or error status
        /// returns an empty dictionary instead.
        /// </summary>
        public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
        {
            Dictionary<string, object> objectList = new Dictionary<string, object>();
            try
            {
                var response = await httpClient.PostAsync($"pickupdelivery/listwherepagination", new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json"));

                // The body is read before the status is checked, but it is only parsed on success.
                string result = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                {
                    objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(result);
                }
            }
            catch (Exception)
            {
            }

            return objectList;
        }



        /// <summary>
        /// On failure this returns a new, empty PickupDelivery rather than null, so callers cannot
        /// tell a miss apart by a null check.
        /// </summary>
        public async Task<PickupDelivery> Get(int id)
        {
            PickupDelivery pickupdelivery = new PickupDelivery();

            try
            {
                var response = await httpClient.GetAsync($"pickupdelivery/{id}");

                string result = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                {
                    pickupdelivery = JsonConvert.DeserializeObject<PickupDelivery>(result);
                }
            }
            catch (Exception)
            {
            }

            return pickupdelivery;
        }

        /// <summary>
        /// Returns the record as the server sends it back, or null on an error status or exception.
        /// </summary>
        public async Task<PickupDelivery> Add(PickupDelivery item)
        {
            try
            {
                var response = await httpClient.PostAsync($"pickupdelivery", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                string result = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<PickupDelivery>(result);
                }
                else
                {
                    item = null;
                }
            }
            catch (Exception)
            {
                item = null;
            }
            return item;
        }

        /// <summary>
        /// Same contract as Add for a whole list: the server's list on success, otherwise null.
        /// </summary>
        public async Task<List<PickupDelivery>> AddList(List<PickupDelivery> item)
        {
            try
            {
                var response = await httpClient.PostAsync($"pickupdelivery/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                string result = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<List<PickupDelivery>>(result);
                }
                else
                {
                    item = null;
                }
            }
            catch (Exception)
            {
                item = null;
            }
            return item;
        }

        /// <summary>
        /// Sends the record with PUT to the edit path; returns the server's copy or null.
        /// </summary>
        public async Task<PickupDelivery> Edit(PickupDelivery item)
        {
            try
            {
                var response = await httpClient.PutAsync($"pickupdelivery/edit", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                string result = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<PickupDelivery>(result);
                }
                else
                {
                    item = null;
                }
            }
            catch (Exception)
            {
                item = null;
            }
            return item;
        }

        /// <summary>
        /// PUTs the whole list and returns the server's list, or null on failure.
        /// </summary>
        public async Task<List<PickupDelivery>> EditList(List<PickupDelivery> item)
        {
            try
            {
                var response = await httpClient.PutAsync($"pickupdelivery/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                string result = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<List<PickupDelivery>>(result);
                }
                else
                {
                    item = null;
                }
            }
            catch (Exception)
            {
                item = null;
            }
            return item;
        }

        /// <summary>
        /// True only when the server answers with a success status; errors and exceptions both give
        /// false.
        /// </summary>
        public async Task<bool> Delete(long id)
        {
            bool retvalue = false;
            try
            {
                var response = await httpClient.DeleteAsync($"pickupdelivery/{id}");
                string result = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                {
                    retvalue = true;
                }
                else
                {
                    retvalue = false;
                }
            }
            catch (Exception)
            {
                retvalue = false;
            }
            return retvalue;
        }

        /// <summary>
        /// Deletion of several records is sent as a POST with the list in the body; true only on a
        /// success status.
        /// </summary>
        public async Task<bool> DeleteList(List<PickupDelivery> item)
        {
            bool retvalue = false;
            try
            {
                var response = await httpClient.PostAsync($"pickupdelivery/deletelist", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                string result = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                {
                    retvalue = true;
                }
                else
                {
                    retvalue = false;
                }
            }
            catch (Exception)
            {
                retvalue = false;
            }
            return retvalue;
        }

        #endregion
        /// <summary>
        /// Asks the server for the counts and copies each known key into its Total field; keys not
        /// in the response leave their fields unchanged, and unknown keys are ignored.
        /// </summary>
        public async Task GetCountAllNew(ExcuteParameter parameter)
        {
            try
            {
                var txtSearch = $"EmployeeId = {EmployeeId} AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + (parameter == null ? SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") : parameter.Date.ToString("dd-MM-yyyy")) + "\") ";

                var data = new Dictionary<string, string>();
                data.Add("Expression", txtSearch);
                // A null parameter is sent as the JSON text "null"; the date in the expression
                // then comes from the selected date.
                data.Add("Parameter", JsonConvert.SerializeObject(parameter));
                var retvalue = new Dictionary<string, int>();
                try
                {
                    var response = await httpClient.PostAsync($"pickupdelivery/GetCountMobileDelivery", new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json"));
                    string result = response.Content.ReadAsStringAsync().Result;

                    if (response.IsSuccessStatusCode)
                    {
                        retvalue = JsonConvert.DeserializeObject<Dictionary<string, int>>(result);
                    }
                }
                catch (Exception)
                {
                }

                // The check matters because a response body of "null" deserializes to a null
                // dictionary.
                if (retvalue != null)
                {
                    foreach (var count in retvalue)
                    {
                        switch (count.Key)
                        {
                            case "TotalPending":
                                TotalPending = count.Value;
                                break;
                            case "TotalCheckOut":
                                TotalCheckOut = count.Value;
                                break;
                            case "TotalDelivery":
                                TotalDelivery = count.Value;
                                break;
                            case "TotalDone":
                                TotalDone = count.Value;
                                break;
                            case "TotalRejected":
                                TotalRejected = count.Value;
                                break;
                            case "TotalFailed":
                                TotalFailed = count.Value;
                                break;
                            case "TotalNotDelivered":
                                TotalNotDelivered = count.Value;
                                break;
                            case "TotalReturned":
                                TotalReturned = count.Value;
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Server-side counterpart of ExecuteLoadItemsGroupCommand: the server returns ready-made
        /// groups, which replace ItemsGroup.
        /// </summary>
        public async Task ExecuteLoadItemsGroupCommandNew(ExcuteParameter parameter)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            TotalRows = 0;

            try
            {
                List<PickupDelivery> retvalue = new List<PickupDelivery>();
                if (Last == "" || parameter == null || parameter.Type == "Reload")
                {
                    ItemsGroup.Clear();
                    Pagination.page = 1;

                    if (parameter == null)
                    {
                        parameter = new ExcuteParameter();
                        parameter.Date = SharedClass.SelectedDate;
                        // The default here uses type id 2, where the item loaders default to type
                        // id 1.
                        parameter.PickupDeliveryTypeId = 2;
                        parameter.PickupDeliveryCategoryId = 1;
                    }
                }

                var rParams = new Dictionary<string, string>();
                rParams.Add("Parameter", JsonConvert.SerializeObject(parameter));
                rParams.Add("EmployeeId", $"{EmployeeId}");
                rParams.Add("StatusId", $"{StatusId}");


                try
                {
                    var uri = $"pickupdelivery/LoadItemsMobileDeliveryGrouped";

                    var response = await httpClient.PostAsync($"{uri}", new StringContent(JsonConvert.SerializeObject(rParams), Encoding.UTF8, "application/json"));
                    string result = response.Content.ReadAsStringAsync().Result;

                    if (response.IsSuccessStatusCode)
                    {
                        var values = JsonConvert.DeserializeObject<Dictionary<string, object>>(result);

                        if (values != null)
                        {
                            if (values.Count > 0)
                            {
                                var obj = values["meta"];
                                if (obj != null)
                                {
                                    var pagination = JsonConvert.DeserializeObject<Pagination>(JsonConvert.SerializeObject(obj));

                                    Pagination.page = pagination.page + 1;
                                    Pagination.total = pagination.total;
                                    var obj1 = values["data"];
                                    if (obj1 != null)
                                    {
                                        var data = (JsonConvert.DeserializeObject<List<PickupDeliveryGroup>>(JsonConvert.SerializeObject(obj1)));
                                        // retvalue is still the empty list created above, so this
                                        // leaves objList empty after a grouped load.
                                        retvalue.RemoveAll(x => x.IsVirtualParent);
                                        objList = retvalue;
                                        var pickupDeliveryGroup = data;

                                        // Clearing before adding means ItemsGroup always holds
                                        // only the latest response.
                                        ItemsGroup.Clear();
                                        foreach (var p in pickupDeliveryGroup)
                                            ItemsGroup.Add(p);

                                        TotalRows = ItemsGroup.Count();
                                    }
                                }

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }

            }
            catch (Exception ex)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
