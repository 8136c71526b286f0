/*
 * Builds in code the list cell for one shipper's group of pickup tasks: a red count and the
 * shipper name on one row, the city below, then a row of action buttons in a white rounded frame.
 * Every binding path is read from the row's item, so that item must expose ShipperId, Count,
 * ShipperName, ShipperAddressCity and the ShowAccept, ShowReject, ShowScan and ShowFailed flags.
 * Each button comes from CreateTaskGroupButton, which gives it a white icon and one of this page's
 * click handlers.
 */
using Microsoft.Maui.Controls.Shapes;
using System;
using Xamarin.Forms.Bootstrap.Icons;
using System.Timers;
using ZXing.Net.Mobile.Forms;
using Plugin.SimpleAudioPlayer;

namespace ZenvoNo.Mobile.Views
{
    public partial class PickupPage : ContentPage
    {
        /// <summary>
        /// Static, so the icon values are shared by every cell the page builds rather than made
        /// again for each row.
        /// </summary>
        private static readonly Icon OrdersIcon = (Icon)61991;
        private static readonly Icon AcceptIcon = (Icon)63027;
        private static readonly Icon RejectIcon = (Icon)63065;
        private static readonly Icon ScanIcon = (Icon)62977;
        private static readonly Icon FailedIcon = (Icon)63015;

        private ViewCell CreateTaskGroupCell()
        {
            var cell = new ViewCell();
            // The item's ShipperId travels on the cell as its ClassId, so the row's shipper can be
            // read from the cell element itself.
            cell.SetBinding(Element.ClassIdProperty, "ShipperId");

            var lblCount = new Label
            {
                TextColor = Colors.Red,
                FontAttributes = FontAttributes.Bold
            };
            lblCount.SetBinding(Label.TextProperty, "Count");

            var lblShipperName = new Label
            {
                FontAttributes = FontAttributes.Bold
            };
            lblShipperName.SetBinding(Label.TextProperty, "ShipperName");

            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            headerLayout.Children.Add(lblCount);
            headerLayout.Children.Add(lblShipperName);

            var lblShipperCity = new Label
            {
                FontAttributes = FontAttributes.Bold
            };
            lblShipperCity.SetBinding(Label.TextProperty, "ShipperAddressCity");

            // The Orders button has no visibility binding, so it shows for every group; the other
            // four depend on the item's flags.
            var btnViewTaskGroup = CreateTaskGroupButton("Orders", Color.FromHex("#2196F3"), 40d, OrdersIcon, btnViewTaskGroup_Clicked);

            var btnAcceptTaskGroup = CreateTaskGroupButton("Accept", Color.FromHex("#1BC5BD"), 35d, AcceptIcon, btnAcceptTaskGroup_Clicked);
            // Shown only while the item's ShowAccept is true; a hidden child takes no space in the
            // StackLayout, so the remaining buttons close up.
            btnAcceptTaskGroup.SetBinding(VisualElement.IsVisibleProperty, "ShowAccept");

            var btnRejectTaskGroup = CreateTaskGroupButton("Reject", Color.FromHex("#F64E60"), 35d, RejectIcon, btnRejectTaskGroup_Clicked);
            btnRejectTaskGroup.SetBinding(VisualElement.IsVisibleProperty, "ShowReject");

            var btnScanTaskGroup = CreateTaskGroupButton("Bulk Scan", Colors.Black, 40d, ScanIcon, btnScanTaskGroup_Clicked);
            btnScanTaskGroup.SetBinding(VisualElement.IsVisibleProperty, "ShowScan");

            var btnFailedTaskGroup = CreateTaskGroupButton("Failed", Color.FromHex("#F64E60"), 40d, FailedIcon, btnFailedTaskGroup_Clicked);
            btnFailedTaskGroup.SetBinding(VisualElement.IsVisibleProperty, "ShowFailed");

            // EndAndExpand lets this layout take the space left beside the Orders button and packs
            // the action buttons at its far end.
            var actionLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            actionLayout.Children.Add(btnAcceptTaskGroup);
            actionLayout.Children.Add(new Line());
            actionLayout.Children.Add(new Line());
            actionLayout.Children.Add(btnRejectTaskGroup);
            actionLayout.Children.Add(btnScanTaskGroup);
            actionLayout.Children.Add(btnFailedTaskGroup);

            var buttonLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Colors.Transparent,
                Padding = new Thickness(0)
            };
            Grid.SetRow(buttonLayout, 5);
            buttonLayout.Children.Add(btnViewTaskGroup);
            buttonLayout.Children.Add(actionLayout);

            var contentLayout = new StackLayout();
            contentLayout.Children.Add(headerLayout);
            contentLayout.Children.Add(lblShipperCity);
            contentLayout.Children.Add(buttonLayout);

            var frame = new Frame
            {
                CornerRadius = 8f,
                BackgroundColor = Colors.White,
                Margin = new Thickness(2),
                Padding = new Thickness(5),
                Content = contentLayout
            };

            cell.View = frame;
            return cell;
        }

        /// <summary>
        /// Builds one rounded button with the given text, colour, height and icon, and wires the
        /// click handler, so the five buttons differ only in these arguments.
        /// </summary>
        private Button CreateTaskGroupButton(string text, Color backgroundColor, double height, Icon icon, EventHandler clicked)
        {
            var iconSource = new IconSource();
            iconSource.SetValue(IconSource.IconProperty, icon);
            // White at size 18 so the icon stands out on each coloured background.
            iconSource.Size = 18;
            iconSource.Color = Colors.White;

            var button = new Button
            {
                HeightRequest = height,
                Margin = new Thickness(0, 2, 0, 2),
                BackgroundColor = backgroundColor,
                Text = text,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                CornerRadius = 8,
                ImageSource = iconSource
            };
            // The same page handler is attached to the matching button in every cell, so inside
            // the handler rows can be told apart only from the sender.
            button.Clicked += clicked;
            return button;
        }
    }
}
