/*
 * Runs the delivery task card on the pickup and delivery page. The row template built in
 * TaskTemplate wires its buttons to the page's click handlers through root, and those handlers
 * read the selected task from the page BindingContext as a MobilePickupDeliveryParentResponse.
 * Accept and reject ask for confirmation in an action sheet and call the pickup-delivery service
 * through root._service; on success they reload the data, replace the BindingContext with an empty
 * response and hide root.tabPickupDelivery. Scanning fetches a fulfilment order and matches its
 * consignment barcode against the bound dashboard lists through CheckIfOrderRefExist, then either
 * attaches the order to the matched task or opens ScanOrderPage. The failed and proof-of-delivery
 * buttons only navigate, passing the current task along, while most other handlers catch
 * exceptions and log them.
 */
using ZenvoNo.Application.Services;
using ZenvoNo.Application.Services.Helpers;
using ZenvoNo.Application.Services.Helpers.Security;
using ZenvoNo.Application.Services.Responses.Mobile.Common;
using ZenvoNo.Application.Services.Responses.Mobile.Core;
using ZenvoNo.Application.Services.Responses.Mobile.PickupDelivery;
using ZenvoNo.Shared.File;
using ZenvoNo.Utilities;
using ZenvoNo.Utilities.Device;
using ZenvoNo.Utilities.Geolocation;
using ZenvoNo.Utilities.Logging;
using ZenvoNo.Utilities.Time;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Bootstrap.Icons;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryPage : ContentPage
    {
        /// <summary>
        /// Any failure in InitializeComponent is logged and swallowed, so the constructor does not
        /// throw from here; the page is then built without whatever the XAML load would have
        /// created.
        /// </summary>
        public DeliveryPage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                string sResult = MyLib.ExceptionMessage(ex);
                LoggingHelper.LogException(sResult);
            }
        }

        /// <summary>
        /// Dials the number held in btnCall.ClassId; in the row template the call button's ClassId
        /// is bound to ConsigneeContactMobileNumber.
        /// </summary>
        async void btnCall_Clicked(object sender, EventArgs e)
        {
            // A null ClassId means no number reached the button, so the handler shows the
            // role-rights message and returns before IsBusy is touched.
            if (btnCall.ClassId == null)
            {
                Message.ShowMessage(Constants.MSG_INSUFFICIENT_ROLE_RIGHT);
                return;
            }
            // IsBusy is set before the dial attempt and cleared after it, whether or not the
            // dialer threw.
            IsBusy = true;
            var data = (MobilePickupDeliveryParentResponse)BindingContext;
            try
            {
                // Xamarin.Essentials throws here when the device cannot dial or the number is
                // empty; the catch below turns that into an error alert instead of logging it.
                PhoneDialer.Open($"{btnCall.ClassId}");
            }
            catch (Exception ex)
            {
                await DisplayAlert(Constants.ERROR, MyLib.ExceptionMessage(ex), Constants.CLOSE);
            }
            IsBusy = false;
        }

        async void btnChat_Clicked(object sender, EventArgs e)
        {
            // Applies the same null ClassId check as btnCall_Clicked before it shows its alert.
            if (btnChat.ClassId == null)
            {
                Message.ShowMessage(Constants.MSG_INSUFFICIENT_ROLE_RIGHT);
                return;
            }
            await DisplayAlert("Unable", "", Constants.CLOSE);
            IsBusy = false;
        }

        /// <summary>
        /// Reports the current task's MainParentId to root.UpdateGeoformaton, together with the
        /// device identifier from GeoLocation.GetIMIE, the runtime platform, the app version read
        /// by AssemblyInfo and the fixed module label "Delivery".
        /// </summary>
        async void btnGeoLocation_Clicked(object sender, EventArgs e)
        {
            IsBusy = true;
            try
            {

                var data = (MobilePickupDeliveryParentResponse)BindingContext;
                AssemblyInfo assemblyInfo = new AssemblyInfo();
                root.UpdateGeoformaton(data.MainParentId.ToString(), GeoLocation.GetIMIE(), Device.RuntimePlatform, assemblyInfo.GetVersion(), "Delivery");
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the user sees no alert, and IsBusy is still cleared
                // after the catch.
                string sResult = MyLib.ExceptionMessage(ex);
                LoggingHelper.LogException(sResult);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Accepts the current task after the user confirms it, sending the task id, its stored
        /// destination and the device's current location to AcceptTaskAsync.
        /// </summary>
        async void btnAcceptTask_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A hidden button returns at once, before it is disabled; in the template,
                // ShowAccept drives this button's visibility.
                if (btnAcceptTask.IsVisible == false)
                    return;

                // The button stays disabled while the confirmation and the service call are
                // pending, so a second tap cannot submit twice; the cancel, success, failure and
                // exception paths all enable it again.
                btnAcceptTask.IsEnabled = false;

                var data = (MobilePickupDeliveryParentResponse)BindingContext;
                string sReason = "Confirm Accept Task?";

                // DisplayActionSheet returns the text of the tapped option, the cancel text, or
                // null when dismissed, so only an exact "Confirm" goes on; any other result skips
                // straight to enabling the button again.
                string sAction = await DisplayActionSheet($"{sReason}", Constants.CANCEL, "Confirm", null);

                if (sAction == "Confirm")
                {
                    IsBusy = true;
                    // The position string from GeolocationService travels as GoogleLocation next
                    // to the task's own DestinationLocation, so the service receives both the
                    // target and where the device is.
                    var location = await GeolocationService.GetGeoLocationStringAsync();
                    var pickupDelivery = await root._service.GetProxy<IMobilePickupDeliveryService>().AcceptTaskAsync(new MobilePickupDeliveryRequest
                    {
                        PickupDeliveryId = data.PickupDeliveryId,
                        Remarks = string.Empty,
                        DestinationLocation = data.DestinationLocation,
                        GoogleLocation = location
                    });

                    // On success the data is reloaded and the BindingContext is replaced with a
                    // new empty response, which drops the accepted task from the page; the
                    // pickup-delivery tab on root is then hidden.
                    if (pickupDelivery.IsSucceed == true)
                    {
                        LoadData();
                        BindingContext = new MobilePickupDeliveryParentResponse();
                        root.tabPickupDelivery.IsVisible = false;
                    }
                    else
                    {
                        DisplayAlert("Failed To Accept Submission!", "", Constants.CLOSE);
                    }
                    IsBusy = false;
                }
                btnAcceptTask.IsEnabled = true;
            }
            catch (Exception ex)
            {
                // An exception skips the resets in the normal path, so IsBusy and the button are
                // reset here before the message is shown.
                string sResult = MyLib.ExceptionMessage(ex);
                LoggingHelper.LogException(sResult);
                IsBusy = false;
                btnAcceptTask.IsEnabled = true;
                await DisplayAlert(Constants.ERROR, sResult, Constants.CLOSE);
            }
        }

        /// <summary>
        /// Follows the same steps as btnAcceptTask_Clicked but calls RejectTaskAsync with only the
        /// task id and empty remarks; no location or destination is collected.
        /// </summary>
        async void btnRejectTask_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Hidden-button guard as in accept, here tied to the ShowReject binding in the
                // template.
                if (btnRejectTask.IsVisible == false)
                    return;

                btnRejectTask.IsEnabled = false;

                var data = (MobilePickupDeliveryParentResponse)BindingContext;
                string sReason = "Confirm reject Task?";
                string sAction = await DisplayActionSheet($"{sReason}", Constants.CANCEL, "Confirm", null);

                if (sAction == "Confirm")
                {
                    IsBusy = true;
                    var pickupDelivery = await root._service.GetProxy<IMobilePickupDeliveryService>()
                        .RejectTaskAsync(new MobilePickupDeliveryRequest
                        {
                            PickupDeliveryId = data.PickupDeliveryId,
                            Remarks = string.Empty
                        });

                    // A successful reject resets the page the same way an accepted task does:
                    // reload, empty BindingContext, hidden pickup-delivery tab.
                    if (pickupDelivery.IsSucceed == true)
                    {
                        LoadData();
                        BindingContext = new MobilePickupDeliveryParentResponse();
                        root.tabPickupDelivery.IsVisible = false;
                    }
                    else
                    {
                        DisplayAlert("Failed To Reject Submission!", "", Constants.CLOSE);
                    }
                    IsBusy = false;
                }
                btnRejectTask.IsEnabled = true;
            }
            catch (Exception ex)
            {
                string sResult = MyLib.ExceptionMessage(ex);
                LoggingHelper.LogException(sResult);
                IsBusy = false;
                // The button is enabled again here because an exception bypasses the enable call
                // after the confirm block.
                btnRejectTask.IsEnabled = true;
                await DisplayAlert(Constants.ERROR, sResult, Constants.CLOSE);
            }
        }

        /// <summary>
        /// Looks up fulfilment details, maps the returned consignment barcode to a pickup-delivery
        /// id, and branches three ways: the order is not found, it belongs to another task, or it
        /// belongs to the current task.
        /// </summary>
        async void btnScanTask_Clicked(object sender, EventArgs e)
        {
            IsBusy = true;
            try
            {
                var data = "";
                var reqBarcode = await root._service.GetProxy<IFulfillmentOrderMasterService>()
                    .GetFullfillmentDetailsByBarcodeAsync(data);

                // When the service reports failure, its message is shown and the handler stops
                // before any list lookup.
                if (reqBarcode.IsSucceed == false)
                {
                    await DisplayAlert("Error!", reqBarcode.Message, Constants.CLOSE);
                    return;
                }
                MobilePickupDeliveryParentResponse pickupTask = (MobilePickupDeliveryParentResponse)BindingContext;
                // Passing false makes the lookup compare each row's OrderReference with the
                // consignment barcode instead of using MainParentId; 0 means no bound list holds
                // that reference.
                int iMainPickupDeliveryId = CheckIfOrderRefExist(reqBarcode.FullfillmentOrder.ConsignmentBarcode, false);
                if (iMainPickupDeliveryId == 0)
                {
                    await DisplayAlert("Error!", reqBarcode.FullfillmentOrder.ConsignmentBarcode + ": Order is not found.", Constants.CLOSE);
                    return;
                }
                else if (iMainPickupDeliveryId != pickupTask.MainParentId)
                {
                    MobilePickupDeliveryParentResponse pickupTaskNew = (MobilePickupDeliveryParentResponse)BindingContext;
                    int iMainPickupDeliveryIdNew = CheckIfOrderRefExist(reqBarcode.FullfillmentOrder.ConsignmentBarcode, false);
                    if (iMainPickupDeliveryIdNew == 0)
                    {
                        await DisplayAlert("Error!", reqBarcode.FullfillmentOrder.ConsignmentBarcode + ": Order is not found.", Constants.CLOSE);
                        return;
                    }
                    // Reached when the found id differs from the current task's MainParentId. For
                    // example, a match with PickupDeliveryId 61 while MainParentId is 57 lands
                    // here, whereas a match of 57 would open ScanOrderPage instead.
                    string sResult = await DisplayActionSheet($"{reqBarcode.FullfillmentOrder.ConsignmentBarcode}: has matched with: " +
                        $"{pickupTask.OrderId}. confirm Assigned {pickupTask.PickupDeliveryType} for selected {pickupTask.OrderId}?",
                        Constants.CANCEL,
                        Constants.CONFIRM, null);
                    // Only Constants.CONFIRM submits; cancelling or dismissing the sheet returns
                    // without any service call.
                    if (sResult == Constants.CONFIRM)
                    {
                        // The found id goes out as MainPickupDeliveryId with the scanned order's
                        // fulfilment and order ids, and the request is always typed as a delivery
                        // from the mobile module.
                        var status = await root._service.GetProxy<IMobilePickupDeliveryService>().
                            AssignAdditionalAsync(new MobilePickupDeliveryRequest()
                            {
                                MainPickupDeliveryId = iMainPickupDeliveryId,
                                FulfillmentOrderId = reqBarcode.FullfillmentOrder.FulfillmentOrderId,
                                PickupDeliveryType = Constants.DELIVERY,
                                OrderId = reqBarcode.FullfillmentOrder.OrderId,
                                Use = Constants.MODULE_MOBILE
                            });

                        // On success the data is reloaded and a confirmation quoting the current
                        // order reference is shown; on failure the service's ErrorMessage is
                        // displayed.
                        if (status.IsSucceed == true)
                        {
                            LoadData();
                            DisplayAlert("Successed!", $"{reqBarcode.FullfillmentOrder.ConsignmentBarcode}: Order has been added to the same Order Reference: {pickupTask.OrderReference}", Constants.CLOSE);
                        }
                        else
                        {
                            DisplayAlert("Error!", status.ErrorMessage, Constants.CLOSE);
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // When the scanned order maps to the current task, ScanOrderPage opens with an
                    // AssignedCancellationRequest carrying the delivery task type and the current
                    // order's id and reference.
                    AssignedCancellationRequest request = new AssignedCancellationRequest()
                    {
                        Task = Constants.DELIVERY,
                        OrderId = pickupTask.OrderId,
                        OrderReference = pickupTask.OrderReference,
                    };
                    NavigationHelper.NavigateTo(this, $"{nameof(ScanOrderPage)}", request);
                }
            }
            catch (Exception ex)
            {
                // Errors in any branch are logged without an alert, and IsBusy is cleared after
                // the catch.
                string sResult = MyLib.ExceptionMessage(ex);
                LoggingHelper.LogException(sResult);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Returns the PickupDeliveryId of the first matching row, or 0 when nothing matches or a
        /// lookup throws. With the flag false, a row matches when its OrderReference equals
        /// barcode; with true, barcode is ignored and a row matches when its MainParentId equals
        /// the current task's MainParentId.
        /// </summary>
        private int CheckIfOrderRefExist(string barcode, bool bCheckIfMainParentPickupDelivery)
        {
            int iResult = 0;
            try
            {
                // Each list's BindingContext is cast to the request type that list is expected to
                // hold. A null context gives null and that list is skipped, while a context of
                // another type throws InvalidCastException, which the catch turns into 0 because
                // no search has run yet.
                var merchant = (MobileMerchantResponse)listMerchant.BindingContext;
                var data = (MobilePickupDeliveryParentResponse)BindingContext;
                var masterRequest = (MasterPickupDeliveryRequest)listMaster.BindingContext;
                var coreRequest = (MobileCoreDashboardRequest)listCore.BindingContext;
                var preRequest = (MobilePreAdviseRequest)listPreAdvise.BindingContext;
                var stagingRequest = (StagingDeliveryRequest)listStaging.BindingContext;
                var routeRequest = (MobileRouteDashboardRequest)listRoute.BindingContext;
                var refundRequest = (OutletReturnRequest)listRefund.BindingContext;
                var returnMerchantRequest = (OutletReturnRefundRequest)listReturnMerchant.BindingContext;
                var returnMerchantReceivedRequest = (OutletReturnRequest)listReturnMerchantReceived.BindingContext;



                // The master list is searched first whenever it is bound, and any match there
                // wins.
                if (masterRequest != null)
                {
                    if (bCheckIfMainParentPickupDelivery == false)
                    {
                        // FindAll collects every match but only the first is used, so duplicate
                        // references resolve to the earliest row in list order.
                        var result = masterRequest.Masters.FindAll(x => x.OrderReference == barcode);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                    else
                    {
                        var result = masterRequest.Masters.FindAll(x => x.MainParentId == data.MainParentId);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                }

                // The merchant check and its whole else-if chain sit under this condition, so they
                // run only when the master search found nothing. The chain searches merchant if it
                // is bound, and otherwise only the first bound list among core, pre-advise,
                // staging, route, refund, return-to-merchant and received returns. For example,
                // with core and staging both bound and no merchant, a reference present only in
                // staging returns 0, because core is the list searched.
                if (iResult == 0)
                if (merchant != null)
                {
                    if (bCheckIfMainParentPickupDelivery == false)
                    {
                        var result = merchant.Merchants.FindAll(x => x.OrderReference == barcode);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                    else
                    {
                        var result = merchant.Merchants.FindAll(x => x.MainParentId == data.MainParentId);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                }
                else if (coreRequest != null)
                {
                    if (bCheckIfMainParentPickupDelivery == false)
                    {
                        var result = coreRequest.Masters.FindAll(x => x.OrderReference == barcode);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                    else
                    {
                        var result = coreRequest.Masters.FindAll(x => x.MainParentId == data.MainParentId);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                }
                else if (preRequest != null)
                {
                    if (bCheckIfMainParentPickupDelivery == false)
                    {
                        var result = preRequest.Masters.FindAll(x => x.OrderReference == barcode);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                    else
                    {
                        var result = preRequest.Masters.FindAll(x => x.MainParentId == data.MainParentId);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                }
                else if (stagingRequest != null)
                {
                    if (bCheckIfMainParentPickupDelivery == false)
                    {
                        var result = stagingRequest.Deliveries.FindAll(x => x.OrderReference == barcode);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                    else
                    {
                        var result = stagingRequest.Deliveries.FindAll(x => x.MainParentId == data.MainParentId);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                }
                else if (routeRequest != null)
                {
                    if (bCheckIfMainParentPickupDelivery == false)
                    {
                        var result = routeRequest.Masters.FindAll(x => x.OrderReference == barcode);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                    else
                    {
                        var result = routeRequest.Masters.FindAll(x => x.MainParentId == data.MainParentId);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                }
                else if (refundRequest != null)
                {
                    if (bCheckIfMainParentPickupDelivery == false)
                    {
                        var result = refundRequest.Returns.FindAll(x => x.OrderReference == barcode);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                    else
                    {
                        var result = refundRequest.Returns.FindAll(x => x.MainParentId == data.MainParentId);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                }
                else if (returnMerchantRequest != null)
                {
                    if (bCheckIfMainParentPickupDelivery == false)
                    {
                        var result = returnMerchantRequest.Returns.FindAll(x => x.OrderReference == barcode);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                    else
                    {
                        var result = returnMerchantRequest.Returns.FindAll(x => x.MainParentId == data.MainParentId);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                }
                else if (returnMerchantReceivedRequest != null)
                {
                    if (bCheckIfMainParentPickupDelivery == false)
                    {
                        var result = returnMerchantReceivedRequest.Returns.FindAll(x => x.OrderReference == barcode);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                    else
                    {
                        var result = returnMerchantReceivedRequest.Returns.FindAll(x => x.MainParentId == data.MainParentId);
                        iResult = result.Count == 0 ? 0 : result[0].PickupDeliveryId;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure partway through, such as a null collection inside a bound request, is
                // logged, and whatever iResult held at that point is returned.
                string sResult = MyLib.ExceptionMessage(ex);
                LoggingHelper.LogException(sResult);
            }
            return iResult;
        }

        /// <summary>
        /// Hands the current task object to NavigationHelper for CompleteDeliveryPage; IsBusy is
        /// set and cleared around that one call.
        /// </summary>
        async void btnFailedTask_Clicked(object sender, EventArgs e)
        {
            IsBusy = true;

            var data = (MobilePickupDeliveryParentResponse)BindingContext;
            NavigationHelper.NavigateTo(this, nameof(CompleteDeliveryPage), data);

            IsBusy = false;
        }

        /// <summary>
        /// The IsEnabled check and the disable and enable steps bracket the navigation to Pod, so a
        /// click that arrives while the button is disabled does nothing. NavigateTo is not awaited,
        /// so the button is enabled again as soon as that call returns.
        /// </summary>
        void btnPOD_Clicked(object sender, EventArgs e)
        {
            IsBusy = true;
            if (btnPOD.IsEnabled == true)
            {
                btnPOD.IsEnabled = false;

                MobilePickupDeliveryParentResponse data = (MobilePickupDeliveryParentResponse)BindingContext;
                NavigationHelper.NavigateTo(this, nameof(Pod), data);

                btnPOD.IsEnabled = true;
            }
            IsBusy = false;
        }

        private sealed partial class TaskTemplate
        {
            /// <summary>
            /// Builds one task card as a ViewCell. Its labels and lists bind to properties of the
            /// row's item, and its buttons subscribe to the page's click handlers through root, so
            /// every card raises the same page-level handlers.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var primaryColor = Color.FromHex("#3699FF");
                var successColor = Color.FromHex("#1BC5BD");
                var dangerColor = Color.FromHex("#F64E60");
                // All action buttons share the platform's small Button font size taken here.
                var smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));

                var header = new StackLayout { Orientation = StackOrientation.Horizontal };

                var lblChildOrder = new Label { VerticalOptions = LayoutOptions.FillAndExpand };
                // ShowChiledSection and ShowParentSection pick which header label is visible: the
                // child form leads with OrderId and the parent form with MainParentId. With
                // OrderId 1203, OrderReference R55 and ShipmentTypeName Express, the text reads
                // "Order: 1203-R55 Express".
                lblChildOrder.SetBinding(VisualElement.IsVisibleProperty, "ShowChiledSection");
                lblChildOrder.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                lblChildOrder.SetBinding(Label.TextProperty, new MultiBinding
                {
                    StringFormat = "Order: {0}-{1} {2}",
                    Bindings = { new Binding("OrderId"), new Binding("OrderReference"), new Binding("ShipmentTypeName") }
                });
                header.Children.Add(lblChildOrder);

                var lblParentOrder = new Label { VerticalOptions = LayoutOptions.FillAndExpand };
                lblParentOrder.SetBinding(VisualElement.IsVisibleProperty, "ShowParentSection");
                lblParentOrder.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                lblParentOrder.SetBinding(Label.TextProperty, new MultiBinding
                {
                    StringFormat = "Order: {0}-{1} {2}",
                    Bindings = { new Binding("MainParentId"), new Binding("OrderReference"), new Binding("ShipmentTypeName") }
                });
                header.Children.Add(lblParentOrder);

                // The COD and with-return icons show only when their flags are set; ShowCODList
                // also controls the COD list lower in the card.
                var imgCod = new Image { Source = new IconSource { Icon = (Icon)63030, Size = 25, Color = Color.Red } };
                imgCod.SetBinding(VisualElement.IsVisibleProperty, "ShowCODList");
                header.Children.Add(imgCod);

                var imgWithReturn = new Image { Source = new IconSource { Icon = (Icon)61719, Size = 25, Color = primaryColor } };
                imgWithReturn.SetBinding(VisualElement.IsVisibleProperty, "ShowWithReturn");
                header.Children.Add(imgWithReturn);

                var delivery = new StackLayout();

                // Created hidden and given no visibility binding, so the bound PickupDeliveryType
                // text is not shown by this template.
                var lblType = new Label { IsVisible = false, VerticalOptions = LayoutOptions.FillAndExpand };
                lblType.SetBinding(Label.TextProperty, "PickupDeliveryType");
                lblType.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                delivery.Children.Add(lblType);

                var lblDeliveryName = new Label { FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.FillAndExpand };
                lblDeliveryName.SetBinding(Label.TextProperty, "DeliveryName");
                lblDeliveryName.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                delivery.Children.Add(lblDeliveryName);

                // Added straight into its own grid row rather than into the delivery stack.
                var lblConsignee = new Label();
                lblConsignee.SetBinding(Label.TextProperty, "ConsigneeName");
                lblConsignee.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");

                var contact = new StackLayout
                {
                    Spacing = 25,
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.Transparent
                };

                var lblMobile = new Label();
                lblMobile.SetBinding(Label.TextProperty, "ConsigneeContactMobileNumber");
                lblMobile.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                contact.Children.Add(lblMobile);

                var btnCall = new Button
                {
                    StyleId = "btnCall",
                    BackgroundColor = Color.Transparent,
                    WidthRequest = 20,
                    HeightRequest = 20,
                    ImageSource = new IconSource { Icon = (Icon)62900, Size = 25, Color = primaryColor }
                };
                // The call and chat buttons carry the mobile number in ClassId; btnCall_Clicked
                // dials that value, and both handlers treat a null value as missing rights.
                btnCall.SetBinding(Element.ClassIdProperty, "ConsigneeContactMobileNumber");
                btnCall.Clicked += root.btnCall_Clicked;
                contact.Children.Add(btnCall);

                var btnChat = new Button
                {
                    StyleId = "btnChat",
                    BackgroundColor = Color.Transparent,
                    WidthRequest = 20,
                    HeightRequest = 20,
                    ImageSource = new IconSource { Icon = (Icon)62027, Size = 25, Color = Color.Green }
                };
                btnChat.SetBinding(Element.ClassIdProperty, "ConsigneeContactMobileNumber");
                btnChat.Clicked += root.btnChat_Clicked;
                contact.Children.Add(btnChat);

                // RowHeight 70 serves only as a default because HasUnevenRows lets rows size
                // themselves; the height of the whole list comes from CODheight.
                var listCod = new ListView
                {
                    Margin = new Thickness(0),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    RowHeight = 70,
                    HasUnevenRows = true,
                    SeparatorVisibility = SeparatorVisibility.None,
                    SeparatorColor = Color.Transparent,
                    SelectionMode = ListViewSelectionMode.None,
                    ItemTemplate = new DataTemplate(new mn { root = root }.LoadDataTemplate)
                };
                listCod.SetBinding(VisualElement.HeightRequestProperty, "CODheight");
                listCod.SetBinding(VisualElement.IsVisibleProperty, "ShowCODList");
                listCod.SetBinding(ListView.ItemsSourceProperty, "OrderCod");

                // Laid out the same way as the COD list, but bound to CodRefundList, its own
                // height property and the ShowCODRefundList flag.
                var listCodRefund = new ListView
                {
                    Margin = new Thickness(0),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    RowHeight = 70,
                    HasUnevenRows = true,
                    SeparatorVisibility = SeparatorVisibility.None,
                    SeparatorColor = Color.Transparent,
                    SelectionMode = ListViewSelectionMode.None,
                    ItemTemplate = new DataTemplate(new mo { root = root }.LoadDataTemplate)
                };
                listCodRefund.SetBinding(VisualElement.HeightRequestProperty, "CodRefundheight");
                listCodRefund.SetBinding(VisualElement.IsVisibleProperty, "ShowCODRefundList");
                listCodRefund.SetBinding(ListView.ItemsSourceProperty, "CodRefundList");

                var lblInstructions = new Label { VerticalOptions = LayoutOptions.FillAndExpand };
                lblInstructions.SetBinding(Label.TextProperty, "PickupSpecialInstructions");
                lblInstructions.SetBinding(VisualElement.IsVisibleProperty, "ShowPickupSpecialInstructions");
                lblInstructions.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");

                var actions = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(0)
                };

                // The geolocation and POD buttons have no visibility binding, so they appear on
                // every card, while accept, reject, scan and failed follow their Show flags.
                var btnGeoLocation = new Button
                {
                    StyleId = "btnGeoLocation",
                    HeightRequest = 40,
                    WidthRequest = 40,
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 2, 0, 2),
                    BackgroundColor = primaryColor,
                    Text = "",
                    FontSize = smallFontSize,
                    CornerRadius = 8,
                    ImageSource = new IconSource { Icon = (Icon)63052, Size = 18, Color = Color.White }
                };
                btnGeoLocation.Clicked += root.btnGeoLocation_Clicked;
                actions.Children.Add(btnGeoLocation);

                var btnAcceptTask = new Button
                {
                    StyleId = "btnAcceptTask",
                    HeightRequest = 40,
                    Margin = new Thickness(0, 2, 0, 2),
                    BackgroundColor = successColor,
                    Text = "Accept",
                    FontSize = smallFontSize,
                    CornerRadius = 8,
                    ImageSource = new IconSource { Icon = (Icon)63027, Size = 18, Color = Color.White }
                };
                btnAcceptTask.Clicked += root.btnAcceptTask_Clicked;
                // This binding also gates the handler, which returns early when the button is
                // hidden; the reject button below works the same way with ShowReject.
                btnAcceptTask.SetBinding(VisualElement.IsVisibleProperty, "ShowAccept");
                actions.Children.Add(btnAcceptTask);

                var btnRejectTask = new Button
                {
                    StyleId = "btnRejectTask",
                    HeightRequest = 40,
                    Margin = new Thickness(0, 2, 0, 2),
                    BackgroundColor = dangerColor,
                    Text = "Reject",
                    FontSize = smallFontSize,
                    CornerRadius = 8,
                    ImageSource = new IconSource { Icon = (Icon)63065, Size = 18, Color = Color.White }
                };
                btnRejectTask.Clicked += root.btnRejectTask_Clicked;
                btnRejectTask.SetBinding(VisualElement.IsVisibleProperty, "ShowReject");
                actions.Children.Add(btnRejectTask);

                var btnScanTask = new Button
                {
                    StyleId = "btnScanTask",
                    HeightRequest = 40,
                    Margin = new Thickness(0, 2, 0, 2),
                    BackgroundColor = Color.Black,
                    Text = "Scan",
                    FontSize = smallFontSize,
                    CornerRadius = 8,
                    ImageSource = new IconSource { Icon = (Icon)62977, Size = 18, Color = Color.White }
                };
                btnScanTask.Clicked += root.btnScanTask_Clicked;
                btnScanTask.SetBinding(VisualElement.IsVisibleProperty, "ShowScan");
                actions.Children.Add(btnScanTask);

                var btnFailedTask = new Button
                {
                    StyleId = "btnFailedTask",
                    HeightRequest = 40,
                    Margin = new Thickness(0, 2, 0, 2),
                    BackgroundColor = dangerColor,
                    Text = "Failed",
                    FontSize = smallFontSize,
                    CornerRadius = 8,
                    ImageSource = new IconSource { Icon = (Icon)63015, Size = 18, Color = Color.White }
                };
                btnFailedTask.Clicked += root.btnFailedTask_Clicked;
                btnFailedTask.SetBinding(VisualElement.IsVisibleProperty, "ShowFailed");
                actions.Children.Add(btnFailedTask);

                var btnPOD = new Button
                {
                    StyleId = "btnPOD",
                    HeightRequest = 40,
                    WidthRequest = 40,
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 2, 0, 2),
                    BackgroundColor = primaryColor,
                    Text = "",
                    FontSize = smallFontSize,
                    CornerRadius = 8,
                    ImageSource = new IconSource { Icon = (Icon)61984, Size = 18, Color = Color.White }
                };
                btnPOD.Clicked += root.btnPOD_Clicked;
                actions.Children.Add(btnPOD);

                // The failure status name fills the last grid row, which has a fixed height of 20.
                var lblFailureStatus = new Label
                {
                    Padding = new Thickness(0),
                    TextColor = dangerColor
                };
                lblFailureStatus.SetBinding(Label.TextProperty, "PickupDeliveryFailureStatusName");
                lblFailureStatus.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");

                // Nine rows, one for each block added below in order: eight size to their content
                // and the last is fixed at 20.
                var grid = new Grid
                {
                    BackgroundColor = Color.Transparent,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = 20 }
                    }
                };
                grid.Children.Add(header, 0, 0);
                grid.Children.Add(delivery, 0, 1);
                grid.Children.Add(lblConsignee, 0, 2);
                grid.Children.Add(contact, 0, 3);
                grid.Children.Add(listCod, 0, 4);
                grid.Children.Add(listCodRefund, 0, 5);
                grid.Children.Add(lblInstructions, 0, 6);
                grid.Children.Add(actions, 0, 7);
                grid.Children.Add(lblFailureStatus, 0, 8);

                var frame = new Frame
                {
                    CornerRadius = 8,
                    BackgroundColor = Color.White,
                    Margin = new Thickness(5),
                    Padding = new Thickness(5),
                    Content = grid
                };

                // The cell's ClassId carries the row's PickupDeliveryId.
                var cell = new ViewCell { View = frame };
                cell.SetBinding(Element.ClassIdProperty, "PickupDeliveryId");

                // A NameScope for each cell registers every button under its StyleId, so the
                // buttons can be found by name within that cell. The StyleId values must stay
                // distinct, because registering the same name twice in one scope throws.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                foreach (var button in new[] { btnCall, btnChat, btnGeoLocation, btnAcceptTask, btnRejectTask, btnScanTask, btnFailedTask, btnPOD })
                {
                    nameScope.RegisterName(button.StyleId, button);
                }

                return cell;
            }
        }
    }
}
