/*
 * Wraps a REST API for orders, OrderCod lines and OrderCodRefund lines in three client classes,
 * and declares the data shapes those calls send and receive. Each client builds its own HttpClient
 * from SharedClass.apiUrl and SharedClass.apiToken. Every method serializes its argument with
 * Newtonsoft.Json, sends it to a path under a fixed resource name, and deserializes the body only
 * when the status code is a success. Exceptions are caught and not passed to the caller: a method
 * returns a default object, a list, null or false, depending on its return type. Several list
 * reads share a per-instance objList field, so what a failed call returns can depend on earlier
 * calls on the same instance.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Client for the order resource and a few mobileapp endpoints. One instance holds one HttpClient
/// and one cached list, so calls on the same instance share both.
/// </summary>
public class OrderModel
{
    /// <summary>
    /// Created once per OrderModel. The token header set in the constructor goes out with every
    /// request until AssignBarcodesToOrders replaces it.
    /// </summary>
    HttpClient httpClient;

    /// <summary>
    /// Holds the last list result. Get(string) resets it before each call, but GetReturnOrder and
    /// GetOrderWithRefund do not. A success response whose body is the JSON literal null stores
    /// null here.
    /// </summary>
    List<Order> objList;

    public OrderModel()
    {
        httpClient = new HttpClient();
        // Relative paths below are resolved against this base by standard URI rules. With a base
        // ending in '/', "order" is appended; without that trailing slash, the base's last segment
        // is replaced by "order".
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
        // The token is copied into the default headers once, here. A later change to
        // SharedClass.apiToken reaches this instance only where a method re-adds the header.
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<Order>();
    }

    /// <summary>
    /// Returns the full order list when expression is empty, otherwise the server's filtered list.
    /// Because objList is reset first, any failure yields an empty list.
    /// </summary>
    public async Task<List<Order>> Get(string expression = "")
    {
        // Resetting here keeps a failed call from handing back the previous call's data.
        objList = new List<Order>();
        try
        {
            HttpResponseMessage response;

            if (expression == "")
            {
                // An empty expression means no filter and requests the bare resource path.
                response = await httpClient.GetAsync("order");
            }
            else
            {
                // The expression is escaped as one path segment. For "a=b c" the path is
                // order/listwhere/a%3Db%20c, and a '/' inside the expression becomes %2F instead
                // of splitting the route.
                response = await httpClient.GetAsync("order" + "/listwhere/" + Uri.EscapeDataString(expression));
            }

            // The body is read before the status check, so an error body is read and then ignored.
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                // Only a success status is parsed; any other status leaves the empty list set
                // above.
                objList = JsonConvert.DeserializeObject<List<Order>>(result);
            }
        }
        catch (Exception) { }

        return objList;
    }

    /// <summary>
    /// Same request shape as Get(string), but the expression is appended without escaping and
    /// objList is not reset. When the request throws or the status is not a success, the caller
    /// gets whatever list this instance stored last.
    /// </summary>
    public async Task<List<Order>> GetReturnOrder(string expression = "")
    {
        try
        {
            HttpResponseMessage response;

            if (expression == "")
            {
                response = await httpClient.GetAsync("order");
            }
            else
            {
                response = await httpClient.GetAsync("order" + "/listwhere/" + expression);
            }

            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<Order>>(result);
            }
        }
        catch (Exception) { }

        return objList;
    }

    /// <summary>
    /// Posts the Pagination object as JSON and returns the server's reply as a loose dictionary. On
    /// failure the dictionary is empty, so callers must check for a key before reading it.
    /// </summary>
    public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
    {
        Dictionary<string, object> objectList = new Dictionary<string, object>();
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync("order" + "/listwherepagination", content);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                // Values under each key are not converted to typed objects. Newtonsoft leaves
                // nested arrays and objects as JArray or JObject and numbers as long or double, so
                // callers have to convert them further.
                objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(result);
            }
        }
        catch (Exception) { }
        return objectList;
    }

    /// <summary>
    /// Fetches one order by id; for example, id 42 requests order/42. A failure or non-success
    /// status returns a new Order rather than null, so a null check cannot detect a missing order.
    /// </summary>
    public async Task<Order> Get(int id)
    {
        // This default instance is what the caller receives whenever the lookup does not succeed.
        var item = new Order();
        try
        {
            var response = await httpClient.GetAsync("order" + "/" + id);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<Order>(result);
            }
        }
        catch (Exception) { }

        return item;
    }

    /// <summary>
    /// Creates an order and returns the object deserialized from the response, not the argument
    /// passed in. On a non-success status or an exception it returns null, so callers must
    /// null-check.
    /// </summary>
    public async Task<Order> Add(Order item)
    {
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync("order", content);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<Order>(result);
            }
            else
            {
                // null! only silences the nullable warning; the method does return null despite
                // its non-nullable return type.
                item = null!;
            }
        }
        catch (Exception)
        {
            item = null!;
        }

        return item;
    }

    /// <summary>
    /// Posts the whole order to mobileapp/UpdateOrderLabel instead of the order resource. Success
    /// and failure handling match Add.
    /// </summary>
    public async Task<Order> UpdateOrderLabel(Order item)
    {
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync("mobileapp/" + "UpdateOrderLabel", content);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<Order>(result);
            }
            else
            {
                item = null!;
            }
        }
        catch (Exception)
        {
            item = null!;
        }

        return item;
    }

    /// <summary>
    /// Sends the whole list in one request to order/list. The result is the server's list, or null
    /// if any step fails, with no per-item outcome.
    /// </summary>
    public async Task<List<Order>> AddList(List<Order> item)
    {
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync("order" + "/list", content);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<Order>>(result);
            }
            else
            {
                item = null!;
            }
        }
        catch (Exception)
        {
            item = null!;
        }

        return item;
    }

    /// <summary>
    /// Updates by PUT to the bare resource path, so the id travels inside the serialized body, not
    /// the URL. Returns null on failure, like Add.
    /// </summary>
    public async Task<Order> Edit(Order item)
    {
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await httpClient.PutAsync("order", content);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<Order>(result);
            }
            else
            {
                item = null!;
            }
        }
        catch (Exception)
        {
            item = null!;
        }

        return item;
    }

    /// <summary>
    /// Batch counterpart of Edit: PUT to order/list, returning the server's list or null.
    /// </summary>
    public async Task<List<Order>> EditList(List<Order> item)
    {
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await httpClient.PutAsync("order" + "/list", content);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<Order>>(result);
            }
            else
            {
                item = null!;
            }
        }
        catch (Exception)
        {
            item = null!;
        }

        return item;
    }

    /// <summary>
    /// The result depends only on the status code. For example, a 404 for DELETE order/42 yields
    /// false, the same as a network exception.
    /// </summary>
    public async Task<bool> Delete(long id)
    {
        bool result = false;
        try
        {
            var response = await httpClient.DeleteAsync("order" + "/" + id);
            var resultString = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        catch (Exception)
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Removes a list by POST to order/deletelist with the serialized items as the body; the
    /// DeleteAsync calls in this file send no body. Returns true only on a success status.
    /// </summary>
    public async Task<bool> DeleteList(List<Order> item)
    {
        bool result = false;
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync("order" + "/deletelist", content);
            var resultString = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        catch (Exception)
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// ScannedCode and LocationId are concatenated into the path as given; for example, "ABC" and 3
    /// give order/GetOrderZoneBin/ABC/3. Any characters in ScannedCode become part of the URL path.
    /// On failure a new OrderZoneBin is returned, not null.
    /// </summary>
    public async Task<OrderZoneBin> GetOrderZoneBin(string ScannedCode, int LocationId)
    {
        OrderZoneBin item = new OrderZoneBin();
        try
        {
            var response = await httpClient.GetAsync("order" + "/GetOrderZoneBin/" + ScannedCode + "/" + LocationId);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<OrderZoneBin>(result);
            }
        }
        catch (Exception) { }

        return item;
    }

    /// <summary>
    /// Works on a fresh local list instead of objList, so it neither reads nor changes the cached
    /// list. Returns an empty list on failure; for example, bin 5 at location 3 requests
    /// order/GetOrdersInBin/5/3.
    /// </summary>
    public async Task<List<Order>> GetOrdersInBin(int BinsId, int LocationId)
    {
        List<Order> itemList = new List<Order>();
        try
        {
            var response = await httpClient.GetAsync("order" + "/GetOrdersInBin/" + BinsId + "/" + LocationId);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                itemList = JsonConvert.DeserializeObject<List<Order>>(result);
            }
        }
        catch (Exception) { }

        return itemList;
    }

    /// <summary>
    /// Same path pattern as GetOrderZoneBin, returning a new OrderInfo when the lookup does not
    /// succeed.
    /// </summary>
    public async Task<OrderInfo> GetOrderInfo(string ScannedCode, int LocationId)
    {
        OrderInfo item = new OrderInfo();
        try
        {
            var response = await httpClient.GetAsync("order" + "/GetOrderInfo/" + ScannedCode + "/" + LocationId);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<OrderInfo>(result);
            }
        }
        catch (Exception) { }

        return item;
    }

    /// <summary>
    /// An empty expression falls back to the plain order list, not to listwithrefund. Like
    /// GetReturnOrder, it does not reset objList, so a failed call returns the last stored list.
    /// </summary>
    public async Task<List<Order>> GetOrderWithRefund(string expression = "")
    {
        try
        {
            HttpResponseMessage response;

            if (expression == "")
            {
                response = await httpClient.GetAsync("order");
            }
            else
            {
                response = await httpClient.GetAsync("order" + "/listwithrefund/" + expression);
            }

            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<Order>>(result);
            }
        }
        catch (Exception) { }

        return objList;
    }

    /// <summary>
    /// Posts the barcodes as a JSON array to mobileapp/AssignDriver/{employeeId}; for example, 7
    /// and ["B1","B2"] go to mobileapp/AssignDriver/7 with body ["B1","B2"]. Returns true only for
    /// a success status and does not read the body.
    /// </summary>
    public async Task<bool> AssignBarcodesToOrders(int employeeId, List<string> barcodes)
    {
        try
        {
            var json = JsonConvert.SerializeObject(barcodes);
            var content = new StringContent(json, Encoding.UTF8, "application/json");

            // Ensure headers are set
            httpClient.DefaultRequestHeaders.Remove("token");
            // Removing the header first is needed because Add on an existing header name appends a
            // second value instead of replacing it. The new token stays on this instance's client
            // for all later calls.
            httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);


            var response = await httpClient.PostAsync($"mobileapp/AssignDriver/{employeeId}", content);

            return response.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }



}

/// <summary>
/// Data shape for one OrderCod line of an order, sent and received by OrderCodModel. CurrencyCode
/// and PaymentMethodName are nullable text that sits alongside their ids.
/// </summary>
public class OrderCod
{
    public int OrderCodId { get; set; }
    public int CompanyId { get; set; }
    /// <summary>
    /// A double holds binary floating point, so amounts such as 0.1 are not stored exactly and sums
    /// of them may drift in the last digits.
    /// </summary>
    public double Amount { get; set; }
    public int CurrencyId { get; set; }
    public string? CurrencyCode { get; set; }
    public int PaymentMethodId { get; set; }
    public string? PaymentMethodName { get; set; }
    public int OrderId { get; set; }
}

/// <summary>
/// Client for the ordercod resource with the same CRUD methods as OrderModel plus ReplaceCodList.
/// Its list read never resets objList.
/// </summary>
public class OrderCodModel
{
    HttpClient httpClient;

    List<OrderCod> objList;

    public OrderCodModel()
    {
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
        // Same setup as OrderModel: the token is read once at construction, and this class has no
        // method that refreshes it.
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<OrderCod>();
    }

    /// <summary>
    /// Returns the full list, or the filtered list from ordercod/listwhere/{expression} with the
    /// expression unescaped. On failure it returns the last stored list, which is the constructor's
    /// empty list if no call has succeeded yet.
    /// </summary>
    public async Task<List<OrderCod>> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage response;

            if (expression == "")
            {
                response = await httpClient.GetAsync("ordercod");
            }
            else
            {
                response = await httpClient.GetAsync("ordercod" + "/listwhere/" + expression);
            }

            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<OrderCod>>(result);
            }
        }
        catch (Exception) { }

        return objList;
    }

    /// <summary>
    /// Same contract as OrderModel.GetPagination, against ordercod/listwherepagination.
    /// </summary>
    public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
    {
        Dictionary<string, object> objectList = new Dictionary<string, object>();
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync("ordercod" + "/listwherepagination", content);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(result);
            }
        }
        catch (Exception) { }
        return objectList;
    }

    /// <summary>
    /// Returns a new OrderCod when the lookup fails, so callers see default values rather than
    /// null.
    /// </summary>
    public async Task<OrderCod> Get(int id)
    {
        OrderCod ordercod = new OrderCod();
        try
        {
            var response = await httpClient.GetAsync("ordercod" + "/" + id);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                ordercod = JsonConvert.DeserializeObject<OrderCod>(result);
            }
        }
        catch (Exception) { }

        return ordercod;
    }

    /// <summary>
    /// Returns the deserialized server response on success and null on any failure.
    /// </summary>
    public async Task<OrderCod> Add(OrderCod item)
    {
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync("ordercod", content);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<OrderCod>(result);
            }
            else
            {
                item = null!;
            }
        }
        catch (Exception)
        {
            item = null!;
        }

        return item;
    }

    /// <summary>
    /// Batch create via ordercod/list; the whole call succeeds or yields null.
    /// </summary>
    public async Task<List<OrderCod>> AddList(List<OrderCod> item)
    {
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync("ordercod" + "/list", content);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<OrderCod>>(result);
            }
            else
            {
                item = null!;
            }
        }
        catch (Exception)
        {
            item = null!;
        }

        return item;
    }

    /// <summary>
    /// PUT to the bare ordercod path, so the id must be inside the serialized item.
    /// </summary>
    public async Task<OrderCod> Edit(OrderCod item)
    {
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await httpClient.PutAsync("ordercod", content);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<OrderCod>(result);
            }
            else
            {
                item = null!;
            }
        }
        catch (Exception)
        {
            item = null!;
        }

        return item;
    }

    /// <summary>
    /// Batch update via PUT ordercod/list; returns null on any failure.
    /// </summary>
    public async Task<List<OrderCod>> EditList(List<OrderCod> item)
    {
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await httpClient.PutAsync("ordercod" + "/list", content);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<OrderCod>>(result);
            }
            else
            {
                item = null!;
            }
        }
        catch (Exception)
        {
            item = null!;
        }

        return item;
    }

    /// <summary>
    /// Same status-only rule as OrderModel.Delete, against ordercod/{id}.
    /// </summary>
    public async Task<bool> Delete(long id)
    {
        bool result = false;
        try
        {
            var response = await httpClient.DeleteAsync("ordercod" + "/" + id);
            var resultString = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        catch (Exception)
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// POSTs the items to ordercod/deletelist and reports only whether the status was a success.
    /// </summary>
    public async Task<bool> DeleteList(List<OrderCod> item)
    {
        bool result = false;
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync("ordercod" + "/deletelist", content);
            var resultString = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        catch (Exception)
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Sends orderId in the query string and the replacement list as the body; for example, orderId
    /// 15 posts to ordercod/replace?orderId=15. The nullable return type states that null means
    /// failure.
    /// </summary>
    public async Task<List<OrderCod>?> ReplaceCodList(int orderId, List<OrderCod> codList)
    {
        List<OrderCod>? result = null;
        try
        {
            var url = $"ordercod/replace?orderId={orderId}";

            var content = new StringContent(
                JsonConvert.SerializeObject(codList),
                Encoding.UTF8,
                "application/json");

            var response = await httpClient.PostAsync(url, content);
            // The body is awaited here, whereas the other methods read it through .Result after
            // the response has arrived.
            var resultString = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<List<OrderCod>>(resultString);
            }
            else
            {
                result = null;
            }
        }
        catch (Exception)
        {
            result = null;
        }

        return result;
    }


}

/// <summary>
/// Data shape for one refund line of an order. It has the same fields as OrderCod apart from its
/// own id, OrderCodRefundId.
/// </summary>
public class OrderCodRefund
{
    public int OrderCodRefundId { get; set; }
    public double Amount { get; set; }
    public int CurrencyId { get; set; }
    public int PaymentMethodId { get; set; }
    public int OrderId { get; set; }
    public int CompanyId { get; set; }

    public string? CurrencyCode { get; set; }
    public string? PaymentMethodName { get; set; }
}

/// <summary>
/// Client for the ordercodrefund resource, following the same pattern as OrderCodModel, plus one
/// currency lookup per order.
/// </summary>
public class OrderCodRefundModel
{
    HttpClient httpClient;

    List<OrderCodRefund> objList;

    public OrderCodRefundModel()
    {
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<OrderCodRefund>();
    }

    /// <summary>
    /// Does not reset objList, so a failure returns the last stored list, including one left by
    /// GetOrderRefundWithCurrency.
    /// </summary>
    public async Task<List<OrderCodRefund>> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage response;

            if (expression == "")
            {
                response = await httpClient.GetAsync("ordercodrefund");
            }
            else
            {
                response = await httpClient.GetAsync("ordercodrefund" + "/listwhere/" + expression);
            }

            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<OrderCodRefund>>(result);
            }
        }
        catch (Exception) { }

        return objList;
    }

    /// <summary>
    /// Same loose-dictionary contract as OrderModel.GetPagination, against
    /// ordercodrefund/listwherepagination.
    /// </summary>
    public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
    {
        Dictionary<string, object> objectList = new Dictionary<string, object>();
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync("ordercodrefund" + "/listwherepagination", content);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(result);
            }
        }
        catch (Exception) { }
        return objectList;
    }

    /// <summary>
    /// Returns a new OrderCodRefund with default values when the lookup fails.
    /// </summary>
    public async Task<OrderCodRefund> Get(int id)
    {
        OrderCodRefund ordercodrefund = new OrderCodRefund();
        try
        {
            var response = await httpClient.GetAsync("ordercodrefund" + "/" + id);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                ordercodrefund = JsonConvert.DeserializeObject<OrderCodRefund>(result);
            }
        }
        catch (Exception) { }

        return ordercodrefund;
    }

    /// <summary>
    /// Returns the deserialized server response, or null on a non-success status or an exception.
    /// </summary>
    public async Task<OrderCodRefund> Add(OrderCodRefund item)
    {
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync("ordercodrefund", content);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<OrderCodRefund>(result);
            }
            else
            {
                item = null!;
            }
        }
        catch (Exception)
        {
            item = null!;
        }

        return item;
    }

    /// <summary>
    /// Batch create via ordercodrefund/list; null on any failure.
    /// </summary>
    public async Task<List<OrderCodRefund>> AddList(List<OrderCodRefund> item)
    {
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync("ordercodrefund" + "/list", content);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<OrderCodRefund>>(result);
            }
            else
            {
                item = null!;
            }
        }
        catch (Exception)
        {
            item = null!;
        }

        return item;
    }

    /// <summary>
    /// PUT to the bare ordercodrefund path, with the id inside the body.
    /// </summary>
    public async Task<OrderCodRefund> Edit(OrderCodRefund item)
    {
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await httpClient.PutAsync("ordercodrefund", content);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<OrderCodRefund>(result);
            }
            else
            {
                item = null!;
            }
        }
        catch (Exception)
        {
            item = null!;
        }

        return item;
    }

    /// <summary>
    /// Batch update via PUT ordercodrefund/list; null on any failure.
    /// </summary>
    public async Task<List<OrderCodRefund>> EditList(List<OrderCodRefund> item)
    {
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await httpClient.PutAsync("ordercodrefund" + "/list", content);
            var result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<OrderCodRefund>>(result);
            }
            else
            {
                item = null!;
            }
        }
        catch (Exception)
        {
            item = null!;
        }

        return item;
    }

    /// <summary>
    /// Returns true only for a success status from DELETE ordercodrefund/{id}.
    /// </summary>
    public async Task<bool> Delete(long id)
    {
        bool result = false;
        try
        {
            var response = await httpClient.DeleteAsync("ordercodrefund" + "/" + id);
            var resultString = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        catch (Exception)
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// POSTs the items to ordercodrefund/deletelist; the result reflects only the status code.
    /// </summary>
    public async Task<bool> DeleteList(List<OrderCodRefund> item)
    {
        bool result = false;
        try
        {

            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync("ordercodrefund" + "/deletelist", content);
            var resultString = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        catch (Exception)
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Skips the request entirely when OrderId is 0 or negative, then returns objList as it stands.
    /// For example, OrderId 15 requests ordercodrefund/GetOrderRefundWithCurrency/15 and stores the
    /// result in objList, which later calls on this instance may return.
    /// </summary>
    public async Task<List<OrderCodRefund>> GetOrderRefundWithCurrency(int OrderId)
    {
        try
        {
            if (OrderId > 0) {
                HttpResponseMessage response;
                response = await httpClient.GetAsync($"ordercodrefund" + "/" + $"GetOrderRefundWithCurrency/{OrderId}");
                var result = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    objList = JsonConvert.DeserializeObject<List<OrderCodRefund>>(result);
                }
            }
        }
        catch (Exception) { }

        return objList;
    }

}

/// <summary>
/// Data shape for one history entry of an order. It holds a timestamp, the status, location, bin,
/// in/out status, employee and company ids, and optional zone and bin names.
/// </summary>
public class OrderHistory
{
    public int OrderHistoryId { get; set; }
    public int OrderId { get; set; }
    /// <summary>
    /// Newtonsoft parses ISO-style date strings into this property; a value without an offset keeps
    /// DateTimeKind.Unspecified under the default settings.
    /// </summary>
    public DateTime Datetime { get; set; }
    public int OrderStatusId { get; set; }
    public int LocationId { get; set; }
    public int BinsId { get; set; }
    public int InOutStatusId { get; set; }
    public int EmployeeId { get; set; }
    public int CompanyId { get; set; }
    public string? ZoneName { get; set; }
    public string? BinName { get; set; }
}
