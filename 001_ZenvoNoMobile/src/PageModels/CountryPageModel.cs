/*
 * Loads a list of countries from a web API into a view model that a MAUI page binds to, and keeps
 * a search-filtered copy for display. The constructor starts the fetch, which fills CountryList
 * and then rebuilds FilteredList. Every change to SearchText rebuilds FilteredList again. The
 * refresh command reruns the same fetch while raising IsRefreshing, and the item-selected command
 * shows the selected country's name in an alert.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using ZenvoNo.Mobile.Models;
using System.Text.Json;

namespace ZenvoNo.Mobile.PageModels
{
    public partial class CountryPageModel : ObservableObject
    {
        /// <summary>
        /// The toolkit generates a public notifying property from each of these fields, such as
        /// IsBusy from _isBusy.
        /// </summary>
        [ObservableProperty]
        private bool _isBusy;
        
        [ObservableProperty]
        private bool _isRefreshing;
        
        [ObservableProperty]
        private bool _isLoading;
        
        private string _searchText;
        private Country _selectedItem;
        private ObservableCollection<Country> _filteredList;

        public string SearchText
        {
            get => _searchText;
            set
            {
                // Only a real change refilters, so assigning the same text again does no work.
                if (_searchText != value)
                {
                    _searchText = value;
                    OnPropertyChanged();
                    FilterList();
                }
            }
        }

        public Country SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChanged("OnItemSelected");
            }
        }

        /// <summary>
        /// Derived from FilteredList, so it is 0 when that list is null and otherwise the number of
        /// matches, such as 3 when three countries match.
        /// </summary>
        public int TotalRecords => FilteredList?.Count ?? 0;

        public ObservableCollection<Country> CountryList { get; set; }

        public ObservableCollection<Country> FilteredList
        {
            get => _filteredList;
            set
            {
                if (_filteredList != value)
                {
                    _filteredList = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(TotalRecords));
                }
            }
        }

        public ICommand ItemSelectedCommand { get; set; }
        public ICommand RefreshCommand { get; }

        public CountryPageModel()
        {
            CountryList = new ObservableCollection<Country>();
            FilteredList = new ObservableCollection<Country>();
            ItemSelectedCommand = new Command(OnItemSelected);
            RefreshCommand = new Command(async () => await RefreshData());

            // Call the method to fetch data from API
            FetchDataFromApi();
        }

        private async Task FetchDataFromApi()
        {
            IsLoading = true;
            try
            {
                // Each fetch creates and disposes its own client and sends the token header with
                // the GET request.
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Add("token", "YOUR_API_TOKEN");

                    var apiUrl = "https://service.example/api/country";
                    var response = await httpClient.GetStringAsync(apiUrl);
                    var countryList = JsonConvert.DeserializeObject<List<Country>>(response);

                    // A null result keeps the previous countries, but the filter still runs;
                    // network or JSON failures skip to the catch and leave both lists unchanged.
                    if (countryList != null)
                    {
                        CountryList.Clear();
                        foreach (var item in countryList)
                        {
                            CountryList.Add(item);
                        }
                    }
                    
                    FilterList();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"Error fetching data: {ex.Message}");
            }
            finally
            {
                // Runs on success and on failure, so the loading flag is always cleared.
                IsLoading = false;
            }
        }

        private async Task RefreshData()
        {
            IsRefreshing = true;
            await FetchDataFromApi();
            // The fetch catches its own exceptions, so this line is reached even when loading
            // fails.
            IsRefreshing = false;
        }

        private void FilterList()
        {
            // The same collection instance is cleared and refilled, so the FilteredList setter
            // never runs; this is why the change notifications are raised explicitly below.
            FilteredList.Clear();
            
            // A blank or whitespace-only search shows every country. Otherwise the match is a
            // case-insensitive substring test, so "IN" matches both "India" and "Finland";
            // countries with a null name are skipped.
            var filtered = string.IsNullOrWhiteSpace(SearchText) 
                ? CountryList 
                : CountryList.Where(i => i.CountryName != null && i.CountryName.ToLower().Contains((SearchText ?? "").ToLower()));
            
            foreach (var item in filtered)
            {
                FilteredList.Add(item);
            }
            
            OnPropertyChanged("FilteredList");
            OnPropertyChanged(nameof(TotalRecords));
        }

        private async void OnItemSelected()
        {
            // Selecting nothing, or clearing the selection, shows no alert.
            if (_selectedItem == null)
                return;

            // The alert appears on the page of the first open window.
            await Application.Current.Windows[0].Page.DisplayAlert("Alert", _selectedItem.CountryName, "OK");
        }
    }
}
