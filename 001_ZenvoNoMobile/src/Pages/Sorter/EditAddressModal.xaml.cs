/*
 * Loads one client address and one contact by id, shows them in editable entries, lets the user
 * pick a city from a debounced search dropdown, and saves the edits back. OnAppearing starts
 * LoadAddressDetails, which fills the address, city and contact fields that OnSaveClicked later
 * changes and passes to Edit. A city can be picked through SelectCityCommand or CityTapped. Both
 * set _isSelectingCity while they change the entry text, so citySearchEntry_TextChanged does not
 * start a new search.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoNo.Mobile.Pages.Sorter
{
    public partial class EditAddressModal : ContentPage
    {
        /// <summary>
        /// The address id is matched against the client's address list, and the contact id is used
        /// to query for a single contact.
        /// </summary>
        private readonly int _clientId;
        private readonly int _addressId;
        private readonly int _contactId;

        /// <summary>
        /// Stays null when the client has no address with _addressId, and OnSaveClicked then does
        /// nothing.
        /// </summary>
        private ClientAddress _currentAddress;
        private ClientContact _currentContact;
        /// <summary>
        /// Its CityId is written to the address on save, and a null value blocks saving.
        /// </summary>
        private City _selectedCity;

        public System.Windows.Input.ICommand SelectCityCommand { get; private set; }

        /// <summary>
        /// Set while a city pick changes the entry text, so the TextChanged handler skips that
        /// change.
        /// </summary>
        private bool _isSelectingCity = false;
        /// <summary>
        /// Holds the pending debounce delay, and each keystroke cancels the previous one.
        /// </summary>
        private CancellationTokenSource _searchCts;

        public EditAddressModal(int clientId, int addressId, int contactId)
        {
            InitializeComponent();
            _clientId = clientId;
            _addressId = addressId;
            _contactId = contactId;

            SelectCityCommand = new Command<City>(async city =>
            {
                _isSelectingCity = true;
                _selectedCity = city;
                // Because _isSelectingCity is true here, this text change does not start a search.
                citySearchEntry.Text = city.CityName; // set text only
                ((Microsoft.Maui.Controls.VisualElement)cityDropdown).IsVisible = false;
                await MainThread.InvokeOnMainThreadAsync(() => {
                    ((Microsoft.Maui.Controls.VisualElement)cityDropdownFrame).IsVisible = false;
                });
                _isSelectingCity = false;
            });

            // Set binding context
            BindingContext = this;
        }

        /// <summary>
        /// Runs on every appearance, so the entries are reloaded each time and any unsaved typing
        /// is replaced.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await LoadAddressDetails();
        }

        private async System.Threading.Tasks.Task LoadAddressDetails()
        {
            try
            {
                Loading(true);
                var addressModel = new ClientAddressModel();
                var client = await addressModel.GetFullDetails(_clientId);
                // Returns null when no address matches, and the address and city entries then stay
                // as they were.
                _currentAddress = client.FirstOrDefault(a => a.ClientAddressId == _addressId);

                if (_currentAddress != null)
                {
                    // Populate address fields
                    streetEntry.Text = _currentAddress.ClientAddressStreet;
                    buildingEntry.Text = _currentAddress.Building;
                    // A null Floor gives null text, so the entry shows empty.
                    floorEntry.Text = _currentAddress.Floor?.ToString();

                    // Fetch city name
                    var cityModel = new CityModel();
                    var cities = await cityModel.Get($"CityId = {_currentAddress.CityId}");
                    _selectedCity = cities.FirstOrDefault();
                    // The handler is detached while the stored city name is written, so loading
                    // does not start a search. It is reattached right after.
                    citySearchEntry.TextChanged -= citySearchEntry_TextChanged;
                    citySearchEntry.Text = _selectedCity?.CityName ?? "";
                    ((Microsoft.Maui.Controls.VisualElement)cityDropdown).IsVisible = false;
                    citySearchEntry.TextChanged += citySearchEntry_TextChanged;
                }

                // Fetch contact
                var contactModel = new ClientContactModel();
                // The contact is fetched whether or not the address was found.
                var contacts = await contactModel.Get($"ClientContactId = {_contactId}");
                _currentContact = contacts.FirstOrDefault();
                if (_currentContact != null)
                {
                    contactNameEntry.Text = _currentContact.ClientContactName;
                    contactPhoneEntry.Text = _currentContact.MobileNumber;
                    contactEmailEntry.Text = _currentContact.Email;
                }
            }
            catch (Exception ex)
            {
                // Any failure during loading is shown to the user, and the finally block
                // re-enables the entries in every case.
                await DisplayAlert("Error", ex.Message, "OK");
            }
            finally
            {
                Loading(false);
            }
        }

        private void citySearchEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_isSelectingCity) return;

            // Cancels the earlier pending delay, so only the last keystroke within 500 ms leads to
            // a search.
            _searchCts?.Cancel();
            _searchCts = new CancellationTokenSource();

            var searchText = e.NewTextValue?.Trim();
            // Text is trimmed first, so "  ab " becomes "ab", which has 2 characters and hides the
            // dropdown. The cancellation above has already dropped any pending search.
            if (string.IsNullOrWhiteSpace(searchText) || searchText.Length < 3)
            {
                cityDropdown.ItemsSource = null;
                ((Microsoft.Maui.Controls.VisualElement)cityDropdown).IsVisible = false;
                ((Microsoft.Maui.Controls.VisualElement)cityDropdownFrame).IsVisible = false;
                return;
            }

            // A cancelled delay ends with t.IsCanceled true, so no search runs. Typing "Ath" and
            // then "Athe" within 500 ms searches only for "Athe".
            Task.Delay(500, _searchCts.Token).ContinueWith(async t =>
            {
                // The search sets control properties, so it runs on the main thread.
                if (!t.IsCanceled) await MainThread.InvokeOnMainThreadAsync(() => SearchCitiesAsync(searchText));
            });
        }

        private async System.Threading.Tasks.Task SearchCitiesAsync(string search)
        {
            try
            {
                var clientAddressModel = new ClientAddressModel();
                // The results are capped at 50 items for the dropdown.
                var results = (await clientAddressModel.CityFullSearch(search))
                               .Take(50)
                               .ToList();

                cityDropdown.ItemsSource = results;
                ((Microsoft.Maui.Controls.VisualElement)cityDropdown).IsVisible = results.Any();
                ((Microsoft.Maui.Controls.VisualElement)cityDropdownFrame).IsVisible = results.Any();
            }
            catch (Exception ex)
            {
                // A failed search is only logged, and the dropdown keeps its previous contents and
                // visibility.
                Console.WriteLine("City search failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Does the same as SelectCityCommand, for a tap gesture whose CommandParameter holds a
        /// City.
        /// </summary>
        private async void CityTapped(object sender, EventArgs e)
        {
            if (sender is TapGestureRecognizer tap && tap.CommandParameter is City city)
            {
                _isSelectingCity = true;
                _selectedCity = city;
                citySearchEntry.Text = city.CityName;
                ((Microsoft.Maui.Controls.VisualElement)cityDropdown).IsVisible = false;
                await MainThread.InvokeOnMainThreadAsync(() => {
                    ((Microsoft.Maui.Controls.VisualElement)cityDropdownFrame).IsVisible = false;
                });
                _isSelectingCity = false;
            }
        }

        private async void OnSaveClicked(object sender, EventArgs e)
        {
            try
            {
                // Without a loaded address, saving does nothing and shows no message.
                if (_currentAddress != null)
                {
                    if (_selectedCity == null)
                    {
                        await DisplayAlert("Error", "Please select a valid city.", "OK");
                        return;
                    }

                    _currentAddress.ClientId = _clientId;
                    _currentAddress.CityId = _selectedCity.CityId;
                    _currentAddress.ClientAddressStreet = streetEntry.Text;
                    _currentAddress.Building = buildingEntry.Text;
                    _currentAddress.Floor = floorEntry.Text;

                    var addressModel = new ClientAddressModel();
                    // A null result is treated as a failed update.
                    var updated = await addressModel.Edit(_currentAddress);

                    // The contact is saved after the address and its result is not checked, so the
                    // success message depends only on the address edit.
                    if (_currentContact != null)
                    {
                        _currentContact.ClientContactName = contactNameEntry.Text;
                        _currentContact.MobileNumber = contactPhoneEntry.Text;
                        _currentContact.Email = contactEmailEntry.Text;
                        var contactModel = new ClientContactModel();
                        await contactModel.Edit(_currentContact);
                    }

                    if (updated != null)
                    {
                        await DisplayAlert("Success", "Address updated successfully.", "OK");
                        await Navigation.PopModalAsync();
                    }
                    else
                    {
                        await DisplayAlert("Error", "Failed to update address.", "OK");
                    }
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
        /// Passing true disables all seven entries while data loads, and passing false enables them
        /// again.
        /// </summary>
        private void Loading(bool show)
        {
            citySearchEntry.IsEnabled = !show;
            streetEntry.IsEnabled = !show;
            buildingEntry.IsEnabled = !show;
            floorEntry.IsEnabled = !show;
            contactNameEntry.IsEnabled = !show;
            contactPhoneEntry.IsEnabled = !show;
            contactEmailEntry.IsEnabled = !show;
        }
    }
}
