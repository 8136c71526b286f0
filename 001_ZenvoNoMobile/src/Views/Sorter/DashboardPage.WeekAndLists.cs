/*
 * Runs a sorter dashboard made of a Monday-to-Sunday week strip and three order lists, with the
 * selected day held in SharedClass.SelectedDate. Week navigation and day taps each change that
 * shared date, redraw the strip through FillWeekdays and, while the main list is visible, reload
 * all lists through FillList. FillList first fetches every location, then joins each query result
 * against them to attach location names, so records whose location ids have no match are left out.
 * Tapping a row in the main list stores it in SelectedOrder and requests that order again by id.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using ZenvoNo.Mobile.PageModels;

namespace ZenvoNo.Mobile.Views.Sorter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage
    {
        /// <summary>
        /// Holds the last order tapped in the main list; it starts as an empty Order, so it is not
        /// null before the first tap.
        /// </summary>
        Order SelectedOrder = new Order();
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The shared date is reset to now each time the page appears, so a day chosen earlier
            // does not survive leaving and returning; the week strip itself is not redrawn here.
            SharedClass.SelectedDate = DateTime.Now;
            if (ListViewItems.IsVisible)
            {
                FillList();
            }
        }
        /// <summary>
        /// Lays out the seven day buttons for the week that contains date, stores each day's date
        /// in its button's ClassId for btnWeekday_Tapped to read back, and highlights the one
        /// button whose date equals date.
        /// </summary>
        public void FillWeekdays(DateTime date, bool SelectOnly = false)
        {
            // Start the week on Monday (DayOfWeek.Monday = 1)
            int daysToSubtract = ((int)DayOfWeek.Monday - (int)date.DayOfWeek);

            // Special case: if you're looking for weeks that start on Monday but date is a Sunday
            // then simply use -6 instead of 1
            if ((int)date.DayOfWeek == 0)
                daysToSubtract = -6;

            // The header shows the full month name, the day number and the year of the selected
            // date, not of the week's Monday.
            lblSelectedDate.Text = date.Date.ToString("MMMM") + " " + date.Date.Day + " - " + date.Date.Year;

            //Assign date to each day
            var Monday = date.AddDays(daysToSubtract);
            // For a Wednesday, daysToSubtract is 1 - 3 = -2, so Monday is two days back and Sunday
            // is -2 + 6 = 4 days ahead; for a Sunday it is -6, which makes Sunday itself the last
            // day at -6 + 6 = 0.
            btnMonday.ClassId = Monday.Date.ToString();
            intMonday.Text = Monday.Day.ToString();
            var Tuesday = date.AddDays(daysToSubtract + 1);
            btnTuesday.ClassId = Tuesday.Date.ToString();
            intTuesday.Text = Tuesday.Day.ToString();
            var Wednesday = date.AddDays(daysToSubtract + 2);
            btnWednesday.ClassId = Wednesday.Date.ToString();
            intWednesday.Text = Wednesday.Day.ToString();
            var Thursday = date.AddDays(daysToSubtract + 3);
            btnThursday.ClassId = Thursday.Date.ToString();
            intThursday.Text = Thursday.Day.ToString();
            var Friday = date.AddDays(daysToSubtract + 4);
            btnFriday.ClassId = Friday.Date.ToString();
            intFriday.Text = Friday.Day.ToString();
            var Saturday = date.AddDays(daysToSubtract + 5);
            btnSaturday.ClassId = Saturday.Date.ToString();
            intSaturday.Text = Saturday.Day.ToString();
            var Sunday = date.AddDays(daysToSubtract + 6);
            // Each ClassId holds Date.ToString() in the current culture, and btnWeekday_Tapped
            // parses it back with Convert.ToDateTime, so both sides rely on that same culture.
            btnSunday.ClassId = Sunday.Date.ToString();
            intSunday.Text = Sunday.Day.ToString();

            //Mark the selected day
            if (date.Date == Monday.Date)
            {
                // The seven dates are consecutive and include date, so exactly one branch below
                // takes the highlight: Primary background with white text. The other six are set
                // back to white with gray names and Primary numbers, which clears any highlight
                // left by an earlier call.
                btnMonday.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                txtMonday.TextColor = Colors.White;
                intMonday.TextColor = Colors.White;
            }
            else
            {
                btnMonday.BackgroundColor = Colors.White;
                txtMonday.TextColor = Colors.Gray;
                intMonday.TextColor = (Color)Application.Current.Resources["Primary"];
            }
            if (date.Date == Tuesday.Date)
            {
                btnTuesday.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                txtTuesday.TextColor = Colors.White;
                intTuesday.TextColor = Colors.White;
            }
            else
            {
                btnTuesday.BackgroundColor = Colors.White;
                txtTuesday.TextColor = Colors.Gray;
                intTuesday.TextColor = (Color)Application.Current.Resources["Primary"];
            }
            if (date.Date == Wednesday.Date)
            {
                btnWednesday.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                txtWednesday.TextColor = Colors.White;
                intWednesday.TextColor = Colors.White;
            }
            else
            {
                btnWednesday.BackgroundColor = Colors.White;
                txtWednesday.TextColor = Colors.Gray;

                intWednesday.TextColor = (Color)Application.Current.Resources["Primary"];
            }
            if (date.Date == Thursday.Date)
            {
                btnThursday.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                txtThursday.TextColor = Colors.White;
                intThursday.TextColor = Colors.White;
            }
            else
            {
                btnThursday.BackgroundColor = Colors.White;
                txtThursday.TextColor = Colors.Gray;
                intThursday.TextColor = (Color)Application.Current.Resources["Primary"];
            }
            if (date.Date == Friday.Date)
            {
                btnFriday.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                txtFriday.TextColor = Colors.White;
                intFriday.TextColor = Colors.White;
            }
            else
            {
                btnFriday.BackgroundColor = Colors.White;
                txtFriday.TextColor = Colors.Gray;
                intFriday.TextColor = (Color)Application.Current.Resources["Primary"];
            }
            if (date.Date == Saturday.Date)
            {
                btnSaturday.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                txtSaturday.TextColor = Colors.White;
                intSaturday.TextColor = Colors.White;
            }
            else
            {
                btnSaturday.BackgroundColor = Colors.White;
                txtSaturday.TextColor = Colors.Gray;
                intSaturday.TextColor = (Color)Application.Current.Resources["Primary"];
            }
            if (date.Date == Sunday.Date)
            {
                btnSunday.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                txtSunday.TextColor = Colors.White;
                intSunday.TextColor = Colors.White;
            }
            else
            {
                btnSunday.BackgroundColor = Colors.White;
                txtSunday.TextColor = Colors.Gray;
                intSunday.TextColor = (Color)Application.Current.Resources["Primary"];
            }

        }
        private void PreviousWeek_Tapped(object sender, EventArgs e)
        {
            // Moving back exactly seven days keeps the same weekday selected in the previous week.
            SharedClass.SelectedDate = SharedClass.SelectedDate.AddDays(-7);
            FillWeekdays(SharedClass.SelectedDate);
            if (ListViewItems.IsVisible)
            {
                FillList();
            }
        }
        private void NextWeek_Tapped(object sender, EventArgs e)
        {
            // Moving forward exactly seven days keeps the same weekday selected in the next week.
            SharedClass.SelectedDate = SharedClass.SelectedDate.AddDays(7);
            FillWeekdays(SharedClass.SelectedDate);
            if (ListViewItems.IsVisible)
            {
                FillList();
            }
        }

        private void btnWeekday_Tapped(object sender, EventArgs e)
        {
            // sender is the tapped day Frame, so the new shared date is midnight of the day
            // FillWeekdays stored in its ClassId.
            SharedClass.SelectedDate = Convert.ToDateTime((sender as Frame).ClassId);
            FillWeekdays(SharedClass.SelectedDate, true);
            if (ListViewItems.IsVisible)
            {
                FillList();
            }
        }

        /// <summary>
        /// Builds three lists one after another, each from awaited model calls: orders to sort,
        /// orders to transfer on the selected day, and per-destination counts of the matching
        /// pickup/delivery records.
        /// </summary>
        async void FillList()
        {
            OrderModel OrderModel = new OrderModel();
            List<Order> lstLocations = new List<Order>();
            List<Order> lstLocationsTransferred = new List<Order>();
            Pagination Pagination = new Pagination();
            Pagination.page = 1;
            // A single page of up to 1000 records is requested for each order query; records
            // beyond that are not loaded.
            Pagination.perpage = 1000;
            LocationModel LocationModel = new LocationModel();
            // Locations is fetched with an empty filter and serves as the name lookup for all
            // three joins below.
            var Locations = await LocationModel.Get("");

            // The sorting query takes orders with status 4 at the company's location and BinsId 0
            // that are either child orders or non-virtual top-level orders; it has no date filter,
            // so this list stays the same for every selected day.
            Pagination.AdditionalSearch = "PickupDeliveryStatusId = " + 4 + " AND (ParentId > 0 OR (ParentId = 0 AND IsVirtual = false)) AND LocationId = " + SharedClass.CurrentCompany.LocationId + " AND BinsId = 0 ";
            var PickupOrders = await OrderModel.GetPagination(Pagination);

            if (PickupOrders != null && PickupOrders.Count > 0)
            {
                // The "data" entry is serialized and deserialized again to turn the loosely typed
                // payload into a List<Order>.
                var data = PickupOrders["data"];
                if (data != null)
                {
                    lstLocations = JsonConvert.DeserializeObject<List<Order>>(JsonConvert.SerializeObject(data));
                }
            }
            // Falls back to an empty list when deserialization yields null, so the Join below
            // always has a source.
            if (lstLocations == null || lstLocations.Count() == 0)
            {
                lstLocations = new List<Order>();
            }
            // This inner join drops orders whose LocationId is not among Locations, so the title
            // count covers joined rows only; each result keeps just id, reference, location id and
            // name, sorted by location name.
            lstLocations = lstLocations.Join(Locations, a => a.LocationId, c => c.LocationId, (a, c) => new Order
            {
                OrderId = a.OrderId,
                OrderReference = a.OrderReference,
                LocationId = a.LocationId,
                LocationName = c.LocationName
            }).OrderBy(x => x.LocationName).ToList();
            lblTitle.Text = lstLocations.Count() + " Orders needs to be Sorted ";
            ListViewItems.ItemsSource = lstLocations;

            // The same Pagination is reused, now for top-level orders only, and only those whose
            // creation date, written as dd-MM-yyyy text, matches the selected day.
            Pagination.AdditionalSearch = "PickupDeliveryStatusId = " + 4 +
                                              " AND ParentId = 0" +
                                              " AND LocationId = " + SharedClass.CurrentCompany.LocationId +
                                              " AND CreatedDate.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") + "\") ";
            // Selects pickup/delivery records that are Scheduled or InTransit, of the BulkScan
            // type, and picked up at the company's location.
            string WherePickupDelivery = "PickupDeliveryStatusId IN (" + (int)PickupDelivery.PickupDeliveryStatuses.Scheduled + "," + (int)PickupDelivery.PickupDeliveryStatuses.InTransit + ") AND PickupDeliveryTypeId = " + (int)PickupDelivery.PickupDeliveryTypes.BulkScan + " AND PickupLocationId = " + SharedClass.CurrentCompany.LocationId;
            var Orders = await OrderModel.GetPagination(Pagination);
            if (Orders != null && Orders.Count > 0)
            {
                var data = Orders["data"];
                if (data != null)
                {
                    lstLocationsTransferred = JsonConvert.DeserializeObject<List<Order>>(JsonConvert.SerializeObject(data));
                }
            }

            PickupDeliveryModel PickupDeliveryModel = new PickupDeliveryModel();
            var PickupDeliveries = await PickupDeliveryModel.Get(WherePickupDelivery);
            if (lstLocationsTransferred == null || lstLocationsTransferred.Count() == 0)
            {
                lstLocationsTransferred = new List<Order>();
            }
            // Each order is paired with every pickup/delivery record sharing its OrderId, so an
            // order with two records appears twice and one with none is dropped. Both the pickup
            // and the delivery location must exist in Locations; their names become LocationName
            // and ToLocationName.
            lstLocationsTransferred = lstLocationsTransferred
                .Join( PickupDeliveries ?? new List<PickupDelivery>(), a => a.OrderId, b => b.OrderId, (a, b) => new { a, b })
                .Join(Locations, a => a.b.PickupLocationId, c => c.LocationId, (a, c) => new {a ,c })
                .Join(Locations, a=>a.a.b.DeliveryLocationId, d=>d.LocationId, (a, d) => new Order
                {
                    OrderId = a.a.a.OrderId,
                    OrderReference = a.a.a.OrderReference,
                    LocationId = a.a.a.LocationId,
                    LocationName = a.c.LocationName,
                    ToLocationName = d.LocationName

                }).OrderBy(x => x.LocationName).ToList();
            lblTitleTransferred.Text = lstLocationsTransferred.Count() + " Orders needs to be Transferred ";
            ListViewItemsTransferred.ItemsSource = lstLocationsTransferred;

            // An empty list stands in for a null result so the grouping join below has a source.
            if (PickupDeliveries == null || PickupDeliveries.Count() == 0)
            {
                PickupDeliveries = new List<PickupDelivery>();
            }

            // Groups the records by destination id and name and counts each group; three records
            // to one location and one to another give two rows, with Count 3 and Count 1.
            // DeliveryLocationName is carried into the projection but is not part of the key, so
            // it does not reach the list.
            var PickupDeliveriesLocations = PickupDeliveries.Join(Locations, a => a.DeliveryLocationId, b => b.LocationId, (a, b) => new { a.DeliveryLocationId, a.DeliveryLocationName, b.LocationName }).GroupBy(x => new { x.DeliveryLocationId, x.LocationName }).Select(x => new { x.Key.DeliveryLocationId, x.Key.LocationName, Count = x.Count() }).ToList();
            ListViewItemsTotalTransferred.ItemsSource = PickupDeliveriesLocations;
        }

        private async void ListViewItems_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Rows in the main list carry only the id, reference, location id and location name
            // that FillList copied in.
            SelectedOrder = (Order)e.Item;
            OrderModel OrderModel = new OrderModel();
            await OrderModel.Get(SelectedOrder.OrderId);
        }
        private void ListViewItems_ItemTappedTransferred(object sender, ItemTappedEventArgs e)
        {

        }
        private void ListViewItems_ItemTappedTotalTransferred(object sender, ItemTappedEventArgs e)
        {

        }
    }
}
