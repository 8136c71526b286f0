/*
 * Wires four text inputs on the page to RTS consignee and pickup-instruction properties.
 */
using Microsoft.Maui.Controls;
using ZenvoNo.Mobile.Models;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class RTSPage : ContentPage
{
  private void BindConsigneeFields()
  {
    // Each typed lambda binding reads from the control's binding context as an RTS, and TwoWay
    // writes the entered text back into that same property.
    entryConsigneeName.SetBinding(InputView.TextProperty, static (RTS rts) => rts.ConsigneeName, BindingMode.TwoWay);
    entryConsigneeAddress_City.SetBinding(InputView.TextProperty, static (RTS rts) => rts.ConsigneeAddressCity, BindingMode.TwoWay);
    entryMobileNumber.SetBinding(InputView.TextProperty, static (RTS rts) => rts.ConsigneeContactMobileNumber, BindingMode.TwoWay);
    pkupSpclInstructions.SetBinding(InputView.TextProperty, static (RTS rts) => rts.PickupSpecialInstructions, BindingMode.TwoWay);
  }
}
