/*
 * Shows delivered-order report rows whenever the page appears, and opens a chart page for the row
 * the user taps.
 */
using System;
using System.Collections.Generic;

namespace ZenvoNo.Mobile.Views.Manager
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryPage : ContentPage
    {
        public DeliveryPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so coming back from the chart page fetches and rebinds the
            // list again.
            FillList();
        }

        private async void FillList()
        {
            var vm = new DashboardModel();
            List<ReportData> reportData = await vm.GetDeliveredOrders();
            ListViewItems.ItemsSource = reportData;
        }

        private async void ListViewItems_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ReportData item = (ReportData)e.Item;
            // Passes the tapped row's year, company id and currency id on to the chart page.
            await Navigation.PushAsync(new Chart1Page(1,item.Year,item.CompanyId,item.CurrencyId));
        }
    }
}
