/*
 * Builds the about screen: the constructor loads the XAML layout and binds a view model that
 * starts out busy, and each time the page appears it fills the details label with a fixed
 * three-paragraph description.
 */
using System;
using ZenvoNo.Mobile.ViewModels;

namespace ZenvoNo.Mobile.Views
{
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            // Must run first, because it creates the XAML elements such as txtDetails that
            // OnAppearing later writes to.
            InitializeComponent();

            // IsBusy starts as true, and nothing in this page sets it back.
            var viewModel = new AboutViewModel
            {
                IsBusy = true
            };
            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so any earlier label text is overwritten;
            // Environment.NewLine splits the text into three paragraphs.
            txtDetails.Text = "Skyline Logistics started in 1994 as an express courier company, and has grown since into a regional group, specialized in global express courier deliveries; first mile to last mile domestic and international e-commerce solutions; air, sea & ground freight-forwarding; warehousing; and other logistics services, covering the entire supply chain across various sectors and industries in the MENA region. " + Environment.NewLine + "With over 25 years of local & global experience, our regional network covers more than 190 countries worldwide, providing trusted and reliable solutions. " + Environment.NewLine + "Today, we continue to innovate through our fully automated e-commerce fulfillment center and our flexible business model, bringing our customers one simplified approach to new opportunities and more efficient service solutions. ";
        }
    }
}
