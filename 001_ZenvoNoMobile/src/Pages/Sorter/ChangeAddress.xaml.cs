/*
 * A scanning page that looks up an order by barcode and lets the user reassign the consignee's
 * address and contact on that order. Codes arrive either from the camera view or from text typed
 * or scanned into txtBarcode, and both paths end in GetOrderHistory. GetOrderHistory stores the
 * client, order, address and contact ids in fields, calls LoadClientData to fill the two pickers
 * from parallel lists, and preselects the order's current entries. Save, Edit and Add depend on
 * those fields, so they only work after a successful lookup, and each reloads the pickers and the
 * order afterwards. UI changes from async code are sent through MainThread helpers, and
 * _isHandlingResult keeps camera detections from overlapping.
 */
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Helpers;
using BarcodeScanning;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Microsoft.Maui.ApplicationModel;
using static System.Net.Mime.MediaTypeNames;

namespace ZenvoNo.Mobile.Pages.Sorter;

public partial class ChangeAddress : ContentPage
{
    private TaskCompletionSource<string> _taskCompletionSource = new TaskCompletionSource<string>();
    /// <summary>
    /// Kept in the same order as addressPicker's items, so a picker SelectedIndex is used directly
    /// as an index into this list; _clientContacts below works the same way for contactPicker.
    /// </summary>
    private List<ClientAddress> _clientAddresses = new();
    private List<ClientContact> _clientContacts = new();
    private bool _isScanning = false;
    /// <summary>
    /// Resolved only when the camera is off, so it stays null in camera mode and every call goes
    /// through ?.
    /// </summary>
    private readonly IForceKeyboardDismissalService _keyboardService;
    /// <summary>
    /// Set while one camera detection is being processed; further detections are dropped until it
    /// is cleared.
    /// </summary>
    private bool _isHandlingResult = false;
    private int _clientId;
    /// <summary>
    /// Holds order.ParentId from the last lookup; 0 means no order has been loaded, which
    /// OnSaveClicked rejects.
    /// </summary>
    private int _orderId;
    private int _addressId;
    private int _contactId;

    public ChangeAddress()
    {
        InitializeComponent();
        On<iOS>().SetUseSafeArea(true);
        // The camera container and camera both follow SharedClass.ScanByCamera; with it off, input
        // comes only from txtBarcode.
        CameraContainer.IsVisible = SharedClass.ScanByCamera;
        BarcodeView.CameraEnabled = SharedClass.ScanByCamera;
        BarcodeView.OnDetectionFinished += BarcodeView_OnDetectionFinished;

        if (!SharedClass.ScanByCamera)
        {
            _keyboardService = ServiceHelper.GetService<IForceKeyboardDismissalService>();
        }

        // The text is trimmed and the entry cleared before the lookup, so the next scan starts
        // from an empty field; blank input skips the lookup but still refocuses.
        txtBarcode.Completed += async (sender, e) =>
        {
            var entry = (Microsoft.Maui.Controls.Entry)sender;
            var value = entry.Text?.Trim();
            entry.Text = string.Empty;

            if (!SharedClass.ScanByCamera)
            {
                _keyboardService?.DismissKeyboard();
            }
            if (!string.IsNullOrWhiteSpace(value))
            {
                await GetOrderHistory(value);
            }
            RefocusBarcode();
        };
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Cleared on every appearance so a guard left set before a modal or navigation cannot
        // block the camera afterwards.
        _isHandlingResult = false;
        if (SharedClass.ScanByCamera)
        {
            BarcodeView.CameraEnabled = true;
        }
        else
        {
            // Focus is requested after a 100 ms delay on the main thread instead of directly in
            // OnAppearing.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(100);
                txtBarcode.Focus();
            });
        }
    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Camera is turned off while the page is hidden and turned back on in OnAppearing.
        BarcodeView.CameraEnabled = false;
    }
    private async void BarcodeView_OnDetectionFinished(object sender, OnDetectionFinishedEventArg e)
    {
        if (_isHandlingResult) return;
        _isHandlingResult = true;

        var barcodeResult = e.BarcodeResults?.FirstOrDefault();
        // A detection with no results releases the guard and re-enables the camera so scanning
        // continues.
        if (barcodeResult == null)
        {
            _isHandlingResult = false;
            BarcodeView.CameraEnabled = true;
            return;
        }

        var scannedCode = barcodeResult.RawValue;
        SharedClass.PlayBeep();

        try
        {
            await RunOnMainThreadAsync(() =>
            {
                txtBarcode.Text = scannedCode;
                Loading.IsVisible = true;
                info.IsVisible = false;
            });

            await GetOrderHistory(scannedCode);
        }
        catch (Exception ex)
        {
            await SafeAlert("Error", ex.Message, "OK");
        }
        finally
        {
            await RunOnMainThreadAsync(() =>
            {
                Loading.IsVisible = false;
                info.IsVisible = true;
                RefocusBarcode();
            });
            // The guard stays set for 1.2 seconds after handling, so the same barcode still in
            // front of the camera is not processed again at once.
            await Task.Delay(1200);
            await RunOnMainThreadAsync(() => _isHandlingResult = false);
        }
    }

    /// <summary>
    /// Wraps MainThread.InvokeOnMainThreadAsync so callers can await UI changes made from any
    /// thread.
    /// </summary>
    Task RunOnMainThreadAsync(Action action) => MainThread.InvokeOnMainThreadAsync(action);
    Task SafeAlert(string title, string message, string ok = "OK") =>
        MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await DisplayAlert(title, message, ok);
        });
    /// <summary>
    /// Returns true only when an order was found and the page was filled; the finally block hides
    /// Loading and refocuses the barcode entry on every path, including the early returns.
    /// </summary>
    private async Task<bool> GetOrderHistory(string scannedCode)
    {
        await RunOnMainThreadAsync(() => Loading.IsVisible = true);
        try
        {
            if (string.IsNullOrEmpty(scannedCode))
            {
                await RunOnMainThreadAsync(() => Loading.IsVisible = false);
                return false;
            }

            var orderInfo = await new OrderModel().GetOrderInfo(scannedCode, SharedClass.CurrentCompany.LocationId);
            if (orderInfo == null)
            {
                await SafeAlert("Not Found", "No order information found for this code.", "OK");
                await RunOnMainThreadAsync(() => Loading.IsVisible = false);
                return false;
            }

            var order = orderInfo.Order;
            var pickupDelivery = orderInfo.PickupDelivery;
            var consignee = orderInfo.Consignee;
            var clientAddress = orderInfo.ConsigneeAddress;
            var clientContact = orderInfo.ConsigneeContact;
            var employee = orderInfo.Employee;

            // consignee is read without a null check, while a missing address or contact becomes
            // id 0, which matches no list entry, so no preselection is made for it.
            _clientId = consignee.ClientId;
            _orderId = order.ParentId;
            _addressId = clientAddress?.ClientAddressId ?? 0;
            _contactId = clientContact?.ClientContactId ?? 0;
            await RunOnMainThreadAsync(() =>
            {
                lblLabelCode.Text = order.Label ?? "";
                lblConsigneeName.Text = consignee.ClientName ?? "";
                lblEmployeeName.Text = "Assigned to: " + (employee?.EmployeeName ?? "N/A");
            });

            // Must finish before the selection step below, because FindIndex searches the lists
            // this call replaces.
            await LoadClientData(_clientId);

            await RunOnMainThreadAsync(() =>
            {
                if (_clientAddresses.Count > 0)
                {
                    // The index found in the list is valid for the picker because LoadClientData
                    // builds the picker items from the list in the same order.
                    var selectedIndex = _clientAddresses.FindIndex(a => a.ClientAddressId == _addressId);
                    if (selectedIndex >= 0)
                    {
                        addressPicker.SelectedIndex = selectedIndex;
                    }
                }

                if (_clientContacts.Count > 0)
                {
                    var selectedIndex = _clientContacts.FindIndex(c => c.ClientContactId == _contactId);
                    if (selectedIndex >= 0)
                    {
                        contactPicker.SelectedIndex = selectedIndex;
                    }
                }

                SelectionStack.IsVisible = true;

                // A PickupDeliveryStatusId of 3 or 4 makes the order read-only: Edit, Add and Save
                // are hidden and both pickers disabled; any other status shows them.
                bool isReadOnly = pickupDelivery.PickupDeliveryStatusId == 3 || pickupDelivery.PickupDeliveryStatusId == 4;
                btnEdit.IsVisible = !isReadOnly;
                btnAdd.IsVisible = !isReadOnly;
                btnSave.IsVisible = !isReadOnly;
                addressPicker.IsEnabled = !isReadOnly;
                contactPicker.IsEnabled = !isReadOnly;
            });

            return true;
        }
        catch (Exception ex)
        {
            await SafeAlert("Error", ex.Message, "OK");
            return false;
        }
        finally
        {
            await RunOnMainThreadAsync(() => Loading.IsVisible = false);
            RefocusBarcode();
        }
    }
    /// <summary>
    /// Replaces both lists and both picker sources; on any failure it clears them all together, so
    /// picker indexes never point into stale lists.
    /// </summary>
    private async Task LoadClientData(int clientId)
    {
        try
        {
            var clientAddressModel = new ClientAddressModel();
            var clientContactModel = new ClientContactModel();
            _clientAddresses = await clientAddressModel.GetFullDetails(clientId);

            // The contact query is a filter string, for example "ClientId = 42" when clientId is
            // 42.
            _clientContacts = await clientContactModel.Get($"ClientId = {clientId}");

            await RunOnMainThreadAsync(() =>
            {
                // Each address is shown as "city, street, building, Floor n", with the Floor
                // prefix added even when Floor is empty.
                var addressOptions = _clientAddresses
                    .Select(a => $"{a.CityName}, {a.ClientAddressStreet}, {a.Building}, Floor {a.Floor}")
                    .ToList();
                addressPicker.ItemsSource = addressOptions;

                var contactOptions = _clientContacts
                    .Select(c => c.ClientContactName + " (" + c.MobileNumber + ")")
                    .ToList();
                contactPicker.ItemsSource = contactOptions;
            });
        }
        catch (Exception ex)
        {
            _clientAddresses = new();
            _clientContacts = new();
            await RunOnMainThreadAsync(() =>
            {
                addressPicker.ItemsSource = null;
                contactPicker.ItemsSource = null;
            });
            await SafeAlert("Error", "Failed to load client data: " + ex.Message, "OK");
        }
    }

    /// <summary>
    /// Requires a loaded order and a selection in both pickers, then sends the address change and
    /// the contact change as two separate order edits.
    /// </summary>
    private async void OnSaveClicked(object sender, EventArgs e)
    {
        if (_orderId == 0)
        {
            await DisplayAlert("Error", "Order not found.", "OK");
            return;
        }

        if (addressPicker.SelectedIndex < 0 || contactPicker.SelectedIndex < 0)
        {
            await DisplayAlert("Error", "Please select both an address and a contact.", "OK");
            return;
        }

        // Indexes into the lists rely on their order matching the picker items.
        var selectedAddress = _clientAddresses[addressPicker.SelectedIndex];
        var selectedContact = _clientContacts[contactPicker.SelectedIndex];

        Loading.IsVisible = true;
        var addressResult = await ChangeConsigneeAddress(selectedAddress, _orderId, true);
        var contactResult = await ChangeConsigneeContact(selectedContact, _orderId, true);
        Loading.IsVisible = false;

        // The helpers return JSON-serialized strings, so "success" arrives as "\"success\"" and
        // Contains still matches it, while "\"failed\"" does not; both must succeed for the
        // success message.
        if (addressResult.Contains("success") && contactResult.Contains("success"))
        {
            await DisplayAlert("Success", "Address and Contact updated successfully.", "OK");
        }
        else
        {
            await DisplayAlert("Error", "Failed to update address or contact.", "OK");
        }

        // Reloads the client lists and re-runs the lookup with the label shown on screen, so the
        // pickers reflect the saved values.
        await LoadClientData(_clientId);
        await GetOrderHistory(lblLabelCode.Text);
        RefocusBarcode();
    }
    /// <summary>
    /// Fetches the order by id, sets ConsigneeAddressId and Confirmed, and reports "success" when
    /// Edit returns non-null; a missing order, a non-positive OrderId, a null address or any
    /// exception yields "failed", and an exception is also shown in an alert.
    /// </summary>
    private async Task<string> ChangeConsigneeAddress(ClientAddress clientAddress, int orderId, bool confirmed = true)
    {
        try
        {
            var orderModel = new OrderModel();
            var order = await orderModel.Get(orderId);

            if (order != null && order.OrderId > 0 && clientAddress != null)
            {
                order.ConsigneeAddressId = clientAddress.ClientAddressId;
                order.Confirmed = confirmed;

                return await orderModel.Edit(order) != null
                    ? Newtonsoft.Json.JsonConvert.SerializeObject("success")
                    : Newtonsoft.Json.JsonConvert.SerializeObject("failed");
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject("failed");
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "OK");
            return Newtonsoft.Json.JsonConvert.SerializeObject("failed");
        }
    }
    /// <summary>
    /// Loads the order again on its own and changes only ConsigneeContactId and Confirmed, with the
    /// same success and failure results as ChangeConsigneeAddress.
    /// </summary>
    private async Task<string> ChangeConsigneeContact(ClientContact clientContact, int orderId, bool confirmed = true)
    {
        try
        {
            var orderModel = new OrderModel();
            var order = await orderModel.Get(orderId);

            if (order != null && order.OrderId > 0 && clientContact != null)
            {
                order.ConsigneeContactId = clientContact.ClientContactId;
                order.Confirmed = confirmed;

                return await orderModel.Edit(order) != null
                    ? Newtonsoft.Json.JsonConvert.SerializeObject("success")
                    : Newtonsoft.Json.JsonConvert.SerializeObject("failed");
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject("failed");
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "OK");
            return Newtonsoft.Json.JsonConvert.SerializeObject("failed");
        }
    }
    private void AddressPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        RefocusBarcode();
    }

    private void ContactPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        RefocusBarcode();
    }
    /// <summary>
    /// Focus is dropped and then set again on the main thread so the barcode entry takes input even
    /// when it already had focus; the keyboard service then hides the soft keyboard, which does
    /// nothing in camera mode.
    /// </summary>
    private void RefocusBarcode()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            txtBarcode.Unfocus();
            txtBarcode.Focus();
            _keyboardService?.DismissKeyboard();
        });
    }
    /// <summary>
    /// Passes the ids of the current picker selections, or 0 for a picker with nothing selected, to
    /// the edit modal.
    /// </summary>
    private async void OnEditAddressClicked(object sender, EventArgs e)
    {
        if (_clientId == 0)
        {
            await DisplayAlert("Error", "Client ID not found.", "OK");
            return;
        }
        var selectedAddress = addressPicker.SelectedIndex >= 0 ? _clientAddresses[addressPicker.SelectedIndex] : null;
        var selectedContact = contactPicker.SelectedIndex >= 0 ? _clientContacts[contactPicker.SelectedIndex] : null;
        var modal = new EditAddressModal(_clientId, selectedAddress?.ClientAddressId ?? 0, selectedContact?.ClientContactId ?? 0);
        // When the modal closes, the client lists and the order view are reloaded so changes made
        // in the modal appear in the pickers.
        modal.Disappearing += async (s, args) => { await LoadClientData(_clientId); await GetOrderHistory(lblLabelCode.Text); };
        await Navigation.PushModalAsync(modal);
    }

    private async void OnAddAddressClicked(object sender, EventArgs e)
    {
        if (_clientId == 0)
        {
            await DisplayAlert("Error", "Client ID not found.", "OK");
            return;
        }
        // Only the client id is passed; the new address shows up through the reload in the
        // Disappearing handler.
        var modal = new AddAddressModal(_clientId);
        modal.Disappearing += async (s, args) => { await LoadClientData(_clientId); await GetOrderHistory(lblLabelCode.Text); };
        await Navigation.PushModalAsync(modal);
    }
}
