/*
 * Lets a sorter pick a company location, then an active driver at that location, and open a scan
 * page for that driver. Each time the page appears, it reloads the company's locations into the
 * first picker. Choosing a location fills the second picker with employees of type 2 at that
 * location. Choosing an employee shows the scan button, which passes the employee's id and name to
 * a modal page. Load failures and empty results become alerts instead of exceptions.
 */
using Microsoft.Maui.Devices;
using ZenvoNo.Mobile.Classes;
using Location = ZenvoNo.Mobile.Locations.Location;
using ZenvoNo.Mobile.Pages.Driver;
using System.Collections.Generic;

namespace ZenvoNo.Mobile.Pages.Sorter;

public partial class AssignOrder : ContentPage
{
    private readonly LocationModel _locationModel;
    private readonly EmployeeModel _employeeModel;
    public AssignOrder()
    {
        InitializeComponent();
        _locationModel = new LocationModel();
        _employeeModel = new EmployeeModel();
    }


    /// <summary>
    /// The method is async void because it overrides an event-style hook, and LoadLocations catches
    /// its own errors.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await LoadLocations();
    }


    private async Task LoadLocations()
    {
        try
        {
            // If CurrentCompany is null, this throws, and the catch below shows the error as an
            // alert.
            int companyId = SharedClass.CurrentCompany.CompanyId;
            string filter = $"CompanyId={companyId}";
            List<Location> locations = await _locationModel.Get(filter);

            // On a null or empty result, the picker keeps its previous items, whereas
            // LoadEmployees clears them.
            if (locations != null && locations.Any())
            {
                LocationPicker.ItemsSource = locations;
            }
            else
            {
                await DisplayAlert("No Data", "No locations found.", "OK");
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", "Could not load locations: " + ex.Message, "OK");
        }
    }


    private async void LocationPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The type check skips the handler when the selection is cleared and SelectedItem is null.
        if (LocationPicker.SelectedItem is Location selectedLocation)
        {
            await LoadEmployees(selectedLocation.LocationId);
        }
    }


    private async Task LoadEmployees(int locationId)
    {
        try
        {
            int companyId = SharedClass.CurrentCompany.CompanyId;
            //Drivers are added as employees of type 2
            string filter = $"CompanyId={companyId} AND LocationId={locationId} AND EmployeeTypeId=2 AND Active = true";
            // For example, company 5 and location 12 give "CompanyId=5 AND LocationId=12 AND
            // EmployeeTypeId=2 AND Active = true".
            List<Employee> employees = await _employeeModel.Get(filter);
            if(employees != null && employees.Any())
            {
                EmployeePicker.ItemsSource = employees;
            }
            else
            {
                // Clearing the picker keeps drivers from a previously chosen location from staying
                // selectable.
                EmployeePicker.ItemsSource = null;
                await DisplayAlert("No Data", "No employees found for this location.", "OK");
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", "Could not load employees: " + ex.Message, "OK");
        }
    }



    private void EmployeePicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The button stays hidden until a driver is chosen and is hidden again when the selection
        // is cleared.
        if (EmployeePicker.SelectedItem is Employee selectedEmployee)
            btnOpenScanPage.IsVisible = true;
        else
            btnOpenScanPage.IsVisible = false;
    }

    async void btnOpenScanPage_Clicked(object sender, EventArgs e)
    {
        // This check keeps the scan page from opening without an employee id.
        if (EmployeePicker.SelectedItem is Employee selectedEmployee)
        {
            var p = new AssignOrderScanPage
            {
                EmployeeId = selectedEmployee.EmployeeId,
                EmployeeName = selectedEmployee.EmployeeName
            };
            await Navigation.PushModalAsync(p);
        }
        else
        {
            await DisplayAlert("Select Employee", "Please select an employee first.", "OK");
        }
    }

}
