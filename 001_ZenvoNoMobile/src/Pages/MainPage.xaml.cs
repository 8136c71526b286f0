/*
 * Loads the main page's XAML layout, then binds it to the supplied page model.
 */
using ZenvoNo.Mobile.PageModels;

namespace ZenvoNo.Mobile.Pages
{
    public partial class MainPage : ContentPage
    {
        public MainPage(MainPageModel model)
        {
            InitializeComponent();
			
            BindingContext = model;
        }
    }
}
