/*
 * Shows collected COD report rows in a list and opens Chart1Page for the tapped row, passing that
 * row's year, company and currency.
 */
using System;
using System.Collections.Generic;

namespace ZenvoNo.Mobile.Views.Manager
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CODPage : ContentPage
    {
        public CODPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loading here rather than in the constructor refreshes the list each time the page
            // comes back into view.
            FillList();
        }
        async private void FillList()
        {
            DashboardModel dashboard = new DashboardModel();
            List<ReportData> list = await dashboard.GetCollectedCOD();
            // The list is replaced as a whole on each load.
            ListViewItems.ItemsSource = list;
        }
        async private void ListViewItems_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ReportData model = (ReportData)e.Item;
            await Navigation.PushAsync(new Chart1Page(2, model.Year, model.CompanyId, model.CurrencyId));
        }
    }
}
