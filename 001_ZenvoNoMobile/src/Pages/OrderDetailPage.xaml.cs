/*
 * Hosts the order detail screen. The constructor builds a page model with a modal error handler
 * and binds it. Each appearance runs the model's appearing command with the order id, and
 * disappearance clears two stored preferences. Tapping the receiver name, when the model allows
 * editing, opens a popup that edits the name.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Services;
using System;
using System.Collections.Generic;

namespace ZenvoNo.Mobile.Pages;

public partial class OrderDetailPage : ContentPage
{
    private INavigation _navigation;
    private OrderDetailPageModel pageModel;
    public int OrderId { get; }
    public int ParentId { get; }

    public OrderDetailPage(INavigation navigation, int orderId, int parentId, bool isFromQuickScan = false)
    {
        // Setting the binding context before InitializeComponent lets the markup's bindings
        // resolve against the model as they are created.
        pageModel = new OrderDetailPageModel(navigation, new ModalErrorHandler()) { IsFromQuickScan = isFromQuickScan };
        BindingContext = pageModel;
        InitializeComponent();
        _navigation = navigation;
        OrderId = orderId;
        ParentId = parentId;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Skips the load when the command reports it cannot run with this order id.
        if (pageModel.AppearingCommand.CanExecute(OrderId))
            await pageModel.AppearingCommand.ExecuteAsync(OrderId);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        Preferences.Remove("LastScannedForOrderDetail");
        Preferences.Remove("COD_TRACKER");
    }

    private async void OnReceiverNameTapped(object sender, EventArgs e)
    {
        if (BindingContext is not OrderDetailPageModel vm || !vm.EditReceiverName)
            return;

        var popup = new ReceiverNamePopup(vm.Order.ReceiverName, async (newName) =>
        {
            // Blank names and unchanged names are ignored, so no save runs for them.
            if (!string.IsNullOrWhiteSpace(newName) && newName != vm.Order.ReceiverName)
            {
                vm.Order.ReceiverName = newName;
                vm.NotifyOrderChanged();    // forsiraj UI refresh
                await vm.SaveReceiverNameCommand.ExecuteAsync(null);
            }
        });

        await this.ShowPopupAsync(popup);
    }
}
