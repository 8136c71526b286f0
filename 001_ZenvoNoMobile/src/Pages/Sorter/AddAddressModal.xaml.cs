
/*
 * Lets the user add an address for one client from a modal page. Typing in the search entry looks
 * up cities after a pause, and picking one from the picker fixes the city. The Add button saves
 * the address and, when a contact name is given, also saves a contact tied to it. The save cannot
 * proceed until a picker choice has set _selectedCity. The modal closes itself after a successful
 * save or on cancel.
 */
namespace ZenvoNo.Mobile.Pages.Sorter;

public partial class AddAddressModal : ContentPage
{
    private readonly int _clientId;
    private City _selectedCity;
    /// <summary>
    /// Holds the token for the latest pending search delay; each keystroke cancels the previous
    /// one, so a search runs only once the text is left unchanged for 500 ms.
    /// </summary>
    private CancellationTokenSource _searchCts;

    public AddAddressModal(int clientId)
    {
        InitializeComponent();
        _clientId = clientId;
    }

    private void citySearchEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        _searchCts?.Cancel();
        _searchCts = new CancellationTokenSource();

        var searchText = e.NewTextValue?.Trim();

        // Text shorter than three characters after trimming, such as "Be", empties and hides the
        // picker instead of searching.
        if (string.IsNullOrWhiteSpace(searchText) || searchText.Length < 3)
        {
            cityPicker.ItemsSource = null;
            cityPicker.IsVisible = false;
            return;
        }

        // The continuation runs even when the delay is cancelled, so the IsCanceled check is what
        // drops stale searches; the picker is then updated on the main thread.
        Task.Delay(500, _searchCts.Token)
            .ContinueWith(async t =>
            {
                if (!t.IsCanceled)
                {
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await SearchCitiesAsync(searchText);
                    });
                }
            });
    }

    private async Task SearchCitiesAsync(string search)
    {
        try
        {
            var model = new ClientAddressModel();
            // Results are capped at 50, and the picker is shown only when at least one city comes
            // back.
            var cities = (await model.CityFullSearch(search))
                         .Take(50)
                         .ToList();

            cityPicker.ItemsSource = cities;
            cityPicker.ItemDisplayBinding = new Binding("CityName");
            cityPicker.IsVisible = cities.Any();

            if (cities.Any())
            {
                cityPicker.Focus();
            }
        }
        catch (Exception ex)
        {
            // A failed search is only written to the console, and the picker keeps its previous
            // contents.
            Console.WriteLine("City search failed: " + ex.Message);
        }
    }

    private void cityPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (cityPicker.SelectedItem is City selected)
        {
            _selectedCity = selected;
            // The handler is detached while the entry shows the chosen name; otherwise setting
            // Text would start a new search.
            citySearchEntry.TextChanged -= citySearchEntry_TextChanged;
            citySearchEntry.Text = selected.CityName;
            citySearchEntry.TextChanged += citySearchEntry_TextChanged;
            cityPicker.IsVisible = false;
        }
    }

    private async void OnAddClicked(object sender, EventArgs e)
    {
        try
        {
            // Only a choice from the picker sets this, so typed text alone is rejected.
            if (_selectedCity == null)
            {
                await DisplayAlert("Error", "Please select a valid city.", "OK");
                return;
            }

            var address = new ClientAddress
            {
                ClientId = _clientId,
                CityId = _selectedCity.CityId,
                ClientAddressStreet = streetEntry.Text,
                Building = buildingEntry.Text,
                Floor = floorEntry.Text,
            };

            var model = new ClientAddressModel();
            var createdAddress = await model.Add(address);

            // Optional: Add contact if name is provided
            if (createdAddress != null && !string.IsNullOrWhiteSpace(contactNameEntry.Text))
            {
                // The contact is linked through the new address's ClientAddressId, so it can only
                // be built after the address save returns a result.
                var contact = new ClientContact
                {
                    ClientId = _clientId,
                    ClientContactName = contactNameEntry.Text,
                    MobileNumber = contactPhoneEntry.Text,
                    Email = contactEmailEntry.Text,
                    ClientAddressId = createdAddress.ClientAddressId
                };

                var contactModel = new ClientContactModel();
                await contactModel.Add(contact);
            }

            // A null result from the address save counts as a failure and keeps the modal open for
            // another try.
            if (createdAddress != null)
            {
                await DisplayAlert("Success", "Address added successfully.", "OK");
                await Navigation.PopModalAsync();
            }
            else
            {
                await DisplayAlert("Error", "Failed to add address.", "OK");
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
}
