/*
 * Lets a driver pick a failure reason for an order's pickup or delivery and record it. On each
 * appearance the page asks its view model to load the reasons for the stored type id. A tap either
 * updates the status at once or opens proof-of-failure pages, with a date picker first for status
 * id 19. The update then runs from the proof page's completion callback.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using ZenvoNo.Models;
using ZenvoNo.Mobile.Models;
using ZenvoNo.Mobile.Pages.Driver;
using ZenvoNo.Mobile.ViewModels;

namespace ZenvoNo.Mobile.Pages;

public partial class PickupDeliveryFailureStatuses : ContentPage
{
    /// <summary>
    /// Set once in the constructor and reused for the view model, the load command and every
    /// proof-of-failure page pushed from here.
    /// </summary>
    public int OrderId { get; }
    public int ParentId { get; }
    public int PickupDeliveryTypeId { get; }

    public PickupDeliveryFailureStatuses(int orderId, int parentId, int pickupDeliveryTypeId)
    {
        InitializeComponent();
        this.OrderId = orderId;
        this.ParentId = parentId;
        this.PickupDeliveryTypeId = pickupDeliveryTypeId;
        // The view model receives this page's Navigation, so it can push and pop pages itself.
        BindingContext = new PickupDeliveryFailureStatusesViewModel(OrderId, ParentId, PickupDeliveryTypeId, this.Navigation);
    }

    /// <summary>
    /// Runs on every appearance, so the list reloads again after modals pushed from this page are
    /// closed.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        // ✅ Trigger loading failure statuses based on PickupDeliveryTypeId
        (BindingContext as PickupDeliveryFailureStatusesViewModel)
            .LoadFailureStatusesCommand.Execute(this.PickupDeliveryTypeId);

    }


    private async void OnFailureStatusTapped(object sender, ItemTappedEventArgs e)
    {
        // The selection is cleared before the null check, so the same row can be tapped again. A
        // tapped item of any other type becomes null and is ignored.
        var selectedStatus = e.Item as PickupDeliveryFailureStatus;
        ((ListView)sender).SelectedItem = null;

        if (selectedStatus == null) return;

        var viewModel = BindingContext as PickupDeliveryFailureStatusesViewModel;

        // Failure type id 1 updates straight away with no proof. Every other reason goes through a
        // proof page, and the update waits for that page's callback.
        if (selectedStatus.PickupDeliveryFailureTypeId == 1)
        {
            // ✅ Immediately update status only
            viewModel.StatusTappedCommand.Execute(selectedStatus);
        }
        else if (selectedStatus.PickupDeliveryFailureStatusId == 19)
        {
            // Go to Date Picker Page
            var datePickerPage = new DatePickerPage();
            // The handler is attached before the picker is pushed. Its work is sent to the main
            // thread because alerts and navigation touch the UI.
            datePickerPage.DateSelected += async (pickedDate) =>
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    try
                    {
                        bool update = await Shell.Current.DisplayAlert(
                            "Confirm Reschedule",
                            $"Proceed with '{selectedStatus.PickupDeliveryFailureStatusName}' on {pickedDate:yyyy-MM-dd} and upload proof of failure?",
                            "Yes",
                            "No");

                        if (update)
                        {
                            // Proof uses the reschedule date from the picker, not the current
                            // time.
                            var PoFPage = new PoFPage(
                                this.OrderId,
                                this.ParentId,
                                onCompleted: async () => {
                                    try
                                    {
                                        await viewModel.UpdateFailureStatus(selectedStatus.PickupDeliveryFailureStatusId, pickedDate);
                                        // This pops every modal on the main page's stack without
                                        // animation, until none is left, so the picker and proof
                                        // pages close together.
                                        while (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                                        {
                                            await Application.Current.MainPage.Navigation.PopModalAsync(animated: false);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                         await Shell.Current.DisplayAlert("Error in onCompleted", ex.ToString(), "OK");
                                    }
                                });
                            await this.Navigation.PushModalAsync(PoFPage);
                        }
                    }
                    catch (Exception ex)
                    {
                         // This catch covers only the alert and the push. Errors inside the
                         // callback are caught by its own handler.
                         await Shell.Current.DisplayAlert("Error", ex.Message, "OK");
                    }
                });
            };

            await this.Navigation.PushModalAsync(datePickerPage);
        }
        else
        {
            var confirmUpdate = new PoFPage(OrderId, ParentId,
                onCompleted: async () => {
                    try
                    {
                        // Without a date picker, the status is recorded with the current local
                        // time.
                        await viewModel.UpdateFailureStatus(selectedStatus.PickupDeliveryFailureStatusId, DateTime.Now);
                        while (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                        {
                            await Application.Current.MainPage.Navigation.PopModalAsync(animated: false);
                        }
                    }
                    catch (Exception ex)
                    {
                          await Shell.Current.DisplayAlert("Error in onCompleted", ex.ToString(), "OK");
                    }
                });

            await this.Navigation.PushModalAsync(confirmUpdate);
        }
    }

}
