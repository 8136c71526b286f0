/*
 * Lets the user pick a new delivery address and contact for one order and writes both back to that
 * order. On appearing, it loads the client's addresses and contacts and wraps each one in a
 * display item that holds its formatted text and the original record. It binds these items to two
 * pickers and preselects any entry whose text equals the string passed to the constructor. Save
 * needs a selection in both pickers, then fetches the order, sets the address, contact and
 * confirmed flag, and edits it. A successful save closes the modal.
 */
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZenvoNo.Mobile.Pages.Sorter;

public partial class ChangeAddressModal : ContentPage
{
    private readonly string _orderLabel;
    private readonly int _clientId;
    private readonly int _parentId;
    private readonly int _clientContactId;
    /// <summary>
    /// Matched by exact, case-sensitive comparison against the formatted address text, so
    /// preselection works only if the caller builds the string the same way.
    /// </summary>
    private readonly string _currentAddress;
    /// <summary>
    /// Compared the same way against the contact text, which has the form "name, mobile, email".
    /// </summary>
    private readonly string _clientContact;

    private List<AddressDisplayItem> _displayAddresses = new List<AddressDisplayItem>();
    private List<ContactDisplayItem> _displayContacts = new List<ContactDisplayItem>();

    public ChangeAddressModal(int orderId, string orderLabel, int clientId, string currentAddress, string clientContact )
    {
        InitializeComponent();
        _orderLabel = orderLabel;
        // The order id is kept here and later used as the order to update on save.
        _parentId = orderId;
        _clientId = clientId;
        _currentAddress = currentAddress;
        _clientContact = clientContact;
    }

    /// <summary>
    /// Runs on every appearance, so both lists are reloaded and the pickers are rebound each time
    /// the page is shown.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await LoadClientAddresses();
    }

    private async Task LoadClientAddresses()
    {
        try
        {
            Loading(true);

            var repo = new ClientAddressModel();
            List<ClientAddress> consigneeAddresses = await repo.GetFullDetails(_clientId);

            // Builds the picker text from four fields. For example, city "A", street "B", building
            // "3" and floor 2 give "A, B, 3, Floor 2".
            var items = consigneeAddresses.Select(a => new
            {
                ConsigneeAddressId = a.ClientAddressId,
                ConsigneeAddressName = $"{a.CityName}, {a.ClientAddressStreet}, {a.Building}, Floor {a.Floor}"
            }).ToList();

            if (consigneeAddresses != null && consigneeAddresses.Count > 0)
            {
                // Map to view model with Original preserved
                _displayAddresses = items.Select(x => new AddressDisplayItem
                {
                    FullAddress = x.ConsigneeAddressName,
                    Address = consigneeAddresses.First(a => a.ClientAddressId == x.ConsigneeAddressId)
                }).ToList();

                addressPicker.ItemsSource = _displayAddresses;          // IList or IEnumerable
                addressPicker.ItemDisplayBinding = new Binding("FullAddress");

                // Preselect current address
                var currentOption = _displayAddresses
                    .FirstOrDefault(x => x.FullAddress == _currentAddress);

                // With no text match, no address is selected, and Save shows the validation alert
                // until the user picks one.
                if (currentOption != null)
                {
                    addressPicker.SelectedItem = currentOption;
                    addressPicker.Title = currentOption.FullAddress; // show immediately
                }
                else
                {
                    addressPicker.Title = "Choose an Address";
                }
            }

            ClientContactModel clientContactModel = new ClientContactModel();
            List<ClientContact> clientContacts = await clientContactModel.Get("ClientId = " + _clientId.ToString());

            if (clientContacts != null && clientContacts.Count > 0)
            {
                // Map to view model with original object preserved
                _displayContacts = clientContacts.Select(c => new ContactDisplayItem
                {
                    FullContact = $"{c.ClientContactName}, {c.MobileNumber}, {c.Email}",
                    Contact = c,
                    _clientContactId = c.ClientContactId
                }).ToList();

                contactPicker.ItemsSource = _displayContacts;
                contactPicker.ItemDisplayBinding = new Binding("FullContact");

                // Preselect current contact
                var currentContact = _displayContacts
                    .FirstOrDefault(x => x.FullContact == _clientContact);

                // Same rule as for addresses: only an exact text match preselects a contact.
                if (currentContact != null)
                {
                    contactPicker.SelectedItem = currentContact;
                    contactPicker.Title = currentContact.FullContact;
                }
                else
                {
                    contactPicker.Title = "Choose a Contact";
                }
            }
            else
            {
                // In this branch the contact picker gets no items, so Save can never pass its
                // validation.
                contactPicker.Title = "No Contacts Available";
            }

        }
        catch (Exception ex)
        {
            // Any load error is shown to the user, and the finally block still re-enables the
            // address picker.
            await DisplayAlert("Error", ex.Message, "OK");
        }
        finally
        {
            Loading(false);
        }
    }

    /// <summary>
    /// Returns the JSON-serialized string "success" or "failed". It returns "failed" when the order
    /// is not found, its id is not positive, or no address is given.
    /// </summary>
    public async Task<string> ChangeConsigneeAddress(ClientAddress ClientAddress, int OrderId, ClientContact ClientContact, bool Confirmed = true)
    {
        ClientAddressModel clientAddressModel = new ClientAddressModel();
        OrderModel orderModel = new OrderModel();

        Order order = await orderModel.Get(OrderId);

        if (order != null && order.OrderId > 0)
        {
            if (ClientAddress != null)
            {
                order.ConsigneeAddressId = ClientAddress.ClientAddressId;
                order.ConsigneeContactId = ClientContact.ClientContactId;
                order.Confirmed = Confirmed;

                // A non-null result from Edit is treated as success.
                var result = await orderModel.Edit(order);

                // Serializing adds surrounding quotes, which is why the caller tests with Contains
                // instead of equality.
                return JsonConvert.SerializeObject(result != null ? "success" : "failed");
            }
            else
            {
                return JsonConvert.SerializeObject("failed");
            }
        }
        else
        {
            return JsonConvert.SerializeObject("failed");
        }
    }

    /// <summary>
    /// Only logs the choice; the selected item is read again when Save is clicked.
    /// </summary>
    private void addressPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (addressPicker.SelectedItem is AddressDisplayItem selected)
        {
            Console.WriteLine($"Selected: {selected.FullAddress}");
        }
    }
    private void contactPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (contactPicker.SelectedItem is ContactDisplayItem selected)
        {
            Console.WriteLine($"Selected contact: {selected.FullContact}");
        }
    }


    private async void OnSaveClicked(object sender, EventArgs e)
    {
        try
        {
            // Both pickers must hold a display item. A picker with no items or no selection fails
            // this check.
            if (addressPicker.SelectedItem is AddressDisplayItem selected
                && contactPicker.SelectedItem is ContactDisplayItem selectedContact)
            {
                var detailsValue = selected.FullAddress;

                var Changed = await ChangeConsigneeAddress(selected.Address, _parentId, selectedContact.Contact, true);
                if (Changed.Contains("success"))
                {
                    await DisplayAlert("Saved", "Address updated", "OK");
                    // The modal closes only after a successful update, so on failure the user
                    // stays on the page and can retry.
                    await Navigation.PopModalAsync();
                }
                else
                {
                    await DisplayAlert("Error", "Failed to update address/contact.", "OK");
                }
            }
            else
            {
                await DisplayAlert("Validation", "Please select both an address and a contact.", "OK");
                return;
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "OK");
        }
    }


    private async void CancelClicked(object sender, EventArgs e)
    {
        await Navigation.PopModalAsync();
    }

    /// <summary>
    /// Only the address picker is toggled while loading; the contact picker stays enabled.
    /// </summary>
    private void Loading(bool show)
    {
        addressPicker.IsEnabled = !show;
    }

    /// <summary>
    /// Pairs the text shown in the picker with the record it came from, so ItemDisplayBinding can
    /// use FullAddress while save uses Address.
    /// </summary>
    private class AddressDisplayItem
    {
        public string FullAddress { get; set; }
        public ClientAddress Address { get; set; } // original object
    }

    /// <summary>
    /// Plays the same role for contacts: FullContact is shown in the picker, and Contact is passed
    /// on save.
    /// </summary>
    private class ContactDisplayItem
    {
        public string FullContact { get; set; }
        public int _clientContactId { get; set; }

        public ClientContact Contact { get; set; } // original object
    }

}
