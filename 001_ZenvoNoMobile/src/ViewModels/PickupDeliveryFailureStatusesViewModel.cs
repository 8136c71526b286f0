/*
 * Lists the failure reasons for one order and records the chosen one. LoadFailureStatuses replaces
 * the collection's contents with the reasons of a given task type plus those of type 0.
 * StatusTapped stamps the current local time and passes order id, reason id and time to a new
 * OrderDetailPageModel's UpdateFail command.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Services;
using ZenvoNo.Models;

namespace ZenvoNo.Mobile.ViewModels;

// The failure reasons of a task's type (and those of any type), and recording the chosen one through the order detail's UpdateFail.
public partial class PickupDeliveryFailureStatusesViewModel : ObservableObject
{
    readonly int orderId;
    readonly INavigation navigation;

    public PickupDeliveryFailureStatusesViewModel(int orderId, int parentId, int pickupDeliveryTypeId, INavigation navigation) => (this.orderId, this.navigation) = (orderId, navigation);

    public ObservableCollection<PickupDeliveryFailureStatus> FailureStatuses { get; } = [];
    [ObservableProperty] PickupDeliveryFailureStatus selectedFailureStatus;

    [RelayCommand]
    async Task LoadFailureStatuses(int typeId)
    {
        // For typeId 2 the filter reads "PickupDeliveryTypeId = 0 OR PickupDeliveryTypeId = 2", so
        // reasons stored with type 0 show up for every type.
        var statuses = await new PickupDeliveryFailureStatusModel().Get($"PickupDeliveryTypeId = 0 OR PickupDeliveryTypeId = {typeId}");
        FailureStatuses.Clear();
        foreach (var status in statuses) FailureStatuses.Add(status);
    }

    [RelayCommand]
    Task StatusTapped(PickupDeliveryFailureStatus status) => UpdateFailureStatus(status.PickupDeliveryFailureStatusId, DateTime.Now);

    /// <summary>
    /// Each call builds its own OrderDetailPageModel on this model's navigation, so no page model
    /// is shared between recordings.
    /// </summary>
    public Task UpdateFailureStatus(int pickupDeliveryFailureStatusId, DateTime date) =>
        new OrderDetailPageModel(navigation, new ModalErrorHandler()).UpdateFailCommand.ExecuteAsync(
            new UpdateFailParameters { OrderId = orderId, PickupDeliveryFailureStatusId = pickupDeliveryFailureStatusId, Date = date });
}
