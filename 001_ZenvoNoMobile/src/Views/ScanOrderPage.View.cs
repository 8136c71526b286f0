/*
 * Builds the order scan page in code: camera scanner, manual code entry, hidden order card, and a
 * loading overlay added last so it covers the page.
 */
using Microsoft.Maui.Layouts;
using Rectangle = Microsoft.Maui.Graphics.Rect;
using Xamarin.Forms.Bootstrap.Icons;

namespace ZenvoNo.Mobile.Views
{
    public partial class ScanOrderPage : ContentPage
    {
        private void InitializeComponent()
        {
            var accentColor = Color.FromRgba(0.21176470816135406, 0.6000000238418579, 1.0, 1.0);
            var dangerColor = Color.FromRgba(0.9647058844566345, 0.30588236451148987, 0.3764705955982208, 1.0);
            var successColor = Color.FromRgba(0.10588235408067703, 0.772549033164978, 0.7411764860153198, 1.0);

            Shell.SetNavBarIsVisible(this, false);
            SetValue(Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            var grdMain = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["Background"]
            };
            var stkMain = new StackLayout();

            lblTitle = new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = "Scan Barcode",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            stkMain.Children.Add(lblTitle);

            CameraFrame = new Frame
            {
                HeightRequest = 180.0,
                BackgroundColor = (Color)Application.Current.Resources["Background"],
                Padding = new Thickness(5.0)
            };
            BarcodeScanner = new ZXing.Net.Mobile.Forms.ZXingScannerView
            {
                IsAnalyzing = false,
                IsTorchOn = false,
                IsEnabled = false,
                IsScanning = false
            };
            BarcodeScanner.OnScanResult += ZXingScannerView_OnScanResult;
            CameraFrame.Content = BarcodeScanner;
            stkMain.Children.Add(CameraFrame);

            ManualScan = new Frame
            {
                Padding = new Thickness(5.0),
                BackgroundColor = (Color)Application.Current.Resources["Primary"]
            };
            ScanArea = new Frame
            {
                Padding = new Thickness(0.0),
                WidthRequest = 180.0
            };
            txtCode = new Entry
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry))
            };
            ScanArea.Content = txtCode;
            var stkScanArea = new StackLayout();
            stkScanArea.Children.Add(ScanArea);
            ManualScan.Content = stkScanArea;
            stkMain.Children.Add(ManualScan);

            lblScannedCode = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 14.0
            };
            stkMain.Children.Add(lblScannedCode);

            lblErrorMessage = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18.0,
                IsVisible = false,
                TextColor = Colors.Red
            };
            stkMain.Children.Add(lblErrorMessage);

            MainView = new ScrollView
            {
                IsVisible = false,
                Orientation = ScrollOrientation.Vertical
            };
            var stkOrderLayout = new Frame
            {
                CornerRadius = 8f,
                BackgroundColor = Color.FromRgba(1.0, 1.0, 1.0, 1.0),
                Margin = new Thickness(5.0, 5.0, 5.0, 5.0),
                Padding = new Thickness(5.0)
            };
            var stkOrderDetails = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };

            var stkWithReturnLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            var lblOrderTitle = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Text = "Order: ",
                FontAttributes = FontAttributes.Bold
            };
            lblOrderTitle.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
            stkWithReturnLayout.Children.Add(lblOrderTitle);
            OrderNumber = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            OrderNumber.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
            stkWithReturnLayout.Children.Add(OrderNumber);
            WithReturn = new Image
            {
                IsVisible = false,
                Source = new IconSource
                {
                    Icon = (Icon)61719,
                    Size = 25.0,
                    Color = accentColor
                }
            };
            stkWithReturnLayout.Children.Add(WithReturn);
            stkOrderDetails.Children.Add(stkWithReturnLayout);

            var stkShipperLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            var lblShipperTitle = new Label
            {
                Text = "Shipper: ",
                FontAttributes = FontAttributes.Bold
            };
            lblShipperTitle.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
            stkShipperLayout.Children.Add(lblShipperTitle);
            ShipperName = new Label();
            ShipperName.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
            stkShipperLayout.Children.Add(ShipperName);
            stkOrderDetails.Children.Add(stkShipperLayout);

            var stkShipperContactInfoLayout = new StackLayout
            {
                Spacing = 25.0,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Colors.Transparent
            };
            ShipperContactMobileNumber = new Label();
            ShipperContactMobileNumber.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
            stkShipperContactInfoLayout.Children.Add(ShipperContactMobileNumber);
            btnCall = new Button
            {
                BackgroundColor = Colors.Transparent,
                WidthRequest = 20.0,
                HeightRequest = 20.0,
                ImageSource = new IconSource
                {
                    Icon = (Icon)62900,
                    Size = 25.0,
                    Color = accentColor
                }
            };
            btnCall.Clicked += btnCall_Clicked;
            stkShipperContactInfoLayout.Children.Add(btnCall);
            btnChat = new Button
            {
                BackgroundColor = Colors.Transparent,
                WidthRequest = 20.0,
                HeightRequest = 20.0,
                ImageSource = new IconSource
                {
                    Icon = (Icon)62027,
                    Size = 25.0,
                    Color = Colors.Green
                }
            };
            btnChat.Clicked += btnChat_Clicked;
            stkShipperContactInfoLayout.Children.Add(btnChat);
            stkOrderDetails.Children.Add(stkShipperContactInfoLayout);

            PickupSpecialInstructions = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            PickupSpecialInstructions.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
            stkOrderDetails.Children.Add(PickupSpecialInstructions);

            PickupDeliveryType = new Label
            {
                IsVisible = false,
                FontAttributes = FontAttributes.Bold,
                Text = "D/P",
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            PickupDeliveryType.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
            stkOrderDetails.Children.Add(PickupDeliveryType);

            lblDate = new Label
            {
                TextColor = accentColor,
                FontAttributes = FontAttributes.Bold
            };
            stkOrderDetails.Children.Add(lblDate);

            CityName = new Label
            {
                TextColor = accentColor
            };
            CityName.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
            stkOrderDetails.Children.Add(CityName);

            var stkConsigneeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            var lblConsigneeTitle = new Label
            {
                Text = "Consignee: ",
                FontAttributes = FontAttributes.Bold
            };
            lblConsigneeTitle.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
            stkConsigneeLayout.Children.Add(lblConsigneeTitle);
            ConsigneeName = new Label();
            ConsigneeName.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
            stkConsigneeLayout.Children.Add(ConsigneeName);
            stkOrderDetails.Children.Add(stkConsigneeLayout);

            var stkConsigneeContactInfoLayout = new StackLayout
            {
                Spacing = 25.0,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Colors.Transparent
            };
            ConsigneeContactMobileNumber = new Label();
            ConsigneeContactMobileNumber.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
            stkConsigneeContactInfoLayout.Children.Add(ConsigneeContactMobileNumber);
            btnCallConsignee = new Button
            {
                BackgroundColor = Colors.Transparent,
                WidthRequest = 20.0,
                HeightRequest = 20.0,
                ImageSource = new IconSource
                {
                    Icon = (Icon)62900,
                    Size = 25.0,
                    Color = accentColor
                }
            };
            btnCallConsignee.Clicked += btnCall_Clicked;
            stkConsigneeContactInfoLayout.Children.Add(btnCallConsignee);
            btnChatConsignee = new Button
            {
                BackgroundColor = Colors.Transparent,
                WidthRequest = 20.0,
                HeightRequest = 20.0,
                ImageSource = new IconSource
                {
                    Icon = (Icon)62027,
                    Size = 25.0,
                    Color = Colors.Green
                }
            };
            btnChatConsignee.Clicked += btnChat_Clicked;
            stkConsigneeContactInfoLayout.Children.Add(btnChatConsignee);
            stkOrderDetails.Children.Add(stkConsigneeContactInfoLayout);

            DeliverySpecialInstructions = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(DeliverySpecialInstructions, 4);
            DeliverySpecialInstructions.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
            stkOrderDetails.Children.Add(DeliverySpecialInstructions);

            var scrlPickupNavButton = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal
            };
            Grid.SetRow(scrlPickupNavButton, 5);
            var stkPickupNavButton = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Colors.Transparent,
                Padding = new Thickness(0.0)
            };

            btnGeoLocation = new Button
            {
                HeightRequest = 40.0,
                WidthRequest = 40.0,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0.0, 2.0, 0.0, 2.0),
                BackgroundColor = accentColor,
                Text = "",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                CornerRadius = 8,
                ImageSource = new IconSource
                {
                    Icon = (Icon)63052,
                    Size = 18.0,
                    Color = Colors.White
                }
            };
            btnGeoLocation.Clicked += btnGeoLocation_Clicked;
            stkPickupNavButton.Children.Add(btnGeoLocation);

            btnAcceptTask = new Button
            {
                HeightRequest = 40.0,
                Margin = new Thickness(0.0, 2.0, 0.0, 2.0),
                BackgroundColor = successColor,
                Text = "Accept",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                CornerRadius = 8,
                ImageSource = new IconSource
                {
                    Icon = (Icon)63027,
                    Size = 18.0,
                    Color = Colors.White
                }
            };
            stkPickupNavButton.Children.Add(btnAcceptTask);

            btnRejectTask = new Button
            {
                HeightRequest = 40.0,
                Margin = new Thickness(0.0, 2.0, 0.0, 2.0),
                BackgroundColor = dangerColor,
                Text = "Reject",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                CornerRadius = 8,
                ImageSource = new IconSource
                {
                    Icon = (Icon)63065,
                    Size = 18.0,
                    Color = Colors.White
                }
            };
            stkPickupNavButton.Children.Add(btnRejectTask);

            btnScanTask = new Button
            {
                HeightRequest = 40.0,
                Margin = new Thickness(0.0, 2.0, 0.0, 2.0),
                BackgroundColor = Colors.Black,
                Text = "Scan",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                CornerRadius = 8,
                ImageSource = new IconSource
                {
                    Icon = (Icon)62977,
                    Size = 18.0,
                    Color = Colors.White
                }
            };
            btnScanTask.Clicked += btnScanTask_Clicked;
            stkPickupNavButton.Children.Add(btnScanTask);

            btnFailedTask = new Button
            {
                HeightRequest = 40.0,
                Margin = new Thickness(0.0, 2.0, 0.0, 2.0),
                BackgroundColor = dangerColor,
                Text = "Failed",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                CornerRadius = 8,
                ImageSource = new IconSource
                {
                    Icon = (Icon)63015,
                    Size = 18.0,
                    Color = Colors.White
                }
            };
            btnFailedTask.Clicked += btnFailedTask_Clicked;
            stkPickupNavButton.Children.Add(btnFailedTask);

            scrlPickupNavButton.Content = stkPickupNavButton;
            stkOrderDetails.Children.Add(scrlPickupNavButton);

            PickupDeliveryFailureStatusName = new Label
            {
                Padding = new Thickness(0.0),
                TextColor = dangerColor
            };
            Grid.SetRow(PickupDeliveryFailureStatusName, 6);
            PickupDeliveryFailureStatusName.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
            stkOrderDetails.Children.Add(PickupDeliveryFailureStatusName);

            lblBinName = new Label();
            stkOrderDetails.Children.Add(lblBinName);

            lblTransferName = new Label
            {
                TextColor = accentColor,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };
            stkOrderDetails.Children.Add(lblTransferName);

            stkOrderLayout.Content = stkOrderDetails;
            MainView.Content = stkOrderLayout;
            stkMain.Children.Add(MainView);
            grdMain.Children.Add(stkMain);

            Loading = new AbsoluteLayout
            {
                IsVisible = false,
                Padding = new Thickness(0.0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var contentView = new ContentPresenter();
            AbsoluteLayout.SetLayoutBounds(contentView, new Rectangle(1.0, 1.0, 1.0, 1.0));
            AbsoluteLayout.SetLayoutFlags(contentView, AbsoluteLayoutFlags.All);
            Loading.Children.Add(contentView);
            var activity = new ActivityIndicator
            {
                Color = Colors.Red,
                IsRunning = true
            };
            AbsoluteLayout.SetLayoutBounds(activity, new Rectangle(0.5, 0.5, 50.0, 50.0));
            AbsoluteLayout.SetLayoutFlags(activity, AbsoluteLayoutFlags.PositionProportional);
            Loading.Children.Add(activity);
            grdMain.Children.Add(Loading);

            Content = grdMain;
        }
    }
}
