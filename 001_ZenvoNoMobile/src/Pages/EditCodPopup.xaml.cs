using ZenvoNo.Mobile.ViewModels;

namespace ZenvoNo.Mobile.Pages;

// Collecting a shipment's COD: amounts in the contract's currencies by payment method, until the whole COD is paid.
public partial class EditCodPopup : ContentPage
{
    public EditCodPopup(CodItemViewModel viewModel)
    {
        InitializeComponent();
        // Set after InitializeComponent so the XAML bindings resolve against this view model.
        BindingContext = viewModel;
    }
}
