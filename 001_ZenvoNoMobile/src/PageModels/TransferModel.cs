/*
 * Backs a transfer screen's lists of pickup-delivery records for one employee and date by talking
 * to a REST API through one HttpClient that carries a token header. Each load method checks
 * IsBusy, builds a filter or request body from EmployeeId, StatusId, BinsId and the parameter, and
 * posts it. It then unpacks a dictionary with "meta" and "data" keys into Items or ItemsGroup and
 * advances the shared Pagination page. The count methods fill the Total fields. The CRUD methods
 * map each action to one endpoint and turn failures into empty, blank or null results instead of
 * exceptions.
 */
using System.Collections.ObjectModel;
using System.Text;

namespace ZenvoNo.Mobile.PageModels;

public class TransferModel : BaseViewModel
{
    /// <summary>
    /// The base address and token header are set once in the constructor, so every request below
    /// goes to the same API with the same token.
    /// </summary>
    private HttpClient httpClient;
    /// <summary>
    /// Holds either the last full page from a load, taken before GroupByParent and BinsId
    /// filtering, or the list returned by Get(expression); each of those replaces it.
    /// </summary>
    public List<PickupDelivery> objList;
    public ObservableCollection<PickupDelivery> Items { get; set; }
    public ObservableCollection<PickupDeliveryGroup> ItemsGroup { get; set; }
    public int EmployeeId { get; set; }
    public Command LoadItemsCommand { get; set; }
    /// <summary>
    /// Shared paging and filter state: the load methods and GetCountAll rewrite AdditionalSearch
    /// and move page, and GetPagination posts the whole object as the request body.
    /// </summary>
    public Classes.Pagination Pagination = new Classes.Pagination();
    public int StatusId;
    public int TypeId;
    /// <summary>
    /// A value of 0 means no bin filter; any other value is applied in the request and again on the
    /// returned rows.
    /// </summary>
    public int BinsId;
    /// <summary>
    /// While this is empty, every load call is treated as a reload that clears the list and
    /// restarts at page 1.
    /// </summary>
    public string Last = "";
    public string Search = "";
    /// <summary>
    /// Per-status totals filled by GetCountAll or GetCountAllNew; only the latter sets
    /// TotalRejected.
    /// </summary>
    public int TotalPending = 0;
    public int TotalCheckOut = 0;
    public int TotalCheckIn = 0;
    public int TotalDone = 0;
    public int TotalRejected = 0;
    /// <summary>
    /// Holds the group count for ItemsGroup or the item count for Items after the last load, and is
    /// reset to 0 at the start of each load.
    /// </summary>
    public int TotalRows = 0;
    /// <summary>
    /// Starts with empty lists and binds LoadItemsCommand to ExecuteLoadItemsCommandNew, so
    /// invoking the command uses the server-side load endpoint rather than the filter-string path.
    /// </summary>
    public TransferModel()
    {
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(Classes.SharedClass.apiUrl ?? "");
        httpClient.DefaultRequestHeaders.Add("token", Classes.SharedClass.apiToken);
        objList = new List<PickupDelivery>();
        Items = new ObservableCollection<PickupDelivery>();
        ItemsGroup = new ObservableCollection<PickupDeliveryGroup>();
        LoadItemsCommand = new Command<Classes.ExcuteParameter>(async (parameter) => await ExecuteLoadItemsCommandNew(parameter));
    }

    /// <summary>
    /// Loads transfer records for one status and groups them into one row per zone and bin, with a
    /// record count, replacing ItemsGroup. It shares Pagination with the other load methods.
    /// </summary>
    public async Task ExecuteLoadItemsGroupCommand(Classes.ExcuteParameter parameter)
    {
        // A call made while another load is running returns without loading anything; IsBusy is
        // cleared only in the finally block below.
        if (IsBusy)
            return;


        IsBusy = true;
        TotalRows = 0;

        try
        {
            List<PickupDelivery> objList1 = new List<PickupDelivery>();

            // A missing parameter, a Reload request or an empty Last resets to page 1 and clears
            // the groups. A missing parameter is replaced by one for SelectedDate, type 3 and
            // category 1, so parameter is non-null from here on.
            if (Last == "" || parameter == null || parameter.Type == "Reload")
            {
                ItemsGroup.Clear();
                Pagination.page = 1;
                if (parameter == null)
                {
                    parameter = new Classes.ExcuteParameter();
                    parameter.Date = Classes.SharedClass.SelectedDate;
                    parameter.PickupDeliveryTypeId = 3; //Transfer
                    parameter.PickupDeliveryCategoryId = 1;
                }

            }
            // A perpage of 0 becomes 1000 rows per request; any nonzero value set earlier is kept.
            if (Pagination.perpage == 0)
                Pagination.perpage = 1000;

            // The filter is a text expression built by concatenation: the employee id, then the
            // date formatted as day-month-four-digit-year and matched as a string prefix of
            // AssignDateTime's date, then status and type. It replaces any earlier
            // AdditionalSearch.
            Pagination.AdditionalSearch = "EmployeeId = " + EmployeeId.ToString() + " AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + parameter.Date.ToString("dd-MM-yyyy") + "\") ";
            Pagination.AdditionalSearch += " AND PickupDeliveryStatusId = " + StatusId.ToString() ;
            Pagination.AdditionalSearch += " AND PickupDeliveryTypeId = " + parameter.PickupDeliveryTypeId.ToString()  + " " ;
            // GetPagination returns an empty dictionary on failure, which the Count check below
            // turns into no change to the groups. A missing "meta" or "data" key makes the
            // dictionary indexer throw KeyNotFoundException, which lands in the catch.
            var pagination = await GetPagination(Pagination);
            if (pagination != null)
            {
                if (pagination.Count > 0)
                {
                    if (pagination["meta"] != null)
                    {
                        var meta = Newtonsoft.Json.JsonConvert.DeserializeObject<Classes.Pagination>(Newtonsoft.Json.JsonConvert.SerializeObject(pagination["meta"]));
                        // Only a page within the server's page count is used. For example, a first
                        // load answered with meta.page 1 sets page to 2; if a later non-reload
                        // call gets meta.pages 1, then 2 <= 1 fails and the groups are cleared
                        // instead.
                        if (Pagination.page <= meta.pages)
                        {
                            Pagination.page = meta.page + 1;
                            Pagination.total = meta.total;

                            if (pagination["data"] != null)
                            {
                                // Keeps only type 3 rows and counts them per zone, bin and type.
                                // For example, three rows in bin A and two in bin B give two
                                // groups with counts 3 and 2, ordered by BinsName, and TotalRows
                                // becomes 2.
                                List<PickupDeliveryGroup> objList =
                                    (from x in (from a in Newtonsoft.Json.JsonConvert.DeserializeObject<List<PickupDelivery>>(Newtonsoft.Json.JsonConvert.SerializeObject(pagination["data"])) where a.PickupDeliveryTypeId == 3 select a)
                                     group x by new
                                     {
                                         x.ZoneId,
                                         x.ZoneName,                                        
                                         x.BinsId,
                                         x.BinsName,
                                         x.PickupDeliveryTypeId,
                                    } into x
                                     select new PickupDeliveryGroup
                                     {
                                         ZoneId = x.Key.ZoneId,
                                         ZoneName = x.Key.ZoneName,
                                         BinsId = x.Key.BinsId,
                                         BinsName = x.Key.BinsName,
                                         PickupDeliveryTypeId = x.Key.PickupDeliveryTypeId,
                                         PickupDeliveryStatusId = StatusId,
                                         Count = x.Count()
                                     }).OrderBy(x => x.BinsName).ToList();
                                // Groups replace the list rather than extend it, so unlike Items
                                // nothing accumulates here across pages.
                                ItemsGroup.Clear();
                                foreach (var item in objList)
                                    ItemsGroup.Add(item);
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
        catch (Exception eX)
        {
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Loads records matching employee, date, status, type, category and optional bin into Items.
    /// It appends to the current contents unless the call is a reload, so repeated calls page
    /// through the results.
    /// </summary>
    public async Task ExecuteLoadItemsCommand(Classes.ExcuteParameter parameter, bool GroupByParent = false, bool IsReturned = false)
    {
        if (IsBusy)
            return;


        IsBusy = true;
        TotalRows = 0;


        try
        {
            List<PickupDelivery> objList1 = new List<PickupDelivery>();

            if (Last == "" || parameter == null || parameter.Type == "Reload")
            {
                Items.Clear();
                Pagination.page = 1;
                if (parameter == null)
                {
                    parameter = new Classes.ExcuteParameter();
                    parameter.Date = Classes.SharedClass.SelectedDate;
                    // This default uses type 1 and sets no category, unlike the group loader's
                    // type 3 and category 1.
                    parameter.PickupDeliveryTypeId = 1;
                }
            }
            if (Pagination.perpage == 0)
                Pagination.perpage = 1000;

            Pagination.AdditionalSearch = "EmployeeId = " + EmployeeId.ToString() + " AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + parameter.Date.ToString("dd-MM-yyyy") + "\") ";
            Pagination.AdditionalSearch += " AND PickupDeliveryStatusId = " + StatusId.ToString() ;
            Pagination.AdditionalSearch += " AND PickupDeliveryTypeId = " + parameter.PickupDeliveryTypeId.ToString()  + " " ;
            // Category 2 is widened to every category except 1; any other value is matched
            // exactly.
            if (parameter.PickupDeliveryCategoryId == 2)
                Pagination.AdditionalSearch += " And PickupDeliveryCategoryId != " + (1).ToString();
            else
                Pagination.AdditionalSearch += " AND PickupDeliveryCategoryId = " + parameter.PickupDeliveryCategoryId.ToString() + " ";
            if (BinsId != 0)
                Pagination.AdditionalSearch += " AND BinsId = " + BinsId.ToString() + " ";
            var pagination = await GetPagination(Pagination);
            if (pagination != null)
            {
                if (pagination.Count > 0)
                {
                    if (pagination["meta"] != null)
                    {
                        var meta = Newtonsoft.Json.JsonConvert.DeserializeObject<Classes.Pagination>(Newtonsoft.Json.JsonConvert.SerializeObject(pagination["meta"]));
                        // There is no page-count check here: the next page is meta.page + 1, and
                        // Items keeps growing until a reload clears it.
                        Pagination.page = meta.page + 1;
                        Pagination.total = meta.total;

                        if (pagination["data"] != null)
                        {
                            objList1 = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PickupDelivery>>(Newtonsoft.Json.JsonConvert.SerializeObject(pagination["data"]));
                            // The full unfiltered page is kept in objList before the parent
                            // grouping and bin filtering below reduce it.
                            objList = objList1;
                            if (GroupByParent)
                                objList1 = (from a in objList1 group a by a.MainParentId into d select d.FirstOrDefault()).ToList();
                            if (BinsId != 0)
                            {
                                // The bin filter is applied again on the client, so rows from
                                // other bins never reach Items even if the server returns them.
                                foreach (var item in objList1.Where(x => x.BinsId == BinsId))
                                {
                                    // Marks each row as a parent row when grouped, or as a child
                                    // row otherwise, through its Show flags.
                                    if(GroupByParent)
                                        item.ShowParentSection = true;
                                    else
                                        item.ShowChiledSection = true;
                                    Items.Add(item);
                                }
                            }
                            else
                            {
                                foreach (var item in objList1)
                                {
                                    if (GroupByParent)
                                        item.ShowParentSection = true;
                                    else
                                        item.ShowChiledSection = true;
                                    Items.Add(item);
                                }
                            }

                            // Counts every row in Items, including rows appended by earlier pages.
                            TotalRows = Items.Count;

                        }
                    }
                }
            }
        }
        catch (Exception eX)
        {
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Removes by the collection's equality test; an item not in Items is ignored.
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
    /// Computes the four category-1 status totals on the client from one page of records for the
    /// employee and date.
    /// </summary>
    public async Task GetCountAll(Classes.ExcuteParameter parameter)
    {
        // Overwrites the shared AdditionalSearch with only employee and date. Each load method
        // rebuilds it with a plain assignment before its own request, so this does not narrow
        // later loads.
        Pagination.AdditionalSearch = "EmployeeId = " + EmployeeId.ToString() + " AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + (parameter == null ? Classes.SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") : parameter.Date.ToString("dd-MM-yyyy")) + "\") ";
        List<PickupDelivery> objList = new List<PickupDelivery>();
        // Forces the request to page 1 and restores the caller's page afterwards, so the current
        // paging position survives the count; only up to perpage rows are counted.
        var savedPage = Pagination.page;
        Pagination.page = 1;
        var pagination = await GetPagination(Pagination);
        Pagination.page = savedPage;
        if (pagination != null && pagination.Count > 0 && pagination["meta"] != null)
        {
            if (pagination["data"] != null)
            {
                objList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PickupDelivery>>(Newtonsoft.Json.JsonConvert.SerializeObject(pagination["data"]));
            }
        }
        // Drops rows with BinsId 0 or less. With a parameter, only rows of its type and category
        // are kept. The remaining rows are counted per employee, status and category.
        var objList1 = (from x in (from d in objList where d.BinsId > 0 where parameter == null || (d.PickupDeliveryTypeId == parameter.PickupDeliveryTypeId && d.PickupDeliveryCategoryId == parameter.PickupDeliveryCategoryId) select d)
                        select x into x
                        group x by new
                        {
                            x.EmployeeId,
                            x.PickupDeliveryStatusId,
                            x.PickupDeliveryCategoryId
                    } into x
                        select new PickupDeliveryCount
                        {
                            EmployeeId = x.Key.EmployeeId,
                            PickupDeliveryStatusId = x.Key.PickupDeliveryStatusId,
                            PickupDeliveryCategoryId = x.Key.PickupDeliveryCategoryId,
                            Count = x.Count()
                        }).ToList();
        // Each total takes the first matching group's count, or 0 when none matches. For example,
        // three category-1 status-1 rows and one category-1 status-4 row give TotalPending 3,
        // TotalDone 1 and 0 for the other two.
        TotalPending = (from x in objList1 where x.PickupDeliveryCategoryId == 1 && x.PickupDeliveryStatusId == 1 select x.Count).FirstOrDefault();
        TotalCheckOut = (from x in objList1 where x.PickupDeliveryCategoryId == 1 && x.PickupDeliveryStatusId == 2 select x.Count).FirstOrDefault();
        TotalCheckIn = (from x in objList1 where x.PickupDeliveryCategoryId == 1 && x.PickupDeliveryStatusId == 3 select x.Count).FirstOrDefault();
        TotalDone = (from x in objList1 where x.PickupDeliveryCategoryId == 1 && x.PickupDeliveryStatusId == 4 select x.Count).FirstOrDefault();
    }


    #region Methods

    /// <summary>
    /// An empty expression lists all records; otherwise the expression is appended to the URL path
    /// unchanged. The objList field is reset first and returned, so a failed call leaves both the
    /// field and the result empty.
    /// </summary>
    public async Task<List<PickupDelivery>> Get(String expression = "")
    {
        objList = new List<PickupDelivery>();
        try
        {
            HttpResponseMessage response = null;
            if (expression == "")
                response = await httpClient.GetAsync("pickupdelivery");
            else
                response = await httpClient.GetAsync("pickupdelivery/listwhere/" + expression);

            String content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
                objList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PickupDelivery>>(content);

        }
        catch (Exception ex)
        {
        }
        return (objList);
    }

    /// <summary>
    /// Posts the serialized Pagination and returns the response object as a dictionary whose "meta"
    /// and "data" values the load methods read. On a failure status or an exception it returns an
    /// empty dictionary.
    /// </summary>
    public async Task<Dictionary<string, object>> GetPagination(Classes.Pagination pagination)
    {
        Dictionary<string, object> objectList = new Dictionary<string, object>();

        try
        {
            HttpResponseMessage? response = null;
            response = await httpClient.PostAsync("pickupdelivery/listwherepagination", new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json"));

            String content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
                objectList = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(content);

        }
        catch (Exception ex)
        {
        }
        return (objectList);
    }

    /// <summary>
    /// Returns a blank PickupDelivery, not null, when the request fails or throws, so callers can
    /// only detect failure from its contents.
    /// </summary>
    public async Task<PickupDelivery> Get(int id)
    {
        PickupDelivery? pickupdelivery = new PickupDelivery();
        try
        {
            HttpResponseMessage? response = null;
            response = await httpClient.GetAsync("pickupdelivery/" + id.ToString());

            String content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
                pickupdelivery = Newtonsoft.Json.JsonConvert.DeserializeObject<PickupDelivery>(content);

        }
        catch (Exception ex)
        {
        }
        return (pickupdelivery);
    }
    /// <summary>
    /// Returns the server's copy of the record on success and null on a failure status or an
    /// exception; the passed object itself is not changed.
    /// </summary>
    public async Task<PickupDelivery> Add(PickupDelivery item)
    {
        try
        {
            HttpResponseMessage? response = null;
            response = await httpClient.PostAsync("pickupdelivery", new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            String content = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
                item = Newtonsoft.Json.JsonConvert.DeserializeObject<PickupDelivery>(content);
            else
                item = null;
        }
        catch (Exception ex)
        {
            item = null;
        }
        return (item);
    }
    /// <summary>
    /// The list form has the same contract: the server's list on success, null otherwise. Adding
    /// posts to pickupdelivery/list, while EditList puts to the same path.
    /// </summary>
    public async Task<List<PickupDelivery>> AddList(List<PickupDelivery> item)
    {
        try
        {
            HttpResponseMessage? response = null;
            response = await httpClient.PostAsync("pickupdelivery/list", new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            String content = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
                item = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PickupDelivery>>(content);
            else
                item = null;
        }
        catch (Exception ex)
        {
            item = null;
        }
        return (item);
    }
    /// <summary>
    /// Updates through PUT to pickupdelivery/edit with the same contract: the returned record on
    /// success, null on failure.
    /// </summary>
    public async Task<PickupDelivery> Edit(PickupDelivery item)
    {
        try
        {
            HttpResponseMessage? response = null;
            response = await httpClient.PutAsync("pickupdelivery/edit", new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            String content = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
                item = Newtonsoft.Json.JsonConvert.DeserializeObject<PickupDelivery>(content);
            else
                item = null;
        }
        catch (Exception ex)
        {
            item = null;
        }

        return (item);
    }

    public async Task<List<PickupDelivery>> EditList(List<PickupDelivery> item)
    {
        try
        {
            HttpResponseMessage? response = null;
            response = await httpClient.PutAsync("pickupdelivery/list", new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            String content = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
                item = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PickupDelivery>>(content);
            else
                item = null;
        }
        catch (Exception ex)
        {
            item = null;
        }

        return (item);
    }

    /// <summary>
    /// Returns true only for a success status; the response body is read but does not affect the
    /// result.
    /// </summary>
    public async Task<Boolean> Delete(long id)
    {
        Boolean bOK = false;
        try
        {
            HttpResponseMessage? response = null;
            response = await httpClient.DeleteAsync("pickupdelivery/" + id.ToString());
            String content = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
                bOK = true;
            else
                bOK = false;
        }
        catch (Exception ex)
        {
            bOK = false;
        }
        return (bOK);
    }

    /// <summary>
    /// Sends the full records, not just their ids, by POST to the deletelist endpoint; returns true
    /// only for a success status.
    /// </summary>
    public async Task<Boolean> DeleteList(List<PickupDelivery> item)
    {
        Boolean bOK = false;
        try
        {
            HttpResponseMessage? response = null;
            response = await httpClient.PostAsync("pickupdelivery/deletelist", new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            String content = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
                bOK = true;
            else
                bOK = false;
        }
        catch (Exception ex)
        {
            bOK = false;
        }
        return (bOK);
    }
    #endregion


    #region methods NEW
    /// <summary>
    /// Gets the totals from the server instead of counting rows, sending the employee-and-date
    /// expression plus the parameter serialized to a JSON string; Pagination is not touched.
    /// </summary>
    public async Task GetCountAllNew(Classes.ExcuteParameter parameter)
    {
        string Expression = "EmployeeId = " + EmployeeId.ToString() + " AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + (parameter == null ? Classes.SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") : parameter.Date.ToString("dd-MM-yyyy")) + "\") ";


        // A null parameter is sent as the JSON text null, and the expression then falls back to
        // SelectedDate.
        Dictionary<string, string> body = new Dictionary<string, string>
        {
            { "Expression", Expression },
            { "Parameter", Newtonsoft.Json.JsonConvert.SerializeObject(parameter) }
        };



        Dictionary<string, int> objectList = new Dictionary<string, int>();
        try
        {

            HttpResponseMessage? response = null;
            response = await httpClient.PostAsync("pickupdelivery/GetCountMobileTransfer", new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));

            String content = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
                objectList = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, int>>(content);
        }
        catch (Exception ex)
        {

        }
        // Only recognized keys update a total. Unknown keys are ignored, and a total missing from
        // the response keeps its previous value, as every total does when the call fails.
        if(objectList != null)
        {
            foreach(var x in objectList)
            {
                switch (x.Key)
                {
                    case "TotalPending":
                        TotalPending = x.Value;
                        break;
                    case "TotalCheckOut":
                        TotalCheckOut = x.Value;
                        break;
                    case "TotalCheckIn":
                        TotalCheckIn = x.Value;
                        break;
                    case "TotalDone":
                        TotalDone = x.Value;
                        break;
                    case "TotalRejected":
                        TotalRejected = x.Value;
                        break;
                }
            }
        }        
    }

    /// <summary>
    /// Loads Items through the endpoint that LoadItemsCommand invokes. The server receives the
    /// parameter and filter values rather than a filter expression. The client then applies the
    /// same grouping, bin filtering and appending as ExecuteLoadItemsCommand, with type 3 as the
    /// default.
    /// </summary>
    public async Task ExecuteLoadItemsCommandNew(Classes.ExcuteParameter parameter, bool GroupByParent = false, bool IsReturned = false)
    {
        if (IsBusy)
            return;


        IsBusy = true;
        TotalRows = 0;


        try
        {
            List<PickupDelivery> objList1 = new List<PickupDelivery>();

            if (Last == "" || parameter == null || parameter.Type == "Reload")
            {
                Items.Clear();
                Pagination.page = 1;
                if (parameter == null)
                {
                    parameter = new Classes.ExcuteParameter();
                    parameter.Date = Classes.SharedClass.SelectedDate;
                    parameter.PickupDeliveryTypeId = 3;
                }
            }

            // Sends all values as strings: the parameter as JSON text, ids as decimal text, and
            // GroupByParent as "True" or "False". No page number is sent, though the page is still
            // advanced from the response meta.
            Dictionary<string, string> body = new Dictionary<string, string>
            {
                { "Parameter", Newtonsoft.Json.JsonConvert.SerializeObject(parameter) },               
                { "EmployeeId", EmployeeId.ToString() },
                { "StatusId", StatusId.ToString() },
                { "BinsId", BinsId.ToString() },
                { "GroupByParent", GroupByParent.ToString() }
            };

            Dictionary<string, int> objectList = new Dictionary<string, int>();
            try
            {

                HttpResponseMessage? response = null;
                // Network, status and JSON failures are caught here, leaving Items as it stood
                // after any reload clearing; the outer catch covers failures before the request.
                response = await httpClient.PostAsync("pickupdelivery/LoadItemsMobileTransfer", new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
                String content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    var pagination = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
                    if (pagination != null)
                    {
                        if (pagination.Count > 0)
                        {
                            if (pagination["meta"] != null)
                            {
                                var meta = Newtonsoft.Json.JsonConvert.DeserializeObject<Classes.Pagination>(Newtonsoft.Json.JsonConvert.SerializeObject(pagination["meta"]));
                                Pagination.page = meta.page + 1;
                                Pagination.total = meta.total;

                                if (pagination["data"] != null)
                                {
                                    objList1 = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PickupDelivery>>(Newtonsoft.Json.JsonConvert.SerializeObject(pagination["data"]));

                                    objList = objList1;

                                    if (parameter.Type == "COD")
                                    {
                                        objList = objList1;
                                    }
                                    // Applies the same first-record-per-MainParentId reduction and
                                    // client-side bin filter as ExecuteLoadItemsCommand.
                                    if (GroupByParent)
                                        objList1 = (from a in objList1 group a by a.MainParentId into d select d.FirstOrDefault()).ToList();
                                    if (BinsId != 0)
                                    {
                                        foreach (var item in objList1.Where(x => x.BinsId == BinsId))
                                        {
                                            if (GroupByParent)
                                                item.ShowParentSection = true;
                                            else
                                                item.ShowChiledSection = true;
                                            Items.Add(item);
                                        }
                                    }
                                    else
                                    {
                                        foreach (var item in objList1)
                                        {
                                            if (GroupByParent)
                                                item.ShowParentSection = true;
                                            else
                                                item.ShowChiledSection = true;
                                            Items.Add(item);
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
        catch (Exception eX)
        {
        }
        finally
        {
            // IsBusy is cleared however the method exits, so a failed load does not block the next
            // one.
            IsBusy = false;
        }
    }
    #endregion
}
