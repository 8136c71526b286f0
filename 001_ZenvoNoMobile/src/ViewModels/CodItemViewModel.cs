/*
 * Drives a screen where the user splits an order's cash-on-delivery total into payments by
 * currency and payment method. The constructor starts loading the contract's currencies and
 * payment methods without awaiting it. Loading also sums every existing COD line in the company
 * base currency, and that sum is the target to collect. Added payments are converted to base
 * currency so that mixed currencies can be compared with the target. Amount shows what is still
 * owed in the selected currency. Saving replaces the order's COD records only once the payments
 * match the target within 0.01.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using ZenvoNo.Mobile.Models;

namespace ZenvoNo.Mobile.ViewModels
{
    public partial class CodItemViewModel : ObservableObject
    {
        [ObservableProperty]
        private string currencyCode;

        [ObservableProperty]
        private string amount;

        [ObservableProperty]
        private Currency selectedCurrency;

        [ObservableProperty]
        private ObservableCollection<Currency> currencies;
        [ObservableProperty]
        private int orderCodId;

        [ObservableProperty]
        private int currencyId;

        [ObservableProperty]
        private int companyId;

        [ObservableProperty]
        private int orderId;

        public IRelayCommand SaveCommand { get; }
        public IRelayCommand CancelCommand { get; }
        public IRelayCommand<OrderCod> RemoveAmountCommand { get; }
        [ObservableProperty]
        private ObservableCollection<OrderCod> addedAmounts = new ObservableCollection<OrderCod>();
        /// <summary>
        /// The order's existing COD lines. Their sum in base currency becomes the total that the
        /// added payments must cover.
        /// </summary>
        private readonly List<OrderCod> _allCodItems;
        /// <summary>
        /// Holds the full total of _allCodItems in base currency. It is not reduced as payments are
        /// added; the amount still owed is worked out from it each time it is needed.
        /// </summary>
        private double remainingAmountInBase;
        public Action<OrderCod> OnCodUpdated { get; set; }
        public Func<Task>? OnCodCompleted { get; set; }
        private readonly OrderCodModel _orderCodModel;
        private readonly OrderCod _originalCodItem;
        /// <summary>
        /// The company's currency, or 1 when the company lookup returns null. Every comparison
        /// between amounts is made in this currency.
        /// </summary>
        private int baseCurrencyId;
        private int ClientId;
        private int ContractId;

        private int CompanyCurrencyId;

        [ObservableProperty]
        private bool showCash;

        [ObservableProperty]
        private bool showCCM;

        public IRelayCommand SetPaymentMethodCommand { get; }

        [ObservableProperty]
        private bool isLoading;

        /// <summary>
        /// The IDs passed in here scope every later lookup: ContractId selects the allowed
        /// currencies and payment methods, ClientId selects client-specific rates, and CompanyId
        /// selects company rates.
        /// </summary>
        public CodItemViewModel(
            OrderCod originalCodItem,
            List<OrderCod> allCodItems,
            OrderCodModel orderCodModel,
            int companyId,
            int orderId,
            int clientId,
            int contractId,
            int companyCurrencyId)
        {
            _orderCodModel = orderCodModel;
            _originalCodItem = originalCodItem;

            // Initialize properties
            CurrencyCode = originalCodItem.CurrencyCode;
            CurrencyId = originalCodItem.CurrencyId;
            OrderCodId = originalCodItem.OrderCodId;
            CompanyId = companyId;
            OrderId = orderId;
            _allCodItems = allCodItems;
            ClientId = clientId;
            ContractId = contractId;
            CompanyCurrencyId = companyCurrencyId;
            // Commands
            SaveCommand = new AsyncRelayCommand(SaveChanges);
            RemoveAmountCommand = new RelayCommand<OrderCod>(RemoveAmount);
            SetPaymentMethodCommand = new AsyncRelayCommand<string>(SetPaymentMethod);
            // The task is discarded, so the constructor returns before any currencies or payment
            // methods are loaded. IsLoading reports progress until loading finishes.
            _ = InitializeAsync();
        }
        private async Task InitializeAsync()
        {
            // The finally block clears IsLoading even if a load throws. LoadCurrencies catches its
            // own exceptions, so only a failure in LoadPaymentMethods escapes this method.
            try
            {
                IsLoading = true;
                await LoadCurrencies();
                await LoadPaymentMethods();
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async Task LoadPaymentMethods()
        {
            var model = new ContractCodPaymentMethodModel();
            var methods = await model.Get($"ContractId={ContractId}");
            // If the contract lists no methods, both buttons are shown. Otherwise a button is
            // shown only when its ID is present: 1 for cash, 3 for CCM. These are the same IDs
            // that SetPaymentMethod assigns.
            if (methods != null && methods.Count > 0)
            {
                var methodIds = methods.Where(x => x.ContractId == ContractId).Select(x => x.PaymentMethodId).ToHashSet();
                ShowCash = methodIds.Contains(1);
                ShowCCM = methodIds.Contains(3);
            }
            else
            {
                ShowCash = true;
                ShowCCM = true;
            }
        }

        private async Task LoadCurrencies()
        {
            try
            {
                var model = new ContractCodCurrencyModel();
                var contractCurrency = await model.Get($"ContractId={ContractId}");
                CompanyModel companyModel = new CompanyModel();
                Company company = companyModel.Get(CompanyId);
                baseCurrencyId = company?.CurrencyId ?? 1;
                List<int> currencyIds = new List<int>();
                // With no contract-specific currencies, the base currency is the only one offered.
                if (contractCurrency == null || !contractCurrency.Any())
                {
                    currencyIds.Add(baseCurrencyId);
                }
                else
                {
                    currencyIds.AddRange(contractCurrency.Select(x => x.CurrencyId));
                }
                var currencyModel = new CurrencyModel();
                var currenciesList = await currencyModel.GetCurrencyListbyIds(currencyIds);
                Currencies = new ObservableCollection<Currency>(currenciesList);
                // The currency is matched by the code of the original COD item, and an empty
                // Currency is used when nothing matches. At this point remainingAmountInBase is
                // still 0, so OnSelectedCurrencyChanged returns early. This is why the display is
                // refreshed explicitly once the total is known.
                SelectedCurrency = Currencies?.FirstOrDefault(x => x.CurrencyCode == CurrencyCode) ?? new Currency();
                remainingAmountInBase = 0;
                // Each existing line is converted to base currency and added up. For example,
                // lines of 50 in base currency and 20 in a currency at rate 2.5 give a total of
                // 100.
                foreach (var item in _allCodItems)
                {
                    double amountInBase = await ConvertAmount(
                        item.Amount,
                        item.CurrencyId,
                        baseCurrencyId,
                        CompanyId,
                        ClientId);

                    remainingAmountInBase += amountInBase;
                }
                UpdateAmountDisplay(SelectedCurrency?.CurrencyId ?? baseCurrencyId);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error loading currencies: " + ex.Message);
            }
        }

        /// <summary>
        /// Amount owed = total minus each added payment, all in base currency, then converted to
        /// the target currency. For example, 100 − 30 = 70 in base, shown as "70.00" when the
        /// target is the base currency. Any exception sets "0.00".
        /// </summary>
        private async Task UpdateAmountDisplay(int targetCurrencyId)
        {
            try
            {
                double remaining = remainingAmountInBase;
                foreach (var addedItem in AddedAmounts)
                {
                    double addedAmountInBase = await ConvertAmount(
                        addedItem.Amount,
                        addedItem.CurrencyId,
                        baseCurrencyId,
                        CompanyId,
                        ClientId);
                    remaining -= addedAmountInBase;
                }
                double convertedRemaining = await ConvertAmount(
                    remaining,
                    baseCurrencyId,
                    targetCurrencyId,
                    CompanyId,
                    ClientId);
                Amount = convertedRemaining.ToString("F2", CultureInfo.InvariantCulture);
            }
            catch
            {
                Amount = "0.00"; // Fallback
            }
        }

        // Unified conversion method that handles both cases
        private async Task<double> ConvertAmount(double amount, int fromCurrencyId, int toCurrencyId, int company = 0, int clientId = 0)
        {
            // Same currency - no conversion needed
            if (fromCurrencyId == toCurrencyId)
                return amount;
            CurrencyRateModel currencyRateModel = new CurrencyRateModel();
            ClientRateModel clientRateModel = new ClientRateModel();

            string filter = $"ClientId={clientId}";
            var clientRates = await clientRateModel.Get(filter);
            List<ClientRate> crlList = new List<ClientRate>();
            // If the client has rates but none for the target currency, the list is replaced by
            // one rate-1 entry in the company currency. That entry can only match when the target
            // currency is the company currency. In that case the client rate model performs the
            // conversion.
            if (clientRates != null && clientRates.Count() > 0)
            {
                crlList = clientRates.Where(x => x.CurrencyId == toCurrencyId).ToList();
                if (crlList == null || crlList.Count() == 0)
                {
                    crlList = new List<ClientRate>
                            {
                                new ClientRate
                                {
                                    ClientRateId = 0,
                                    ClientId = clientId,
                                    Rate =1,
                                    EffectiveDate = DateTime.Today,
                                    CurrencyId = CompanyCurrencyId
                                }
                            };
                }
            }

            ClientRate clientRate = crlList.FirstOrDefault(x => x.CurrencyId == toCurrencyId);

            if (clientRate != null && clientRate.Rate > 0)
            {
                return await clientRateModel.ConvertAmountAsync(amount, fromCurrencyId, toCurrencyId, clientId);
            }
            return await currencyRateModel.ConvertAmountAsync(amount, fromCurrencyId, toCurrencyId, CompanyId);
        }

        private async Task SetPaymentMethod(string paymentMethodName)
        {
            // Convert and validate entered amount
            if (!double.TryParse(Amount, NumberStyles.Any, CultureInfo.InvariantCulture, out double userEnteredAmount)
                || userEnteredAmount <= 0 || SelectedCurrency == null)
            {
                await Application.Current.MainPage.DisplayAlert("Invalid Input", "Please enter a valid amount and select a currency.", "OK");
                return;
            }

            double enteredAmountInBase = await ConvertAmount(
                    userEnteredAmount,
                    SelectedCurrency.CurrencyId,
                    baseCurrencyId,
                    CompanyId,
                    ClientId);
            double totalAlreadyAedAmountInBase = 0;
            foreach (var item in AddedAmounts)
            {
                totalAlreadyAedAmountInBase += await ConvertAmount(item.Amount, item.CurrencyId, baseCurrencyId, CompanyId, ClientId);
            }
            // Rejects a payment that would push the collected total more than 0.01 over the
            // target. For example, with a target of 100 and 60 already added, entering 40.005
            // gives 0.005 over and is allowed, while 40.02 is rejected.
            if (totalAlreadyAedAmountInBase + enteredAmountInBase - remainingAmountInBase > 0.01) // Small tolerance for floating-point
            {
                await Application.Current.MainPage.DisplayAlert("Limit Exceeded", "You cannot collect more than the total COD amount.", "OK");
                return;
            }

            var newAmount = new OrderCod
            {
                Amount = userEnteredAmount,
                CurrencyCode = SelectedCurrency.CurrencyCode,
                CurrencyId = SelectedCurrency.CurrencyId,
                CompanyId = CompanyId,
                PaymentMethodId = paymentMethodName == "Cash" ? 1 : paymentMethodName == "CCM" ? 3 : 0,
                PaymentMethodName = paymentMethodName,
                OrderId = OrderId
            };

            AddedAmounts.Add(newAmount);

            // Recalculate remaining amount
            await UpdateAmountDisplay(SelectedCurrency.CurrencyId);
        }

        /// <summary>
        /// Does nothing for an item that is not in the list. After a removal, the amount owed is
        /// shown again in the selected currency.
        /// </summary>
        private void RemoveAmount(OrderCod codItem)
        {
            if (AddedAmounts.Contains(codItem))
            {
                AddedAmounts.Remove(codItem);
                UpdateAmountDisplay(SelectedCurrency.CurrencyId);
            }
        }

        private async Task SaveChanges()
        {
            // An empty list is refused before any conversion is done.
            if (!AddedAmounts.Any())
            {
                await Application.Current.MainPage.DisplayAlert("Warning", "Please add at least one payment before saving.", "OK");
                return;
            }

            double totalAddedAmountInBase = 0;
            foreach (var item in AddedAmounts)
            {
                totalAddedAmountInBase += await ConvertAmount(
                    item.Amount,
                    item.CurrencyId,
                    baseCurrencyId,
                    CompanyId,
                    ClientId);
            }
            // Strictly enforce full cash/credit collection
            if (Math.Abs(totalAddedAmountInBase - remainingAmountInBase) > 0.01) // Small tolerance for floating-point
            {
                await Application.Current.MainPage.DisplayAlert("Incomplete Payment", "You must cash or credit the full COD amount before saving.", "OK");
                return;
            }

            try
            {
                // Sends every added payment for the order to be stored as its new COD list. A null
                // result is reported as a failed save.
                var updatedItems = await _orderCodModel.ReplaceCodList(OrderId, AddedAmounts.ToList());

                if (updatedItems != null)  // Check if the list is not null
                {
                    foreach (var updatedItem in updatedItems)
                    {
                        // Each saved record is handed back through OnCodUpdated before the modal
                        // closes. OnCodCompleted runs only after the modal has been popped.
                        OnCodUpdated?.Invoke(updatedItem);
                    }
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    if (OnCodCompleted != null)
                    {
                        await OnCodCompleted.Invoke();
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "Failed to save COD records.", "OK");
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", $"An error occurred: {ex.Message}", "OK");
            }
        }

        /// <summary>
        /// Called by the toolkit after SelectedCurrency changes. It ignores null and any change
        /// made before the total is loaded. Otherwise it shows the amount owed in the new currency
        /// and copies that currency's ID and code into CurrencyId and CurrencyCode.
        /// </summary>
        partial void OnSelectedCurrencyChanged(Currency value)
        {
            if (value == null || remainingAmountInBase <= 0)
                return;

            UpdateAmountDisplay(value.CurrencyId);
            CurrencyId = value.CurrencyId;
            CurrencyCode = value.CurrencyCode;
        }
    }
    /// <summary>
    /// Holds the inputs of a conversion: the amount, the source and target currency IDs, and the
    /// company.
    /// </summary>
    public class ConvertAmountRequest
    {
        public double Amount { get; set; }
        public int FromCurrencyId { get; set; }
        public int ToCurrencyId { get; set; }
        public int CompanyId { get; set; }
    }
}
