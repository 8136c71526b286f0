/*
 * Shows one order's COD refund total in a modal and lets the driver confirm or abandon the
 * process. The constructor starts loading without awaiting it. Confirm closes this modal and then
 * runs the caller's callback. Cancel clears the stored COD tracker and closes every open modal.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class OrderCodRefundPage : ContentPage
{
    private readonly int _orderId;
    private readonly Func<Task> _onCompleted;

    public OrderCodRefundPage(int orderId, Func<Task> onCompleted)
    {
        InitializeComponent();
        _orderId = orderId;
        _onCompleted = onCompleted;

        // Not awaited, so the label fills in after the constructor returns; errors are caught
        // inside LoadRefundData.
        LoadRefundData();
    }

    private async void LoadRefundData()
    {
        try
        {
            var model = new OrderCodRefundModel();
            var refunds = await model.GetOrderRefundWithCurrency(_orderId);

            if (refunds != null && refunds.Any())
            {
                // Amounts are summed, but the currency comes only from the first entry; for
                // example, 10.5 and 4.5 display as "15.00".
                double total = refunds.Sum(x => x.Amount);
                string currency = refunds.FirstOrDefault()?.CurrencyCode ?? "";

                RefundLabel.Text = $"Refund Amount: {total:#,##0.00}  {currency}";
            }
            else
            {
                RefundLabel.Text = "No refund found for this order.";
                ConfirmButton.IsEnabled = false;
            }
        }
        catch (Exception)
        {
            RefundLabel.Text = "Error loading refund.";
        }
    }

    private async void OnConfirmClicked(object sender, EventArgs e)
    {
        // The modal is popped before the callback runs, so the callback runs after this page has
        // closed.
        await Navigation.PopModalAsync();
        if (_onCompleted != null)
            await _onCompleted();
    }

    private async void OnCancelClicked(object sender, EventArgs e)
    {
        bool confirm = await Application.Current.MainPage.DisplayAlert(
            "Cancel Process",
            "Are you sure you want to cancel all the process and go back to the beginning?",
            "Yes",
            "No");
        if (!confirm)
            return;

        Preferences.Remove("COD_TRACKER");

        // Pops without animation until the modal stack is empty, which returns to the main page.
        while (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync(false);
        }

    }
}
