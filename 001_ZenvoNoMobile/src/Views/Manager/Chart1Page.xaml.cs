/*
 * Shows two charts that compare monthly totals for one year with the year before, for one company
 * and currency. The constructor builds the XAML view and then starts loading without waiting for
 * it. The report type picks which dashboard query runs, and each result is reshaped into Category
 * and Value pairs. Chart1 gets the chosen year and Chart2 gets the previous year.
 */
using Syncfusion.SfChart.XForms;
using System;
using System.Linq;

namespace ZenvoNo.Mobile.Views.Manager
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Chart1Page : ContentPage
    {

        public Chart1Page(int reportTypeId, int Year, int CompanyId, int CurrencyId)
        {
            InitializeComponent();

            // FillList is async void, so the constructor returns before any data arrives, and each
            // chart fills in when its query completes.
            FillList(reportTypeId, Year, CompanyId, CurrencyId);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Report types 1, 2 and 3 select delivered orders, collected COD and invoices. Any other
        /// value leaves both charts without data.
        /// </summary>
        private async void FillList(int reportTypeId, int Year, int CompanyId, int CurrencyId)
        {
            DashboardModel dashboardModel = new DashboardModel();

            if (reportTypeId == 1)
            {
                // The filter is text built from the arguments. For example, Year 2024 gives "Year
                // = 2024 AND CompanyId = ...", and the query on the next line uses 2023.
                var list = (await dashboardModel.GetDeliveredOrdersByMonth($"Year = {Year} AND CompanyId = {CompanyId} AND CurrencyId = {CurrencyId}")).Select(x => new { Category = x.Month, Value = x.Total }).ToList();
                Chart1.ItemsSource = list;
                var list2 = (await dashboardModel.GetDeliveredOrdersByMonth($"Year = {Year - 1} AND CompanyId = {CompanyId} AND CurrencyId = {CurrencyId}")).Select(x => new { Category = x.Month, Value = x.Total }).ToList();
                Chart2.ItemsSource = list2;
            }
            else if (reportTypeId == 2)
            {
                var list = (await dashboardModel.GetCollectedCODByMonth($"Year = {Year} AND CompanyId = {CompanyId} AND CurrencyId = {CurrencyId}")).Select(x => new { Category = x.Month, Value = x.Total }).ToList();
                Chart1.ItemsSource = list;
                var list2 = (await dashboardModel.GetCollectedCODByMonth($"Year = {Year - 1} AND CompanyId = {CompanyId} AND CurrencyId = {CurrencyId}")).Select(x => new { Category = x.Month, Value = x.Total }).ToList();

                Chart2.ItemsSource = list2;
            }
            else if (reportTypeId == 3)
            {
                var list = (await dashboardModel.GetInvoicesByMonth($"Year = {Year} AND CompanyId = {CompanyId} AND CurrencyId = {CurrencyId}")).Select(x => new { Category = x.Month, Value = x.Total }).ToList();
                Chart1.ItemsSource = list;
                var list2 = (await dashboardModel.GetInvoicesByMonth($"Year = {Year - 1} AND CompanyId = {CompanyId} AND CurrencyId = {CurrencyId}")).Select(x => new { Category = x.Month, Value = x.Total }).ToList();

                Chart2.ItemsSource = list2;
            }


        }

    }
}
