/*
 * Loads and edits pickup and delivery records for one employee through a REST API and shapes them
 * for a mobile page, either as a flat list or as per-shipper groups, with per-status totals. Every
 * request goes through a single HttpClient built in the constructor, and filters are either
 * composed here as an expression string in the shared Pagination object or left to the server by
 * the "New" variants. The load methods share the IsBusy flag, the Pagination page cursor and the
 * Last and Search fields, so a load starts over from page 1 whenever Last is empty or the
 * parameter asks for a reload. Loaded rows are appended to the Items or ItemsGroup collections,
 * and TotalRows reports how many the collection holds afterwards.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Text.Json;
using Newtonsoft.Json;
using ZenvoNo.Mobile.Classes;
namespace ZenvoNo.Mobile.PageModels;

/// <summary>
/// View model behind the pickup screen; IsBusy comes from BaseViewModel and keeps more than one
/// load from running at a time.
/// </summary>
public class PickupModel : BaseViewModel
{
    /// <summary>
    /// Shared by every request method, so its base address and token header apply to all of them.
    /// </summary>
    HttpClient httpClient;

    /// <summary>
    /// Flat list shown by the page; load methods append to it, and only a reload or RemoveAllItems
    /// empties it.
    /// </summary>
    public ObservableCollection<PickupDelivery> Items { get; set; }
    /// <summary>
    /// Per-shipper summary rows, built locally by ExecuteLoadItemsGroupCommand or received
    /// ready-made by ExecuteLoadItemsGroupCommandNew.
    /// </summary>
    public ObservableCollection<PickupDeliveryGroup> ItemsGroup { get; set; }

    /// <summary>
    /// Most recent list fetched by Get or by a flat load, taken after virtual parents are removed
    /// but before any filtering by shipper.
    /// </summary>
    public List<PickupDelivery> objList;
    public int EmployeeId { get; set; }
    /// <summary>
    /// StatusId and ShipperId narrow the loads; a ShipperId of 0 means no shipper is selected.
    /// </summary>
    public int StatusId;
    public int TypeId;
    public int ShipperId;
    /// <summary>
    /// Per-status counters filled by GetCountAll or GetCountAllNew.
    /// </summary>
    public int TotalPending;
    public int TotalPickup;
    public int TotalCheckIn;
    public int TotalDone;
    public int TotalRejected;
    public int TotalFailed;
    /// <summary>
    /// Number of rows in Items or ItemsGroup after the latest load; it is set to 0 at the start of
    /// each load, so a failed load leaves it at 0.
    /// </summary>
    public int TotalRows;
    public double TotalCODAmount;

    public Command LoadItemsCommand { get; set; }

    /// <summary>
    /// Carries the page cursor, page size and filter expression between calls; load methods move
    /// page forward so the next call fetches the following page.
    /// </summary>
    public Classes.Pagination Pagination = new Classes.Pagination();
    /// <summary>
    /// While Last is empty, every load clears its collection and restarts at page 1.
    /// </summary>
    public string Last = "";
    public string Search = "";
    /// <summary>
    /// Sets up the HTTP client and empty collections, and binds LoadItemsCommand to the
    /// server-filtered flat load.
    /// </summary>
    public PickupModel()
    {
        httpClient = new HttpClient();
        // A missing apiUrl becomes an empty string, so the Uri constructor gets an empty string
        // instead of null.
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
        // The API token is sent as a "token" header on every request made through this client.
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);

        objList = new List<PickupDelivery>();
        Items = new ObservableCollection<PickupDelivery>();
        ItemsGroup = new ObservableCollection<PickupDeliveryGroup>();

        // The command takes an ExcuteParameter and awaits ExecuteLoadItemsCommandNew, so a binding
        // that passes null gets that method's default parameter.
        LoadItemsCommand = new Command<ExcuteParameter>(async (c) => await ExecuteLoadItemsCommandNew(c));
    }

    /// <summary>
    /// Builds the per-shipper groups on the client: it fetches one page of rows matching the
    /// employee, date, status and type, keeps the pickups, groups them by shipper and publishes the
    /// groups into ItemsGroup.
    /// </summary>
    public async Task ExecuteLoadItemsGroupCommand(ExcuteParameter parameter)
    {
        // A call made while another load is running returns at once and loads nothing.
        if (IsBusy)
            return;

        IsBusy = true;
        TotalRows = 0;
        try
        {
            var pickupDeliveryList = new List<PickupDelivery>();

            // A reload clears the groups and rewinds to page 1; otherwise the page cursor left by
            // the previous call is used.
            if (this.Last == "" || parameter == null || parameter.Type == "Reload")
            {
                ItemsGroup.Clear();
                Pagination.page = 1;
                // With no parameter the defaults are the shared selected date, type 1 and category
                // 1.
                if (parameter == null)
                {
                    parameter = new ExcuteParameter();
                    parameter.Date = SharedClass.SelectedDate;
                    parameter.PickupDeliveryTypeId = 1;
                    parameter.PickupDeliveryCategoryId = 1;
                }
            }

            // A page size of 0 is replaced by 1000, so one request usually covers a whole day's
            // assignments.
            if (Pagination.perpage == 0)
                Pagination.perpage = 1000;
            // Filter expression for the API, compared as text: the assignment date is formatted
            // day-month-year and matched against the chosen date, e.g. employee 7, status 2 and
            // type 1 give "EmployeeId = 7 AND AssignDateTime.Date... AND PickupDeliveryStatusId =
            // 2 AND PickupDeliveryTypeId = 1 AND Canceled = false".
            Pagination.AdditionalSearch = "EmployeeId = " + EmployeeId.ToString() + " AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + parameter.Date.ToString("dd-MM-yyyy") + "\") ";
            Pagination.AdditionalSearch += " AND PickupDeliveryStatusId = " + this.StatusId.ToString();
            Pagination.AdditionalSearch += " AND PickupDeliveryTypeId = " + parameter.PickupDeliveryTypeId.ToString() + " ";
            Pagination.AdditionalSearch += " AND Canceled = false";
            // GetPagination returns an empty dictionary on any failure, so the Count check below
            // treats errors the same as no data.
            Dictionary<string, object> keyValuePairs = await this.GetPagination(Pagination);
            if (keyValuePairs != null && keyValuePairs.Count > 0)
            {
                // The dictionary indexer throws if "meta" or "data" is absent; the catch below
                // then ends the load with nothing added.
                object metaObj = keyValuePairs["meta"];
                if (metaObj != null)
                {
                    // The meta value arrives as a loosely typed JSON object, so it is serialized
                    // again and read back as a Pagination.
                    var meta = JsonConvert.DeserializeObject<Classes.Pagination>(JsonConvert.SerializeObject(metaObj));
                    // Past the last page the groups are cleared instead of loaded; for example,
                    // with page 4 and meta.pages 3 the screen shows no groups.
                    if (Pagination.page <= meta.pages)
                    {
                        // The cursor moves to the page after the one the server returned, e.g. a
                        // returned page 1 sets page to 2 for the next call.
                        Pagination.page = meta.page + 1;
                        Pagination.total = meta.total;
                        object dataObj = keyValuePairs["data"];
                        if (dataObj != null)
                        {
                            var data = JsonConvert.DeserializeObject<List<PickupDelivery>>(JsonConvert.SerializeObject(dataObj));
                            // Virtual parent rows are removed before grouping so they add to no
                            // count.
                            data.RemoveAll(x => x.IsVirtualParent);

                            // Only pickup-type rows are grouped, one group per shipper with its
                            // city and type; e.g. three rows from shipper A and one from shipper B
                            // give two groups with Count 3 and 1, sorted by shipper name.
                            var _itemsGroup =
                                (from a in data
                                    where a.PickupDeliveryTypeId == (int)Enums.PickupDeliveryTypeEnum.Pickup
                                    group a by new { a.ShipperId, a.ShipperName, a.ShipperAddressCityId, a.ShipperAddressCity, a.PickupDeliveryTypeId } into x
                                    select new PickupDeliveryGroup
                                    {
                                        ShipperId = x.Key.ShipperId,
                                        ShipperName = x.Key.ShipperName,
                                        ShipperAddressCity = x.Key.ShipperAddressCity,
                                        ShipperAddressCityId = x.Key.ShipperAddressCityId.ToString(),
                                        PickupDeliveryTypeId = x.Key.PickupDeliveryTypeId,
                                        PickupDeliveryStatusId = this.StatusId,
                                        Count = x.Count()
                                    }).OrderBy(x => x.ShipperName).ToList();

                            // Groups are published only when no shipper is selected and the call
                            // is not of type "Shipper"; otherwise ItemsGroup is left as it was and
                            // TotalRows stays 0.
                            if (ShipperId == 0 && parameter.Type != "Shipper")
                            {
                                this.ItemsGroup.Clear();
                                foreach (var pickupDelivery in _itemsGroup)
                                    this.ItemsGroup.Add(pickupDelivery);

                                TotalRows = ItemsGroup.Count();
                                return;
                            }
                        }
                    }
                    else
                        this.ItemsGroup.Clear();
                }
            }
            // Reached when the response holds no data or no meta, leaving the collection and
            // TotalRows as they were after the reset at the start.
            return;
        }
        catch (Exception ex)
        {
            return;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Flat load with the filter built on the client: it fetches a page of matching rows, stores
    /// them in objList and appends them to Items, keeping only the selected shipper's rows when one
    /// is set.
    /// </summary>
    public async Task ExecuteLoadItemsCommand(ExcuteParameter parameter, bool shipperRequired = false)
    {
        if (IsBusy)
            return;

        IsBusy = true;
        TotalRows = 0;
        try
        {
            var pickupDeliveryList = new List<PickupDelivery>();

            // Same reset rule as the group load: a reload clears Items and starts at page 1.
            if (this.Last == "" || parameter == null || parameter.Type == "Reload")
            {
                Items.Clear();
                Pagination.page = 1;
                if (parameter == null)
                {
                    parameter = new ExcuteParameter();
                    parameter.Date = SharedClass.SelectedDate;
                    parameter.PickupDeliveryTypeId = 1;
                    parameter.PickupDeliveryCategoryId = 1;
                }
            }

            if (Pagination.perpage == 0)
                Pagination.perpage = 1000;
            // Same employee, date, status and type filter as the group load, without the Canceled
            // condition.
            Pagination.AdditionalSearch = "EmployeeId = " + EmployeeId.ToString() + " AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + parameter.Date.ToString("dd-MM-yyyy") + "\") ";
            Pagination.AdditionalSearch += " AND PickupDeliveryStatusId = " + this.StatusId.ToString();
            Pagination.AdditionalSearch += " AND PickupDeliveryTypeId = " + parameter.PickupDeliveryTypeId.ToString() + " ";
            // City, category and shipper clauses are added only when their values are set, so a
            // city id of 0 means any city.
            if (parameter.PickupDeliveryShipperAddressCityId != 0)
                Pagination.AdditionalSearch += " AND ShipperAddressCityId = " + parameter.PickupDeliveryShipperAddressCityId.ToString() + " ";
            if (parameter.PickupDeliveryCategoryId == (int)PickupDeliveryCategoryEnum.Pickup)
                Pagination.AdditionalSearch += " AND (PickupDeliveryCategoryId = " + ((int)PickupDeliveryCategoryEnum.Pickup).ToString() + " OR PickupDeliveryCategoryId = " + ((int)PickupDeliveryCategoryEnum.Pickup).ToString() + ") ";
            else
                Pagination.AdditionalSearch += " AND PickupDeliveryCategoryId = " + parameter.PickupDeliveryCategoryId.ToString() + " ";
            // A selected shipper limits the server query to that shipper's rows.
            if (ShipperId != 0)
                Pagination.AdditionalSearch += " AND ShipperId = " + ShipperId.ToString() + " ";
            // When shipperRequired is true and no shipper is selected, the clause appended is
            // "ShipperId = 0", so only rows whose ShipperId is 0 come back.
            if (shipperRequired && ShipperId == 0)
                Pagination.AdditionalSearch += " AND ShipperId = " + ShipperId.ToString() + " ";

            Dictionary<string, object> keyValuePairs = await this.GetPagination(Pagination);
            if (keyValuePairs != null && keyValuePairs.Count > 0)
            {
                object metaObj = keyValuePairs["meta"];
                if (metaObj != null)
                {
                    var meta = JsonConvert.DeserializeObject<Classes.Pagination>(JsonConvert.SerializeObject(metaObj));
                    // Unlike the group load, the cursor moves forward without comparing against
                    // meta.pages.
                    Pagination.page = meta.page + 1;
                    Pagination.total = meta.total;

                    object dataObj = keyValuePairs["data"];
                    if (dataObj != null)
                    {
                        pickupDeliveryList = JsonConvert.DeserializeObject<List<PickupDelivery>>(JsonConvert.SerializeObject(dataObj));
                        pickupDeliveryList.RemoveAll(x => x.IsVirtualParent);
                        // objList keeps the whole filtered page, even though Items may receive
                        // only one shipper's rows.
                        objList = pickupDeliveryList;
                        // Rows are filtered by ShipperId on the client as well, so Items holds
                        // only that shipper's rows even if the server returns others.
                        if (ShipperId != 0)
                        {
                            foreach (var pickupDelivery in pickupDeliveryList.Where(x => x.ShipperId == ShipperId))
                            {
                                Items.Add(pickupDelivery);
                            }
                        }
                        else
                        {
                            foreach (var pickupDelivery in pickupDeliveryList)
                            {
                                Items.Add(pickupDelivery);
                            }
                        }

                        // TotalRows counts every row in Items, including those kept from earlier
                        // pages when no reload took place.
                        TotalRows = Items.Count;
                        return;
                    }
                    else
                        return;
                }
                else
                    return;
            }
            return;
        }
        catch (Exception ex)
        {
            return;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// The Remove methods change only the local collections; nothing is sent to the server.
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
    public void RemoveAllItemsGroup()
    {
        ItemsGroup.Clear();
    }
    /// <summary>
    /// Fills the six totals by downloading the employee's rows for the day and counting them on the
    /// client per status and category.
    /// </summary>
    public async Task GetCountAll(ExcuteParameter parameter)
    {
        // The type clause is added only when a parameter is given; without one, every type counts
        // and the shared selected date is used.
        Pagination.AdditionalSearch = (parameter == null ? "" : "PickupDeliveryTypeId = " + parameter.PickupDeliveryTypeId.ToString() + " AND ") + "EmployeeId = " + EmployeeId.ToString() + " AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + (parameter == null ? SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") : parameter.Date.ToString("dd-MM-yyyy")) + "\") ";
        // The page cursor is saved and restored around the request so counting always reads page 1
        // without moving the cursor used by the list loads.
        var savedPage = Pagination.page;
        Pagination.page = 1;
        Dictionary<string, object> keyValuePairs = await this.GetPagination(Pagination);
        // AdditionalSearch is not restored, so the next list load must rebuild its own filter,
        // which all the load methods here do.
        Pagination.page = savedPage;
        if (keyValuePairs != null && keyValuePairs.Count > 0)
        {
            // This method has no try block, so a response without a "data" key throws to the
            // caller.
            object dataObj = keyValuePairs["data"];
            if (dataObj != null)
            {
                var pickupDeliveries = JsonConvert.DeserializeObject<List<PickupDelivery>>(JsonConvert.SerializeObject(dataObj));
                pickupDeliveries.RemoveAll(x => x.IsVirtualParent);
                // Groups rows by employee, status and category and counts each group; e.g. four
                // pending ConfirmDelivery rows form one group with Count 4.
                var pickupDeliveryCountList = (from a in pickupDeliveries
                                               select a).Select(a => a).
                                    GroupBy(x => new { x.EmployeeId, x.PickupDeliveryStatusId, x.PickupDeliveryCategoryId })
                                    .Select(x => new PickupDeliveryCount
                                    {
                                        EmployeeId = x.Key.EmployeeId,
                                        PickupDeliveryStatusId = x.Key.PickupDeliveryStatusId,
                                        PickupDeliveryCategoryId = x.Key.PickupDeliveryCategoryId,
                                        Count = x.Count()
                                    }).ToList();

                // Only ConfirmDelivery counts are read; FirstOrDefault yields 0 when no row has
                // that status, so a status absent for the day shows 0.
                TotalPending = pickupDeliveryCountList.Where(x => x.PickupDeliveryCategoryId == (int)PickupDeliveryCategoryEnum.ConfirmDelivery && x.PickupDeliveryStatusId == (int)PickupDeliveryStatusEnum.Pending).Select(x => x.Count).FirstOrDefault();
                TotalPickup = pickupDeliveryCountList.Where(x => x.PickupDeliveryCategoryId == (int)PickupDeliveryCategoryEnum.ConfirmDelivery && x.PickupDeliveryStatusId == (int)PickupDeliveryStatusEnum.Pickup).Select(x => x.Count).FirstOrDefault();
                // TotalCheckIn is taken from the Deliver status.
                TotalCheckIn = pickupDeliveryCountList.Where(x => x.PickupDeliveryCategoryId == (int)PickupDeliveryCategoryEnum.ConfirmDelivery && x.PickupDeliveryStatusId == (int)PickupDeliveryStatusEnum.Deliver).Select(x => x.Count).FirstOrDefault();
                TotalDone = pickupDeliveryCountList.Where(x => x.PickupDeliveryCategoryId == (int)PickupDeliveryCategoryEnum.ConfirmDelivery && x.PickupDeliveryStatusId == (int)PickupDeliveryStatusEnum.Done).Select(x => x.Count).FirstOrDefault();
                TotalRejected = pickupDeliveryCountList.Where(x => x.PickupDeliveryCategoryId == (int)PickupDeliveryCategoryEnum.ConfirmDelivery && x.PickupDeliveryStatusId == (int)PickupDeliveryStatusEnum.Rejected).Select(x => x.Count).FirstOrDefault();
                TotalFailed = pickupDeliveryCountList.Where(x => x.PickupDeliveryCategoryId == (int)PickupDeliveryCategoryEnum.ConfirmDelivery && x.PickupDeliveryStatusId == (int)PickupDeliveryStatusEnum.Failed).Select(x => x.Count).FirstOrDefault();
            }
        }
    }
    /// <summary>
    /// Returns every record, or those matching an expression put into the URL path; any failure
    /// gives an empty list.
    /// </summary>
    public async Task<List<PickupDelivery>> Get(string expression = "")
    {
        // objList is reset first, so a failed call also leaves the shared list empty.
        objList = new List<PickupDelivery>();
        try
        {
            HttpResponseMessage response;
            // An empty expression calls the plain list endpoint; any other value is appended to
            // the listwhere route as it is.
            if (expression == "")
                response = await httpClient.GetAsync($"pickupdelivery");
            else
                response = await httpClient.GetAsync($"pickupdelivery/listwhere/" + expression);

            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<PickupDelivery>>(content);
            }
        }
        catch (Exception ex)
        {
        }

        // On success this is the deserialized server list, which also replaces objList.
        return objList;
    }
    /// <summary>
    /// Posts the Pagination object (page, perpage, AdditionalSearch) as JSON and returns the
    /// response as a dictionary, expected to hold "meta" and "data" entries.
    /// </summary>
    public async Task<Dictionary<string, object>> GetPagination(Classes.Pagination pagination)
    {
        var objectList = new Dictionary<string, object>();
        try
        {
            var response = await httpClient.PostAsync($"pickupdelivery/listwherepagination", new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                // A non-success status leaves the dictionary empty, the same result as an
                // exception.
                objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
            }
        }
        catch (Exception ex)
        {
            var message = ex.Message.ToString();

        }
        return objectList;
    }
    /// <summary>
    /// Fetches one record by id; on a failed call the result is a new empty PickupDelivery rather
    /// than null.
    /// </summary>
    public async Task<PickupDelivery> Get(int id)
    {
        PickupDelivery pickupdelivery = new PickupDelivery();
        try
        {
            var response = await httpClient.GetAsync($"pickupdelivery/" + id.ToString());
            var content = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
                pickupdelivery = JsonConvert.DeserializeObject<PickupDelivery>(content);
        }
        catch (Exception ex)
        {
        }

        return pickupdelivery;
    }
    /// <summary>
    /// Creates a record and returns the server's copy of it, or null when the status is not success
    /// or the call throws.
    /// </summary>
    public async Task<PickupDelivery> Add(PickupDelivery item)
    {
        try
        {
            var response = await httpClient.PostAsync("pickupdelivery", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
                item = JsonConvert.DeserializeObject<PickupDelivery>(content);
            else item = null;
        }
        catch (Exception ex)
        {
            item = null;
        }

        return item;
    }
    /// <summary>
    /// Creates several records in one request; returns the server's list, or null on failure.
    /// </summary>
    public async Task<List<PickupDelivery>> AddList(List<PickupDelivery> item)
    {
        try
        {
            var response = await httpClient.PostAsync("pickupdelivery/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
                item = JsonConvert.DeserializeObject<List<PickupDelivery>>(content);
            else item = null;
        }
        catch (Exception ex)
        {
            item = null;
        }

        return item;
    }
    /// <summary>
    /// Updates a record with PUT and returns the server's copy, or null on failure, so callers must
    /// check for null before using it.
    /// </summary>
    public async Task<PickupDelivery> Edit(PickupDelivery item)
    {
        try
        {
            var response = await httpClient.PutAsync("pickupdelivery", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
                item = JsonConvert.DeserializeObject<PickupDelivery>(content);
            else item = null;
        }
        catch (Exception ex)
        {
            item = null;
        }

        return item;
    }
    /// <summary>
    /// Updates several records in one PUT request; returns the server's list, or null on failure.
    /// </summary>
    public async Task<List<PickupDelivery>> EditList(List<PickupDelivery> item)
    {
        try
        {
            var response = await httpClient.PutAsync("pickupdelivery/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
                item = JsonConvert.DeserializeObject<List<PickupDelivery>>(content);
            else item = null;
        }
        catch (Exception ex)
        {
            item = null;
        }

        return item;
    }
    /// <summary>
    /// Deletes by id; the result is true only for a success status, and the response body is read
    /// but not used.
    /// </summary>
    public async Task<bool> Delete(long id)
    {
        var status = false;
        try
        {
            var response = await httpClient.DeleteAsync($"pickupdelivery/" + id.ToString());
            var content = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
                status = true;
            else
                status = false;
        }
        catch (Exception ex)
        {
            status = false;
        }

        return status;
    }
    /// <summary>
    /// Bulk delete is sent as a POST of the records to the deletelist route, and reports success
    /// only by status code.
    /// </summary>
    public async Task<bool> DeleteList(List<PickupDelivery> item)
    {
        var status = false;
        try
        {
            var response = await httpClient.PostAsync($"pickupdelivery/deletelist", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
                status = true;
            else
                status = false;
        }
        catch (Exception ex)
        {
            status = false;
        }

        return status;
    }

    /// <summary>
    /// Gets the six totals already counted by the server instead of downloading rows, using the
    /// same employee, type and date expression as GetCountAll.
    /// </summary>
    public async Task GetCountAllNew(ExcuteParameter parameter)
    {
        string _expression = "PickupDeliveryTypeId = " + parameter.PickupDeliveryTypeId.ToString() + " AND EmployeeId = " + EmployeeId.ToString() + " AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + (parameter == null ? SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") : parameter.Date.ToString("dd-MM-yyyy")) + "\") ";
        // The expression travels as a JSON body field, not in the URL.
        var parameters = new Dictionary<string, string>
        {
            { "Expression", _expression }
        };

        Dictionary<string, int> objectList = new Dictionary<string, int>();
        try
        {
            var response = await httpClient.PostAsync($"pickupdelivery/GetCountMobilePickup", new StringContent(JsonConvert.SerializeObject(parameters), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                // Expects a JSON object mapping total names to integers, e.g. {"TotalPending": 3,
                // "TotalDone": 5}.
                objectList = JsonConvert.DeserializeObject<Dictionary<string, int>>(content);
            }
        }
        catch (Exception ex)
        {
        }

        // Totals are updated only for keys present in the response; a missing key or failed call
        // leaves the earlier value in place, and unknown keys are ignored.
        if (objectList != null)
        {
            foreach (var item in objectList)
            {
                switch (item.Key)
                {
                    case "TotalPending":
                        TotalPending = item.Value;
                        break;
                    case "TotalPickup":
                        TotalPickup = item.Value;
                        break;
                    case "TotalCheckIn":
                        TotalCheckIn = item.Value;
                        break;
                    case "TotalDone":
                        TotalDone = item.Value;
                        break;
                    case "TotalRejected":
                        TotalRejected = item.Value;
                        break;
                    case "TotalFailed":
                        TotalFailed = item.Value;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Flat load with filtering done by the server: it sends the parameter and the view model's
    /// employee, status and shipper settings, then fills Items from the returned page the same way
    /// ExecuteLoadItemsCommand does.
    /// </summary>
    public async Task ExecuteLoadItemsCommandNew(ExcuteParameter parameter, bool shipperRequired = false)
    {
        if (IsBusy)
            return;

        IsBusy = true;
        TotalRows = 0;

        try
        {
            var pickupDeliveryList = new List<PickupDelivery>();
            // Same reset rule as the other loads: a reload or an empty Last clears Items and
            // starts at page 1.
            if (this.Last == "" || parameter == null || parameter.Type == "Reload")
            {
                Items.Clear();
                Pagination.page = 1;

                if (parameter == null)
                {
                    parameter = new ExcuteParameter
                    {
                        Date = SharedClass.SelectedDate,
                        PickupDeliveryTypeId = 1,
                        PickupDeliveryCategoryId = 1
                    };
                }
            }

            // The parameter is serialized to a JSON string and sent as one string value inside the
            // body, alongside the other settings as strings; shipperRequired becomes "True" or
            // "False".
            var parameters = new Dictionary<string, string>
            {
                { "Parameter", JsonConvert.SerializeObject(parameter) },
                { "EmployeeId", EmployeeId.ToString() },
                { "StatusId", StatusId.ToString() },
                { "ShipperId", ShipperId.ToString() },
                { "shipperRequired", shipperRequired.ToString() }
            };

            // The inner try handles request and parsing errors, the outer one anything before it;
            // both end the load and let finally clear IsBusy.
            try
            {
                var response = await httpClient.PostAsync($"pickupdelivery/LoadItemsMobilePickup", new StringContent(JsonConvert.SerializeObject(parameters), Encoding.UTF8, "application/json"));
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    // The response has the same meta and data shape as GetPagination, so the same
                    // paging and parsing steps follow.
                    Dictionary<string, object> keyValuePairs = JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
                    if (keyValuePairs != null && keyValuePairs.Count > 0)
                    {
                        object metaObj = keyValuePairs["meta"];
                        if (metaObj != null)
                        {
                            var meta = JsonConvert.DeserializeObject<Classes.Pagination>(JsonConvert.SerializeObject(metaObj));
                            // The page cursor is advanced locally, but the Pagination object is
                            // not part of the request body.
                            Pagination.page = meta.page + 1;
                            Pagination.total = meta.total;

                            object dataObj = keyValuePairs["data"];
                            if (dataObj != null)
                            {
                                pickupDeliveryList = JsonConvert.DeserializeObject<List<PickupDelivery>>(JsonConvert.SerializeObject(dataObj));
                                pickupDeliveryList.RemoveAll(x => x.IsVirtualParent);
                                objList = pickupDeliveryList;
                                // A selected shipper is filtered again on the client, so Items
                                // holds only that shipper's rows whatever the server returns.
                                if (ShipperId != 0)
                                {
                                    foreach (var pickupDelivery in pickupDeliveryList.Where(x => x.ShipperId == ShipperId))
                                    {
                                        Items.Add(pickupDelivery);
                                    }
                                }
                                else
                                {
                                    foreach (var pickupDelivery in pickupDeliveryList)
                                    {
                                        Items.Add(pickupDelivery);
                                    }
                                }

                                // TotalRows is updated only when data arrives; any other path
                                // leaves the 0 set at the start.
                                TotalRows = Items.Count;
                            }
                        }
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                return;
            }
        }
        catch (Exception ex)
        {
            return;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Grouped load with grouping done by the server: it receives ready-made PickupDeliveryGroup
    /// rows and publishes them into ItemsGroup under the same shipper rule as
    /// ExecuteLoadItemsGroupCommand.
    /// </summary>
    public async Task ExecuteLoadItemsGroupCommandNew(ExcuteParameter parameter)
    {
        if (IsBusy)
            return;

        IsBusy = true;
        TotalRows = 0;
        try
        {
            var pickupDeliveryList = new List<PickupDelivery>();

            if (this.Last == "" || parameter == null || parameter.Type == "Reload")
            {
                ItemsGroup.Clear();
                Pagination.page = 1;
                if (parameter == null)
                {
                    parameter = new ExcuteParameter();
                    parameter.Date = SharedClass.SelectedDate;
                    parameter.PickupDeliveryTypeId = 1;
                    parameter.PickupDeliveryCategoryId = 1;
                }
            }

            // Same request body as ExecuteLoadItemsCommandNew, without the shipperRequired entry.
            var parameters = new Dictionary<string, string>
            {
                { "Parameter", JsonConvert.SerializeObject(parameter) },
                { "EmployeeId", EmployeeId.ToString() },
                { "StatusId", StatusId.ToString() },
                { "ShipperId", ShipperId.ToString() }
            };

            try
            {
                // Posts to the grouped route, whose data entry holds group rows instead of
                // individual records.
                var response = await httpClient.PostAsync($"pickupdelivery/LoadItemsMobilePickupGrouped", new StringContent(JsonConvert.SerializeObject(parameters), Encoding.UTF8, "application/json"));
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    Dictionary<string, object> keyValuePairs = JsonConvert.DeserializeObject<Dictionary<string, object>>(content); if (keyValuePairs != null && keyValuePairs.Count > 0)
                    {
                        object metaObj = keyValuePairs["meta"];
                        if (metaObj != null)
                        {
                            var meta = JsonConvert.DeserializeObject<Classes.Pagination>(JsonConvert.SerializeObject(metaObj));
                            // No comparison with meta.pages is made here, so the cursor moves
                            // forward even past the last page.
                            Pagination.page = meta.page + 1;
                            Pagination.total = meta.total;

                            object dataObj = keyValuePairs["data"];
                            if (dataObj != null)
                            {
                                // Group rows are used exactly as received, including their order
                                // and counts.
                                var _itemsGroup = JsonConvert.DeserializeObject<List<PickupDeliveryGroup>>(JsonConvert.SerializeObject(dataObj));
                                pickupDeliveryList.RemoveAll(x => x.IsVirtualParent);
                                objList = pickupDeliveryList;
                                // Groups replace ItemsGroup only when no shipper is selected and
                                // the type is not "Shipper"; otherwise ItemsGroup is unchanged and
                                // TotalRows stays 0.
                                if (ShipperId == 0 && parameter.Type != "Shipper")
                                {
                                    this.ItemsGroup.Clear();
                                    foreach (var pickupDelivery in _itemsGroup)
                                        this.ItemsGroup.Add(pickupDelivery);

                                    TotalRows = ItemsGroup.Count();
                                }
                            }
                        }
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                return;
            }
        }
        catch (Exception ex)
        {
            return;
        }
        finally
        {
            IsBusy = false;
        }
    }

}
