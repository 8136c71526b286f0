/*
 * Loads, edits and deletes pickup/delivery records through the pickupdelivery HTTP API, and keeps
 * them in observable collections for a list page. RtsModel owns one HttpClient, set up in its
 * constructor with the shared base URL and token header. The CRUD methods call this client
 * directly and report failure as null, false, or a default or previous value. The paged loaders
 * post the employee, status and bin values with a serialized ExcuteParameter, then read a response
 * holding "meta" (pagination) and "data" keys. They advance Pagination.page and fill Items or
 * ItemsGroup. IsBusy from the base view model keeps loads from overlapping, and both Get and the
 * loaders overwrite the shared objList field.
 */
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

/// <summary>
/// Inherits IsBusy from BaseViewModel; both loaders use it to refuse a second load while one is
/// running.
/// </summary>
public class RtsModel : BaseViewModel
{
    private HttpClient httpClient;
    /// <summary>
    /// Flat list filled by ExecuteLoadItemsCommandNew; later pages are appended to it, and it is
    /// cleared only on a reload.
    /// </summary>
    public ObservableCollection<PickupDelivery> Items { get; set; }
    /// <summary>
    /// Grouped rows filled by ExecuteLoadItemsGroupCommandNew; unlike Items, it is cleared before
    /// each page is added, so it holds one page at a time.
    /// </summary>
    public ObservableCollection<PickupDeliveryGroup> ItemsGroup { get; set; }
    /// <summary>
    /// Last list taken from the server, written by Get and by both loaders; Get returns it
    /// unchanged when a request fails.
    /// </summary>
    public List<PickupDelivery> objList;
    public int EmployeeId { get; set; }
    /// <summary>
    /// Sent as a string in the post data of both loaders.
    /// </summary>
    public int StatusId;
    public int TypeId;
    /// <summary>
    /// A BinsId of 0 keeps every returned item; any other value keeps only items whose BinsId
    /// matches, applied after grouping.
    /// </summary>
    public int BinsId;
    /// <summary>
    /// Filled by GetCountAllNew from server keys of the same name; a key the server leaves out
    /// keeps the previous value.
    /// </summary>
    public int TotalPending;
    public int TotalCheckOut;
    public int TotalDelivery;
    public int TotalDone;
    public int TotalRejected;
    /// <summary>
    /// Rows shown after the last load, which is Items.Count (cumulative across pages) or
    /// ItemsGroup.Count; it is reset to 0 at the start of each load that gets past the busy check.
    /// </summary>
    public int TotalRows;
    /// <summary>
    /// Bound command that runs the flat loader with GroupByParent and IsReturned left false.
    /// </summary>
    public Command LoadItemsCommand { get; set; }
    /// <summary>
    /// Holds the next page to request: after each load, page is set to the server's page plus one,
    /// and a reload resets it to 1.
    /// </summary>
    public Pagination Pagination = new Pagination();
    /// <summary>
    /// While Last is empty, every loader call acts as a reload, which clears the collection and
    /// resets the page.
    /// </summary>
    public string Last = "";
    public string Search = "";
    /// <summary>
    /// Creates the client, lists and command up front, so Add, Remove and Clear calls on the
    /// collections never meet null.
    /// </summary>
    public RtsModel()
    {
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl);
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<PickupDelivery>();
        Items = new ObservableCollection<PickupDelivery>();
        ItemsGroup = new ObservableCollection<PickupDeliveryGroup>();
        // The async lambda only awaits the loader, whose own catch blocks keep exceptions from
        // escaping the command.
        LoadItemsCommand = new Command<ExcuteParameter>(async (ExcuteParameter parameter) =>
        {

            await ExecuteLoadItemsCommandNew(parameter);
        });
    }
    /// <summary>
    /// Removes the item only from the displayed collection; the server record and objList are left
    /// as they are.
    /// </summary>
    public void RemoveItem(PickupDelivery pickupDelivery)
    {
        Items.Remove(pickupDelivery);
    }
    public void RemoveItemGroup(PickupDeliveryGroup pickupDeliveryGroup)
    {
        ItemsGroup.Remove(pickupDeliveryGroup);
    }
    /// <summary>
    /// Clears Items only; ItemsGroup, objList and Pagination keep their state.
    /// </summary>
    public void RemoveAllItems()
    {
        Items.Clear();
    }
    /// <summary>
    /// An empty expression fetches the full list; otherwise the expression is appended unescaped
    /// after listwhere/. On success the result replaces objList; on failure the previous contents
    /// of objList are returned.
    /// </summary>
    public async Task<List<PickupDelivery>> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage response;
            if (expression == "")
                response = await httpClient.GetAsync("pickupdelivery");
            else
                response = await httpClient.GetAsync("pickupdelivery/listwhere/" + expression);
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<PickupDelivery>>(content);
            }
        }
        catch (Exception ex)
        {

        }
        return objList;
    }
    /// <summary>
    /// On a failed status or an exception this returns a new default PickupDelivery rather than
    /// null, so callers cannot detect a miss by checking for null.
    /// </summary>
    public async Task<PickupDelivery> Get(int id)
    {
        PickupDelivery pickupdelivery = new PickupDelivery();
        try
        {
            var response = await httpClient.GetAsync("pickupdelivery/" + id);
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                pickupdelivery = JsonConvert.DeserializeObject<PickupDelivery>(content);
            }
        }
        catch (Exception ex)
        {

        }
        return pickupdelivery;
    }
    /// <summary>
    /// Posts the item as UTF-8 JSON and returns the deserialized response body; a failed status or
    /// an exception gives null.
    /// </summary>
    public async Task<PickupDelivery> Add(PickupDelivery item)
    {
        try
        {
            var response = await httpClient.PostAsync("pickupdelivery", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            string content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<PickupDelivery>(content);
                return item;
            }
            else
            {
                return null;
            }
        }
        catch (Exception ex)
        {
            return null;
        }
    }
    /// <summary>
    /// Bulk form of Add against pickupdelivery/list; it returns the server's list, or null on a
    /// failed status or exception.
    /// </summary>
    public async Task<List<PickupDelivery>> AddList(List<PickupDelivery> item)
    {
        try
        {

            var response = await httpClient.PostAsync("pickupdelivery/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            string content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<PickupDelivery>>(content);
                return item;
            }
            else
            {
                return null;
            }
        }
        catch (Exception ex)
        {
            return null;
        }
    }
    /// <summary>
    /// Uses PUT to pickupdelivery/edit and returns the server's copy, or null on failure.
    /// </summary>
    public async Task<PickupDelivery> Edit(PickupDelivery item)
    {
        try
        {
            var response = await httpClient.PutAsync("pickupdelivery/edit", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            string content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<PickupDelivery>(content);
                return item;
            }
            else
            {
                return null;
            }
        }
        catch (Exception ex)
        {
            return null;
        }
    }
    /// <summary>
    /// Uses PUT on the same route that AddList POSTs to; only the HTTP method tells the two apart.
    /// </summary>
    public async Task<List<PickupDelivery>> EditList(List<PickupDelivery> item)
    {
        try
        {
            var response = await httpClient.PutAsync("pickupdelivery/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            string content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<PickupDelivery>>(content);
                return item;
            }
            else
            {
                return null;
            }
        }
        catch (Exception ex)
        {
            return null;
        }
    }
    /// <summary>
    /// Success is judged by the status code alone; the response body is read but never inspected.
    /// </summary>
    public async Task<bool> Delete(long id)
    {
        bool result = false;
        try
        {
            var response = await httpClient.DeleteAsync("pickupdelivery/" + id);
            string content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        catch (Exception ex)
        {
            result = false;
        }
        return result;
    }
    /// <summary>
    /// Sends the items as a JSON body with POST to deletelist, and returns true only on a success
    /// status.
    /// </summary>
    public async Task<bool> DeleteList(List<PickupDelivery> item)
    {
        bool result = false;
        try
        {
            var response = await httpClient.PostAsync("pickupdelivery/deletelist", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            string content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        catch (Exception ex)
        {
            result = false;
        }
        return result;
    }
    /// <summary>
    /// Builds a filter expression for this employee's items on one day, posts it with the
    /// serialized parameter, and copies the returned counts into the Total fields.
    /// </summary>
    public async Task GetCountAllNew(ExcuteParameter parameter)
    {
        // The day comes from parameter.Date, or from SharedClass.SelectedDate when parameter is
        // null, formatted dd-MM-yyyy and matched with StartsWith. For EmployeeId 12 the string
        // begins "EmployeeId = 12 AND AssignDateTime..." and ends with a space.
        string expression = "EmployeeId = " + EmployeeId + " AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + (parameter == null ? SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") : parameter.Date.Date.ToString("dd-MM-yyyy")) + "\") ";
        // A null parameter is serialized as the JSON text "null" under the "Parameter" key.
        Dictionary<string, string> PostData = new Dictionary<string, string>()
        {
            {"Expression", expression},
            {"Parameter", JsonConvert.SerializeObject(parameter)}
        };
        Dictionary<string, int> objectList = new Dictionary<string, int>();
        try
        {
            var response = await httpClient.PostAsync("pickupdelivery/GetCountMobileRTS", new StringContent(JsonConvert.SerializeObject(PostData), Encoding.UTF8, "application/json"));
            string content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                // A body that is the JSON literal null leaves objectList null, and the check below
                // handles that.
                objectList = JsonConvert.DeserializeObject<Dictionary<string,int>>(content);
            }
        }
        catch (Exception ex)
        {
            
        }
        // Only the five known keys update fields; other keys are ignored, and a failed call leaves
        // every counter as it was.
        if(objectList != null)
        {
            foreach(var cnt in objectList)
            {
                switch (cnt.Key)
                {
                    case "TotalPending":TotalPending = cnt.Value;break;
                    case "TotalCheckOut": TotalCheckOut = cnt.Value; break;
                    case "TotalDelivery": TotalDelivery = cnt.Value; break;
                    case "TotalDone": TotalDone = cnt.Value; break;
                    case "TotalRejected": TotalRejected = cnt.Value; break;
                }
            }
        }
    }

    /// <summary>
    /// Requests one page of items for this employee, status and bin, and adds them to Items,
    /// optionally keeping one item per parent.
    /// </summary>
    public async Task ExecuteLoadItemsCommandNew(ExcuteParameter parameter,bool GroupByParent=false,bool IsReturned=false)
    {
        // A call made while another load runs returns at once and is not retried later.
        if (IsBusy)
            return;
        IsBusy = true;
        TotalRows = 0;
        try
        {
            List<PickupDelivery> objList = new List<PickupDelivery>();
            // A reload happens when Last is empty, no parameter is given, or parameter.Type is
            // "Reload"; only then is Items cleared and the page reset to 1.
            if (Last == "" || parameter == null || parameter.Type == "Reload")
            {
                Items.Clear();
                Pagination.page = 1;
                // With no parameter, the request uses the shared selected date and
                // PickupDeliveryTypeId 2.
                if (parameter == null)
                {
                    parameter = new ExcuteParameter();
                    parameter.Date = SharedClass.SelectedDate;
                    parameter.PickupDeliveryTypeId = 2;
                }
            }
            // Every value is a string; booleans are sent as "True" or "False" from
            // bool.ToString().
            Dictionary<string, string> PostData = new Dictionary<string, string>()
            {
                {"Parameter", JsonConvert.SerializeObject(parameter)},
                {"EmployeeId", EmployeeId.ToString()},
                {"StatusId", StatusId.ToString()},
                {"BinsId", BinsId.ToString()},
                {"GroupByParent", GroupByParent.ToString()}
            };
            Dictionary<string, int> objectList = new Dictionary<string, int>();
            try
            {
                var response = await httpClient.PostAsync("pickupdelivery/LoadItemsMobileRTS", new StringContent(JsonConvert.SerializeObject(PostData), Encoding.UTF8, "application/json"));
                string content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    // The body is expected to be an object with "meta" and "data" keys. A missing
                    // key makes the indexer throw, and the inner catch absorbs it before anything
                    // is added to Items.
                    var ObjRoot = JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
                    if (ObjRoot != null)
                    {
                        if (ObjRoot.Count > 0)
                        {
                            var metaobj = ObjRoot["meta"];
                            if (metaobj != null)
                            {
                                // meta and data are deserialized as generic JSON values, so each
                                // is serialized back to text and then deserialized into its real
                                // type.
                                Pagination pagination = JsonConvert.DeserializeObject<Pagination>(JsonConvert.SerializeObject(metaobj));
                                // Stores the next page to ask for: a meta page of 1 makes
                                // Pagination.page 2.
                                Pagination.page = pagination.page + 1;
                                Pagination.total = pagination.total;
                                var listdataobj = ObjRoot["data"];
                                if (listdataobj != null)
                                {
                                    objList = JsonConvert.DeserializeObject<List<PickupDelivery>>(JsonConvert.SerializeObject(listdataobj));
                                    // this.objList receives the full page before grouping and bin
                                    // filtering; the COD check below assigns the same list again.
                                    this.objList = objList;
                                    if (parameter.Type == "COD")
                                        this.objList = objList;
                                    if (GroupByParent)
                                    {
                                        // Keeps the first item for each MainParentId: items with
                                        // parents 7, 7 and 9 become two items, the first with 7
                                        // and the one with 9.
                                        objList = objList.GroupBy(f => f.MainParentId).Select(d => d.FirstOrDefault()).ToList();
                                        if (BinsId != 0)
                                        {
                                            foreach (var pd in objList.Where(x => x.BinsId == BinsId))
                                            {
                                                // Inside this branch GroupByParent is true, so every
                                                // added item gets ShowParentSection.
                                                if (GroupByParent)
                                                    pd.ShowParentSection = true;
                                                else
                                                    pd.ShowChiledSection = true;
                                                Items.Add(pd);
                                            }
                                        }
                                        else
                                        {
                                            foreach (var pd in objList)
                                            {
                                                if (GroupByParent)
                                                    pd.ShowParentSection = true;
                                                else
                                                    pd.ShowChiledSection = true;
                                                Items.Add(pd);
                                            }
                                        }
                                    }
                                    else
                                    {

                                        if (BinsId != 0)
                                        {
                                            foreach (var pd in objList.Where(x => x.BinsId == BinsId))
                                            {
                                                // In this branch GroupByParent is false, so every
                                                // added item gets ShowChiledSection.
                                                if (GroupByParent)
                                                    pd.ShowParentSection = true;
                                                else
                                                    pd.ShowChiledSection = true;
                                                Items.Add(pd);
                                            }
                                        }
                                        else
                                        {
                                            foreach (var pd in objList)
                                            {
                                                if (GroupByParent)
                                                    pd.ShowParentSection = true;
                                                else
                                                    pd.ShowChiledSection = true;
                                                Items.Add(pd);
                                            }
                                        }
                                    }
                                    // Counts everything in Items, including earlier pages kept
                                    // when the call was not a reload.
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
    /// Uses the same request flow as the flat loader, against the grouped route. It sends PageName
    /// in place of BinsId and GroupByParent, and fills ItemsGroup with the groups the server
    /// returns.
    /// </summary>
    public async Task ExecuteLoadItemsGroupCommandNew(ExcuteParameter parameter, string PageName = "CheckOut")
    {
        if (IsBusy)
            return;
        IsBusy = true;
        TotalRows = 0;
        try
        {
            List<PickupDelivery> objList = new List<PickupDelivery>();
            // A default parameter here also sets PickupDeliveryCategoryId 1, on top of the date
            // and type used by the flat loader.
            if (Last == "" || parameter == null || parameter.Type == "Reload")
            {
                ItemsGroup.Clear();
                Pagination.page = 1;
                if (parameter == null)
                {
                    parameter = new ExcuteParameter();
                    parameter.Date = SharedClass.SelectedDate;
                    parameter.PickupDeliveryTypeId = 2;
                    parameter.PickupDeliveryCategoryId = 1;
                }
            }
            Dictionary<string, string> PostData = new Dictionary<string, string>()
            {
                {"Parameter", JsonConvert.SerializeObject(parameter)},
                {"EmployeeId", EmployeeId.ToString()},
                {"StatusId", StatusId.ToString()},
                {"PageName", PageName}
            };
            try
            {
                var response = await httpClient.PostAsync("pickupdelivery/LoadItemsMobileRTSGrouped", new StringContent(JsonConvert.SerializeObject(PostData), Encoding.UTF8, "application/json"));
                string content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    var ObjRoot = JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
                    if (ObjRoot != null)
                    {
                        if (ObjRoot.Count > 0)
                        {
                            var metaobj = ObjRoot["meta"];
                            if (metaobj != null)
                            {
                                Pagination pagination = JsonConvert.DeserializeObject<Pagination>(JsonConvert.SerializeObject(metaobj));
                                Pagination.page = pagination.page + 1;
                                Pagination.total = pagination.total;
                                var listdataobj = ObjRoot["data"];
                                if (listdataobj != null)
                                {
                                    List<PickupDeliveryGroup> pickupDeliveryGroups = JsonConvert.DeserializeObject<List<PickupDeliveryGroup>>(JsonConvert.SerializeObject(listdataobj));
                                    // objList here is the empty local list, so RemoveAll removes
                                    // nothing and this.objList becomes an empty list.
                                    objList.RemoveAll(x => x.IsVirtualParent == true);
                                    this.objList = objList;
                                    // ItemsGroup is cleared again even when the call is not a
                                    // reload, so it shows only the latest page.
                                    ItemsGroup.Clear();
                                    foreach (var pg in pickupDeliveryGroups)
                                    {
                                        ItemsGroup.Add(pg);
                                    }
                                    // Counts groups, not the items inside them.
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
            // Runs on every path past the busy check, so a failed request does not leave IsBusy
            // set and block later loads.
            IsBusy = false;
        }
    }
}
