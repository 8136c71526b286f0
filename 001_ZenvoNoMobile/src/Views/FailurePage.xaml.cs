/*
 * A modal page records a failure reason for a list of pickup/delivery records. When it appears, it
 * loads the failure statuses that fit the records. Tapping a status usually saves at once. For
 * failure type 4 it first shows a date picker, and the save button then saves with the chosen
 * date. SaveData submits every record in the list through HandleDeliveryFailure and removes the
 * records it returns. The page closes only when that call returns a non-null result.
 */
using ZenvoNo.Models;
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Classes;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FailurePage : ContentPage
    {
        /// <summary>
        /// Id of the last tapped status; zero means nothing chosen, and btnSave_Clicked then does
        /// nothing.
        /// </summary>
        private int SelectedFailureStatus;
        List<PickupDelivery> _pickupDeliveryList = new List<PickupDelivery>();
        /// <summary>
        /// Guard flags that drop repeat taps or clicks while an awaited save is still running; the
        /// finally blocks always reset them.
        /// </summary>
        private bool isFailureListItemTapped;
        private bool isbtnSaveClicked;

        public FailurePage(List<PickupDelivery> pickupDeliveryList)
        {
            InitializeComponent();

            _pickupDeliveryList = pickupDeliveryList;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            PickupDeliveryFailureStatusModel pickupDeliveryFailureStatusModel = new PickupDeliveryFailureStatusModel();
            var failureList = await pickupDeliveryFailureStatusModel.Get("");
            // Statuses with PickupDeliveryTypeId 0 are offered for any record; the others are
            // offered only when they match the type of the first record in the list.
            FailureList.ItemsSource = failureList.Where(x => x.PickupDeliveryTypeId == 0 || x.PickupDeliveryTypeId == _pickupDeliveryList.FirstOrDefault().PickupDeliveryTypeId);

        }

        private async void btnClose_Clicked(object sender, EventArgs e)
        {
            SharedClass.DoNotLoad = true;
            await Navigation.PopModalAsync();
        }

        private async void FailureList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isFailureListItemTapped)
            {
                return;
            }
            try
            {
                isFailureListItemTapped = true;

                if (e.Item != null)
                {
                    PickupDeliveryFailureStatus selectedFailure = (PickupDeliveryFailureStatus)e.Item;

                    SelectedFailureStatus = selectedFailure.PickupDeliveryFailureStatusId;
                    Loading.IsVisible = true;

                    // Type 4 needs a future date, so the picker's minimum is tomorrow and saving
                    // waits for btnSave_Clicked.
                    if(selectedFailure.PickupDeliveryFailureTypeId == 4)
                    {
                        ScheduleDate.MinimumDate = DateTime.Now.AddDays(1);
                        Loading.IsVisible = false;
                        ScanFrame.IsVisible = false;
                        ScheduleDateFrame.IsVisible = true;
                        ScheduleDate.Focus();

                    }
                    else
                    {
                        // Other failure types are saved with the current time as their date.
                        if (await SaveData(selectedFailure.PickupDeliveryFailureStatusId, DateTime.Now))
                        {
                            await Navigation.PopModalAsync();
                        }
                    }
                    Loading.IsVisible = false;


                }
            }
            finally
            {
                isFailureListItemTapped = false;
            }
        }

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            if (isbtnSaveClicked)
            {
                return;
            }
            try
            {
                isbtnSaveClicked = true;

                if (SelectedFailureStatus != 0)
                {
                    // ScheduleDate.Date is the picker's date at midnight, for example tomorrow at
                    // 00:00.
                    if (await SaveData(SelectedFailureStatus, ScheduleDate.Date))
                    {

                        await Navigation.PopModalAsync();
                    }
                }
            }
            finally
            {
                isbtnSaveClicked = false;
            }
        }

        private async Task<bool> SaveData(int pickupDeliveryFailureStatusId, DateTime ScheduleDate)
        {
            PickupDeliveryFailureStatusModel pickupDeliveryFailureStatusModel = new PickupDeliveryFailureStatusModel();
            await pickupDeliveryFailureStatusModel.Get(pickupDeliveryFailureStatusId);

            PickupDeliveryModel pickupDeliveryModel = new PickupDeliveryModel();
            var _selectedItemList = _pickupDeliveryList;

            // All records are sent together with one status and date; a null result counts as
            // failure.
            var updatedPickupDelivery = await pickupDeliveryModel.HandleDeliveryFailure(_selectedItemList, pickupDeliveryFailureStatusId, ScheduleDate);

            if (updatedPickupDelivery != null)
            {
                foreach (var item in updatedPickupDelivery)
                {
                    // Each record returned by the call is removed from the model's local items.
                    pickupDeliveryModel.RemoveItem(item);
                }

                return true;
            }
            // Returning false leaves the page open so the user can pick again.
            return false;
        }
    }
}
