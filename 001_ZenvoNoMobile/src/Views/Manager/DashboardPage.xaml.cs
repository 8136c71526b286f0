/*
 * Loads delivered orders into a per-company chart and opens a detail chart for a tapped list item.
 * Loading starts in the constructor, and each appearance resets the shared selected date to now.
 */
using ZenvoNo.Mobile.Classes;
using System;
using System.Linq;

namespace ZenvoNo.Mobile.Views.Manager
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage
    {
        public DashboardPage()
        {
            InitializeComponent();
            // FillList is async void, so the constructor returns before data arrives and the chart
            // fills later.
            FillList();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            SharedClass.SelectedDate = DateTime.Now;
        }
        private async void FillList()
        {
            var model = new DashboardModel();
            var result= await model.GetDeliveredOrders();
            // Rows are grouped by company and their record counts summed, so rows of 3 and 4 for
            // one company become one value of 7.
            var OrderData = result
            .GroupBy(x => new { x.CompanyId,x.CompanyName })
            .Select(x => new { Category = x.Key.CompanyName, Value = x.Sum(y => y.NbrOfRecords) })
            .ToList();

            Chart1.ItemsSource = OrderData;
        }

        async void ListViewItems_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ReportData p = (ReportData)e.Item;
            await Navigation.PushAsync(new Chart1Page(1,p.Year,p.CompanyId,p.CurrencyId));
        }
    }
}
