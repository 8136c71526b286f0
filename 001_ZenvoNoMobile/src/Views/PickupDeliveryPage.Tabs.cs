/*
 * Switches the pickup/delivery page between status tabs and handles the actions on each task card.
 * Each Fill method restyles the three top tab buttons and sets SelectedTab. It resets the shared
 * pickupDeliveryModel filter (Last, StatusId, page 1, ShipperId 0), reloads items for
 * SharedClass.SelectedDate through ExecuteLoadItemsCommand, then updates the counts, the title and
 * which bulk-action buttons are shown. FillData re-runs whichever Fill matches SelectedTab and
 * then refreshes all counts; the day and week taps change SelectedDate before calling it. Task
 * buttons take their PickupDelivery from the button's BindingContext and either change its status
 * through the model or open the scan, failure, map, dialer or chat screens.
 */
using Microsoft.Maui.Controls.Internals;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZXing.Net.Mobile.Forms;

namespace ZenvoNo.Mobile.Views
{
	public partial class PickupDeliveryPage : ContentPage
	{
		/// <summary>
		/// Loads tasks with StatusId 7. The Pickup-all, DropOff-all and Failed-all bulk buttons are
		/// shown only when at least one row comes back.
		/// </summary>
		private async void FillOnMyWay()
		{
			// Highlights the OnMyWay tab by inverting its colours (Primary background, white text
			// and icon) and resetting New and Jobs to white with Primary text.
			InternalMenu.IsVisible = false;
			btnNew.BackgroundColor = Colors.White;
			btnNew.TextColor = (Color)App.Current.Resources["Primary"];
			iconNew.Color = (Color)App.Current.Resources["Primary"];
			btnJobs.BackgroundColor = Colors.White;
			btnJobs.TextColor = (Color)App.Current.Resources["Primary"];
			iconJobs.Color = (Color)App.Current.Resources["Primary"];
			btnOnMyWay.BackgroundColor = (Color)App.Current.Resources["Primary"];
			btnOnMyWay.TextColor = Colors.White;
			iconOnMyWay.Color = Colors.White;
			// Among the Fill methods here, only this one hides the WeekDays strip.
			WeekDays.IsVisible = false;
			SelectedTab = "OnMyWay";
			// Clearing Last and returning to page 1 makes the reload start from the first page
			// rather than continuing the previous tab's paging.
			pickupDeliveryModel.Last = "";
			pickupDeliveryModel.StatusId = 7;
			pickupDeliveryModel.Pagination.page = 1;
			pickupDeliveryModel.ShipperId = 0;
			ExcuteParameter excuteParameter = new ExcuteParameter();
			excuteParameter.Type = "Reload";
			excuteParameter.Date = SharedClass.SelectedDate;
			// The rest of the method runs only after this await, so the title and buttons use the
			// freshly loaded TotalRows.
			await pickupDeliveryModel.ExecuteLoadItemsCommand(excuteParameter);
			UpdateCountAll();
			lblTitle.Text = "On My Way: " + pickupDeliveryModel.TotalRows.ToString();
			// With zero rows every bulk button is hidden, so no bulk action is offered on an empty
			// list.
			if (pickupDeliveryModel.TotalRows == 0)
			{
				btnAcceptAllTasks.IsVisible = false;
				btnRejectAllTasks.IsVisible = false;
				btnOnMyWayAllTasks.IsVisible = false;
				btnPickupAll.IsVisible = false;
				btnDropOffAll.IsVisible = false;
				btnFailedAllTasks.IsVisible = false;
			}
			else
			{
				btnAcceptAllTasks.IsVisible = false;
				btnRejectAllTasks.IsVisible = false;
				btnOnMyWayAllTasks.IsVisible = false;
				btnPickupAll.IsVisible = true;
				btnDropOffAll.IsVisible = true;
				btnFailedAllTasks.IsVisible = true;
			}
		}
		/// <summary>
		/// Loads tasks with StatusId 5 (the status the reject button assigns). When rows exist,
		/// only the Accept-all bulk button is shown.
		/// </summary>
		private async void FillRejected()
		{
			SelectedTab = "Rejected";
			InternalMenu.IsVisible = false;
			btnNew.BackgroundColor = Colors.White;
			btnNew.TextColor = (Color)App.Current.Resources["Primary"];
			iconNew.Color = (Color)App.Current.Resources["Primary"];
			btnJobs.BackgroundColor = Colors.White;
			btnJobs.TextColor = (Color)App.Current.Resources["Primary"];
			iconJobs.Color = (Color)App.Current.Resources["Primary"];
			btnOnMyWay.BackgroundColor = Colors.White;
			btnOnMyWay.TextColor = (Color)App.Current.Resources["Primary"];
			iconOnMyWay.Color = (Color)App.Current.Resources["Primary"];
			pickupDeliveryModel.Last = "";
			pickupDeliveryModel.StatusId = 5;
			pickupDeliveryModel.Pagination.page = 1;
			pickupDeliveryModel.ShipperId = 0;
			ExcuteParameter excuteParameter = new ExcuteParameter();
			excuteParameter.Type = "Reload";
			excuteParameter.Date = SharedClass.SelectedDate;
			await pickupDeliveryModel.ExecuteLoadItemsCommand(excuteParameter);
			UpdateCountAll();
			lblTitle.Text = "Rejected: " + pickupDeliveryModel.TotalRows.ToString();
			if (pickupDeliveryModel.TotalRows == 0)
			{
				btnAcceptAllTasks.IsVisible = false;
				btnRejectAllTasks.IsVisible = false;
				btnOnMyWayAllTasks.IsVisible = false;
				btnPickupAll.IsVisible = false;
				btnDropOffAll.IsVisible = false;
				btnFailedAllTasks.IsVisible = false;
			}
			else
			{
				btnAcceptAllTasks.IsVisible = true;
				btnRejectAllTasks.IsVisible = false;
				btnOnMyWayAllTasks.IsVisible = false;
				btnPickupAll.IsVisible = false;
				btnDropOffAll.IsVisible = false;
				btnFailedAllTasks.IsVisible = false;
			}
		}
		/// <summary>
		/// Loads tasks with StatusId 4. Every bulk button is hidden before the load, whatever the
		/// row count.
		/// </summary>
		private async void FillDone()
		{
			SelectedTab = "Done";
			InternalMenu.IsVisible = false;
			btnAcceptAllTasks.IsVisible = false;
			btnRejectAllTasks.IsVisible = false;
			btnOnMyWayAllTasks.IsVisible = false;
			btnPickupAll.IsVisible = false;
			btnDropOffAll.IsVisible = false;
			btnFailedAllTasks.IsVisible = false;
			btnNew.BackgroundColor = Colors.White;
			btnNew.TextColor = (Color)App.Current.Resources["Primary"];
			iconNew.Color = (Color)App.Current.Resources["Primary"];
			btnJobs.BackgroundColor = Colors.White;
			btnJobs.TextColor = (Color)App.Current.Resources["Primary"];
			iconJobs.Color = (Color)App.Current.Resources["Primary"];
			btnOnMyWay.BackgroundColor = Colors.White;
			btnOnMyWay.TextColor = (Color)App.Current.Resources["Primary"];
			iconOnMyWay.Color = (Color)App.Current.Resources["Primary"];
			pickupDeliveryModel.Last = "";
			pickupDeliveryModel.StatusId = 4;
			pickupDeliveryModel.Pagination.page = 1;
			pickupDeliveryModel.ShipperId = 0;
			ExcuteParameter excuteParameter = new ExcuteParameter();
			excuteParameter.Type = "Reload";
			excuteParameter.Date = SharedClass.SelectedDate;
			await pickupDeliveryModel.ExecuteLoadItemsCommand(excuteParameter);
			UpdateCountAll();
			lblTitle.Text = "Done: " + pickupDeliveryModel.TotalRows.ToString();
		}
		/// <summary>
		/// Loads tasks with StatusId 6, with every bulk button hidden.
		/// </summary>
		private async void FillFailed()
		{
			SelectedTab = "Failed";
			btnAcceptAllTasks.IsVisible = false;
			btnRejectAllTasks.IsVisible = false;
			btnOnMyWayAllTasks.IsVisible = false;
			btnPickupAll.IsVisible = false;
			btnDropOffAll.IsVisible = false;
			btnFailedAllTasks.IsVisible = false;
			InternalMenu.IsVisible = false;
			btnNew.BackgroundColor = Colors.White;
			btnNew.TextColor = (Color)App.Current.Resources["Primary"];
			iconNew.Color = (Color)App.Current.Resources["Primary"];
			btnJobs.BackgroundColor = Colors.White;
			btnJobs.TextColor = (Color)App.Current.Resources["Primary"];
			iconJobs.Color = (Color)App.Current.Resources["Primary"];
			btnOnMyWay.BackgroundColor = Colors.White;
			btnOnMyWay.TextColor = (Color)App.Current.Resources["Primary"];
			iconOnMyWay.Color = (Color)App.Current.Resources["Primary"];
			pickupDeliveryModel.Last = "";
			pickupDeliveryModel.StatusId = 6;
			pickupDeliveryModel.Pagination.page = 1;
			pickupDeliveryModel.ShipperId = 0;
			ExcuteParameter excuteParameter = new ExcuteParameter();
			excuteParameter.Type = "Reload";
			excuteParameter.Date = SharedClass.SelectedDate;
			await pickupDeliveryModel.ExecuteLoadItemsCommand(excuteParameter);
			UpdateCountAll();
			lblTitle.Text = "Failed: " + pickupDeliveryModel.TotalRows.ToString();
		}
		/// <summary>
		/// Loads tasks with StatusId 3. When rows exist, only the DropOff-all bulk button is shown.
		/// </summary>
		private async void FillCollected()
		{
			SelectedTab = "Collected";
			InternalMenu.IsVisible = false;
			btnNew.BackgroundColor = Colors.White;
			btnNew.TextColor = (Color)App.Current.Resources["Primary"];
			iconNew.Color = (Color)App.Current.Resources["Primary"];
			btnJobs.BackgroundColor = Colors.White;
			btnJobs.TextColor = (Color)App.Current.Resources["Primary"];
			iconJobs.Color = (Color)App.Current.Resources["Primary"];
			btnOnMyWay.BackgroundColor = Colors.White;
			btnOnMyWay.TextColor = (Color)App.Current.Resources["Primary"];
			iconOnMyWay.Color = (Color)App.Current.Resources["Primary"];
			pickupDeliveryModel.Last = "";
			pickupDeliveryModel.StatusId = 3;
			pickupDeliveryModel.Pagination.page = 1;
			pickupDeliveryModel.ShipperId = 0;
			ExcuteParameter excuteParameter = new ExcuteParameter();
			excuteParameter.Type = "Reload";
			excuteParameter.Date = SharedClass.SelectedDate;
			await pickupDeliveryModel.ExecuteLoadItemsCommand(excuteParameter);
			UpdateCountAll();
			lblTitle.Text = "Collected: " + pickupDeliveryModel.TotalRows.ToString();
			if (pickupDeliveryModel.TotalRows == 0)
			{
				btnAcceptAllTasks.IsVisible = false;
				btnRejectAllTasks.IsVisible = false;
				btnOnMyWayAllTasks.IsVisible = false;
				btnPickupAll.IsVisible = false;
				btnDropOffAll.IsVisible = false;
				btnFailedAllTasks.IsVisible = false;
			}
			else
			{
				btnAcceptAllTasks.IsVisible = false;
				btnRejectAllTasks.IsVisible = false;
				btnOnMyWayAllTasks.IsVisible = false;
				btnPickupAll.IsVisible = false;
				btnDropOffAll.IsVisible = true;
				btnFailedAllTasks.IsVisible = false;
			}
		}
		/// <summary>
		/// Uses the same StatusId 4 as FillDone but sends Type "COD", and titles the page with a
		/// money total instead of a row count.
		/// </summary>
		private async void FillCOD()
		{
			SelectedTab = "COD";
			btnAcceptAllTasks.IsVisible = false;
			btnRejectAllTasks.IsVisible = false;
			btnOnMyWayAllTasks.IsVisible = false;
			btnPickupAll.IsVisible = false;
			btnDropOffAll.IsVisible = false;
			btnFailedAllTasks.IsVisible = false;
			InternalMenu.IsVisible = false;
			btnNew.BackgroundColor = Colors.White;
			btnNew.TextColor = (Color)App.Current.Resources["Primary"];
			iconNew.Color = (Color)App.Current.Resources["Primary"];
			btnJobs.BackgroundColor = Colors.White;
			btnJobs.TextColor = (Color)App.Current.Resources["Primary"];
			iconJobs.Color = (Color)App.Current.Resources["Primary"];
			btnOnMyWay.BackgroundColor = Colors.White;
			btnOnMyWay.TextColor = (Color)App.Current.Resources["Primary"];
			iconOnMyWay.Color = (Color)App.Current.Resources["Primary"];
			pickupDeliveryModel.Last = "";
			pickupDeliveryModel.StatusId = 4;
			pickupDeliveryModel.Pagination.page = 1;
			pickupDeliveryModel.ShipperId = 0;
			ExcuteParameter excuteParameter = new ExcuteParameter();
			excuteParameter.Type = "COD";
			excuteParameter.Date = SharedClass.SelectedDate;
			await pickupDeliveryModel.ExecuteLoadItemsCommand(excuteParameter);
			// The "n2" format adds group separators and two decimals, e.g. 1234.5 becomes
			// "1,234.50" under an English culture. Unlike the other Fill methods, the title is set
			// before UpdateCountAll.
			lblTitle.Text = "Total COD Amount: " + pickupDeliveryModel.TotalCODAmount.ToString("n2");
			UpdateCountAll();
		}
		/// <summary>
		/// The tapped day's Frame carries its date in ClassId, which Convert.ToDateTime parses. An
		/// unparsable ClassId throws here, before SelectedDate changes.
		/// </summary>
		private void btnWeekday_Tapped(object sender, EventArgs e)
		{
			Loading.IsVisible = true;
			SharedClass.SelectedDate = Convert.ToDateTime(((Frame)sender).ClassId);
			// Passes true here, whereas the week-arrow handlers pass false.
			FillWeekdays(SharedClass.SelectedDate, true);
			// FillData is async void, so it returns at its first await. The next line therefore
			// hides Loading before the data arrives; FillData hides it again when it finishes.
			FillData();
			Loading.IsVisible = false;
		}
		/// <summary>
		/// Reloads the current tab for the current date, then fetches fresh totals for every tab.
		/// </summary>
		private async void FillData()
		{
			Loading.IsVisible = true;
			// Any SelectedTab value not matched below skips the reload, and only the counts are
			// refreshed.
			if (SelectedTab == "Jobs")
			{
				// These Fill calls are not awaited. Each returns at its own await, so the
				// GetCountAll call below can run while the tab's items are still loading.
				FillJobs();
			}
			else if (SelectedTab == "OnMyWay")
			{
				FillOnMyWay();
			}
			else if (SelectedTab == "Done")
			{
				FillDone();
			}
			else if (SelectedTab == "Rejected")
			{
				FillRejected();
			}
			else if (SelectedTab == "Failed")
			{
				FillFailed();
			}
			else if (SelectedTab == "Collected")
			{
				FillCollected();
			}
			else if (SelectedTab == "COD")
			{
				FillCOD();
			}
			// An empty Type asks GetCountAll for the plain per-status counts of the selected date.
			ExcuteParameter excuteParameter = new ExcuteParameter();
			excuteParameter.Type = "";
			excuteParameter.Date = SharedClass.SelectedDate;
			await pickupDeliveryModel.GetCountAll(excuteParameter);
			UpdateCountAll();
			Loading.IsVisible = false;
		}
		/// <summary>
		/// Moves the selected date back exactly one week. For example, a Wednesday the 10th becomes
		/// Wednesday the 3rd, keeping the same weekday selected.
		/// </summary>
		private void PreviousWeek_Tapped(object sender, EventArgs e)
		{
			Loading.IsVisible = true;
			SharedClass.SelectedDate = SharedClass.SelectedDate.AddDays(-7);
			FillWeekdays(SharedClass.SelectedDate, false);
			FillData();
			Loading.IsVisible = false;
		}
		/// <summary>
		/// Moves the selected date forward one week and reloads, mirroring PreviousWeek_Tapped.
		/// </summary>
		private void NextWeek_Tapped(object sender, EventArgs e)
		{
			Loading.IsVisible = true;
			SharedClass.SelectedDate = SharedClass.SelectedDate.AddDays(7);
			FillWeekdays(SharedClass.SelectedDate, false);
			FillData();
			Loading.IsVisible = false;
		}
		/// <summary>
		/// FillNew runs asynchronously, so Loading is hidden as soon as it reaches its first await
		/// rather than when it finishes.
		/// </summary>
		private void btnNew_Clicked(object sender, EventArgs e)
		{
			Loading.IsVisible = true;
			FillNew();
			Loading.IsVisible = false;
		}
		private void btnJobs_Clicked(object sender, EventArgs e)
		{
			Loading.IsVisible = true;
			FillJobs();
			Loading.IsVisible = false;
		}
		private void btnOnMyWay_Clicked(object sender, EventArgs e)
		{
			Loading.IsVisible = true;
			FillOnMyWay();
			Loading.IsVisible = false;
		}
		/// <summary>
		/// Toggles the overflow menu: opening pops it in with an animation, closing fades it out.
		/// </summary>
		private async void btnMore_Clicked(object sender, EventArgs e)
		{
			if (!InternalMenu.IsVisible)
			{
				// The menu must be visible before the animations start, or they would run on a
				// hidden element.
				InternalMenu.IsVisible = !InternalMenu.IsVisible;
				// Anchoring at (0,0) makes the scale animation grow from the menu's top-left
				// corner instead of its centre.
				InternalMenu.AnchorX = 0.0;
				InternalMenu.AnchorY = 0.0;
				// Scales from half size to full size while a second animation fades opacity from
				// 0.2 to 1. Both run for 250 ms on InternalMenu.
				Animation animation = new Animation(delegate (double f)
				{
					InternalMenu.Scale = f;
				}, 0.5, 1.0, Easing.SinInOut, null);
				Animation animation2 = new Animation(delegate (double f)
				{
					InternalMenu.Opacity = f;
				}, 0.2, 1.0, Easing.SinInOut, null);
				// The two animations have different names, so they run together rather than one
				// replacing the other.
				animation.Commit(InternalMenu, "popupScaleAnimation", 250u, 250u, null, null, null);
				animation2.Commit(InternalMenu, "popupFadeAnimation", 250u, 250u, null, null, null);
			}
			else
			{
				// Waits for the 200 ms fade to finish before hiding, so the menu does not vanish
				// mid-fade. The fade leaves Opacity at 0, which the opening animation resets by
				// starting from 0.2.
				Task t = await Task.WhenAny(InternalMenu.FadeTo(0.0, 200u, Easing.SinInOut));
				InternalMenu.IsVisible = !InternalMenu.IsVisible;
			}
		}
		private void btnDone_Clicked(object sender, EventArgs e)
		{
			Loading.IsVisible = true;
			FillDone();
			Loading.IsVisible = false;
		}
		private void btnCollected_Clicked(object sender, EventArgs e)
		{
			Loading.IsVisible = true;
			FillCollected();
			Loading.IsVisible = false;
		}
		private void btnRejected_Clicked(object sender, EventArgs e)
		{
			Loading.IsVisible = true;
			FillRejected();
			Loading.IsVisible = false;
		}
		private void btnFailed_Clicked(object sender, EventArgs e)
		{
			Loading.IsVisible = true;
			FillFailed();
			Loading.IsVisible = false;
		}
		/// <summary>
		/// Accepts one task: re-fetches it by PickupDeliveryId, sets status 2 and saves it with
		/// Edit.
		/// </summary>
		private async void btnAcceptTask_Clicked(object sender, EventArgs e)
		{
			Loading.IsVisible = true;
			PickupDelivery item = (PickupDelivery)((Button)sender).BindingContext;
			// Editing the fetched copy rather than the bound item keeps the card's own object
			// unchanged until the save succeeds.
			PickupDelivery pickupDelivery = await pickupDeliveryModel.Get(item.PickupDeliveryId);
			pickupDelivery.PickupDeliveryStatusId = 2;
			pickupDelivery = await pickupDeliveryModel.Edit(pickupDelivery);
			// The card is removed from the list only when Edit returns a result. The counts are
			// refreshed either way.
			if (pickupDelivery != null)
			{
				pickupDeliveryModel.RemoveItem(item);
			}
			ExcuteParameter excuteParameter = new ExcuteParameter();
			excuteParameter.Type = "";
			excuteParameter.Date = SharedClass.SelectedDate;
			await pickupDeliveryModel.GetCountAll(excuteParameter);
			UpdateCountAll();
			Loading.IsVisible = false;
		}
		/// <summary>
		/// Rejects one task by saving status 5, the same status the Rejected tab lists. It then
		/// removes the card and refreshes the counts like btnAcceptTask_Clicked.
		/// </summary>
		private async void btnRejectTask_Clicked(object sender, EventArgs e)
		{
			Loading.IsVisible = true;
			PickupDelivery item = (PickupDelivery)((Button)sender).BindingContext;
			PickupDelivery pickupDelivery = await pickupDeliveryModel.Get(item.PickupDeliveryId);
			pickupDelivery.PickupDeliveryStatusId = 5;
			pickupDelivery = await pickupDeliveryModel.Edit(pickupDelivery);
			if (pickupDelivery != null)
			{
				pickupDeliveryModel.RemoveItem(item);
			}
			ExcuteParameter excuteParameter = new ExcuteParameter();
			excuteParameter.Type = "";
			excuteParameter.Date = SharedClass.SelectedDate;
			await pickupDeliveryModel.GetCountAll(excuteParameter);
			UpdateCountAll();
			Loading.IsVisible = false;
		}
		/// <summary>
		/// Prepares shared state for ScanPage and opens it modally.
		/// </summary>
		private async void btnScanTask_Clicked(object sender, EventArgs e)
		{
			// Clearing ScannedCode first prevents a code from an earlier scan from being taken as
			// this one's result.
			SharedClass.ScannedCode = "";
			// Keeps the task in SelectedPickupDeliveryTemp so it is still available once scanning
			// returns to this page.
			SelectedPickupDeliveryTemp = (PickupDelivery)((Button)sender).BindingContext;
			// Type 1 maps to the "Pickup" action and type 2 to "DropOff". Any other type leaves
			// ScannedAction at whatever value it held before.
			if (SelectedPickupDeliveryTemp.PickupDeliveryTypeId == 1)
			{
				SharedClass.ScannedAction = "Pickup";
			}
			else if (SelectedPickupDeliveryTemp.PickupDeliveryTypeId == 2)
			{
				SharedClass.ScannedAction = "DropOff";
			}
			await base.Navigation.PushModalAsync(new ScanPage());
		}
		/// <summary>
		/// Wraps the single task in a one-item list, the form FailurePage's constructor takes.
		/// </summary>
		private async void btnFailedTask_Clicked(object sender, EventArgs e)
		{
			PickupDelivery newItem = (PickupDelivery)((Button)sender).BindingContext;
			List<PickupDelivery> newItemsList = new List<PickupDelivery>();
			newItemsList.Add(newItem);
			await base.Navigation.PushModalAsync(new FailurePage(newItemsList));
		}
		/// <summary>
		/// Opens a map to the task's destination and then reloads the current tab.
		/// </summary>
		private async void btnGeoLocation_Clicked(object sender, EventArgs e)
		{
			Loading.IsVisible = true;
			SharedClass.DoNotLoad = true;
			PickupDelivery newItem = (PickupDelivery)((Button)sender).BindingContext;
			MapPage newPage = new MapPage();
			newPage.PickupDelivery = newItem;
			// Pickups (type 1) go to the shipper's address and deliveries (type 2) to the
			// consignee's. For example, city "A", street "B" and building "C" give "A, B, C".
			if (newItem.PickupDeliveryTypeId == 1)
			{
				newPage.DestinationAddress = newItem.ShipperAddressCity + ", " + newItem.ShipperAddressStreet + ", " + newItem.ShipperAddressBuilding;
				newPage.DestinationName = newItem.ShipperName + ": " + newItem.ShipperContactName;
			}
			else if (newItem.PickupDeliveryTypeId == 2)
			{
				newPage.DestinationAddress = newItem.ConsigneeAddressCity + ", " + newItem.ConsigneeAddressStreet + ", " + newItem.ConsigneeAddressBuilding;
				newPage.DestinationName = newItem.ConsigneeName + ": " + newItem.ConsigneeContactName;
			}
			// PushModalAsync completes once the map page is shown, not when it closes. So Loading
			// is hidden and FillData runs right after the map opens.
			await base.Navigation.PushModalAsync(newPage);
			Loading.IsVisible = false;
			FillData();
		}
		/// <summary>
		/// The phone number comes from the button's ClassId. Every exception is caught and ignored,
		/// so an empty number or a device without a dialer simply does nothing.
		/// </summary>
		private void btnCall_Clicked(object sender, EventArgs e)
		{
			try
			{
				PhoneDialer.Open(((Button)sender).ClassId);
			}
			catch (ArgumentNullException)
			{
			}
			catch (FeatureNotSupportedException)
			{
			}
			catch (Exception)
			{
			}
		}
		[Obsolete]
		private void btnChat_Clicked(object sender, EventArgs e)
		{
			try
			{
				Device.OpenUri(new Uri("whatsapp://send?phone=" + ((Button)sender).ClassId));
			}
			catch (ArgumentNullException)
			{
			}
		}
	}
}
