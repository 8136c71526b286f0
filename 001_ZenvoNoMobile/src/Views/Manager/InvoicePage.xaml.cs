using ZenvoNo.Mobile.ViewModels;
using System;

namespace ZenvoNo.Mobile.Views.Manager
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvoicePage : ContentPage
    {
        public InvoicePage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            FillList();
        }
        /// <summary>
        /// Heavy lifting. Collects the invoice data then fills a listview.
        /// </summary>
        async void FillList()
        {
            try
            {
                DashboardModel _model = new DashboardModel();
                // Failures while loading show as an alert with the exception message instead of
                // escaping this async void method.
                var results = await _model.GetInvoices();
                ListViewItems.ItemsSource = results;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
        /// <summary>
        /// User selects an invoice row. Show the chart for its year, company and currency.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ListViewItems_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var selected = (ReportData)e.Item;
            // Report type 3 makes Chart1Page show invoices by month for this year and the year
            // before.
            await Navigation.PushAsync((new Chart1Page(3, selected.Year, selected.CompanyId, selected.CurrencyId)));
        }
    }
}
