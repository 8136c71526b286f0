/*
 * Modal date picker: Done closes the page and then passes the picked date to DateSelected
 * subscribers, while Cancel closes it without raising the event.
 */
using System;
using Microsoft.Maui.Controls;

namespace ZenvoNo.Mobile.Pages;

public partial class DatePickerPage : ContentPage
{
    public DateTime SelectedDate { get; private set; }

    public DateTime MinimumDate { get; private set; }

    public event Action<DateTime> DateSelected;

    public DatePickerPage() => InitializeComponent();

    private async void Done_Clicked(object sender, EventArgs e)
    {
        SelectedDate = FailureDatePicker.Date;
        var selectedDate = SelectedDate;

        await Navigation.PopModalAsync();
        // This fires only after the pop completes, so handlers run when this page is already off
        // the modal stack.
        DateSelected?.Invoke(selectedDate);
    }

    private async void Cancel_Clicked(object sender, EventArgs e)
    {
        await Navigation.PopModalAsync();
    }
}
