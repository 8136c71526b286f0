/*
 * Binds the page's XAML to a CodItemViewModel supplied by the caller and keeps no state of its
 * own.
 */
using Microsoft.Maui.Controls;
using ZenvoNo.Mobile.ViewModels;

namespace ZenvoNo.Mobile.Pages;

public partial class CODPopUp : ContentPage
{
    public CODPopUp(CodItemViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
