/*
 * Shows the pickup and delivery records of one order in a list. The constructor stores the order
 * and starts FillData, which requests the records filtered by that order's id, turns the reply's
 * "meta" and "data" entries into Pagination and PickupDelivery objects, and binds the result to
 * ListViewItems.
 */
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Classes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class ScanReturnLabel : ContentPage
    {
        int SelectedFailureStatus = 0;
        public ObservableCollection<PickupDelivery> Items { get; set; }
        Order _retuenOrder = new Order();
        public ScanReturnLabel(Order retuenOrder)
        {            
            InitializeComponent();
            _retuenOrder = retuenOrder;

            var ss = Newtonsoft.Json.JsonConvert.SerializeObject(retuenOrder);
            // This binds the list instance that exists now; FillData later assigns a new list to
            // the field and shows it through ItemsSource.
            BindingContext = pickupDeliveryList;
           

            // FillData is async void, so the constructor returns before any records arrive.
            FillData();
        }

        List<PickupDelivery> pickupDeliveryList = new List<PickupDelivery> ();
        PickupModel pickupModel= new PickupModel ();
        async void FillData()
        {
            Pagination pagination = new Pagination();
            pagination.generalSearch = null;
            pagination.pages = 1;
            pagination.page = 1;
            pagination.perpage = 0;
            pagination.sort = "";
            pagination.field = "";
            pagination.total = 0;
            // For OrderId 42 this builds the filter "OrderId =42".
            pagination.AdditionalSearch = "OrderId =" + _retuenOrder.OrderId.ToString();
            PickupDeliveryModel pickupDeliveryModel = new PickupDeliveryModel();
            var dic = await pickupDeliveryModel.GetPagination(pagination);
            if (dic != null && dic.Count > 0)
            {
                var o = dic["meta"];
                if (o != null)
                {
                    // A JSON round trip converts the untyped meta value into a Pagination.
                    Pagination pagination1 = Newtonsoft.Json.JsonConvert.DeserializeObject<Pagination>(Newtonsoft.Json.JsonConvert.SerializeObject(o));
                    // page is still 1 here, so the list loads only when the reply reports at least
                    // one page.
                    if (pagination.page <= pagination1.pages)
                    {
                        pagination.page = pagination1.page + 1;
                        pagination.total = pagination1.total;
                        var oo = dic["data"];
                        if (oo != null)
                        {
                            pickupDeliveryList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PickupDelivery>>(Newtonsoft.Json.JsonConvert.SerializeObject(oo));
                            ListViewItems.ItemsSource = pickupDeliveryList;
                        }


                    }
                }
            }
        }
    }
}
