/*
 * Builds, in code, the list cell that shows one task group on the page. The cell stacks two header
 * rows that the bound item shows or hides through its flags, then a button row with an Orders
 * button on the left and Accept, Reject and Bulk Scan buttons pushed to the right. Two static
 * helpers build the bold bound labels and the styled icon buttons. All bindings resolve against
 * the cell's binding context, which is the list item.
 */
using Microsoft.Maui.Controls.Shapes;
using System;
using ZenvoNo.Mobile.ViewModels;
using ZenvoNo.Mobile.Views;
using Xamarin.Forms.Bootstrap.Icons;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RtsPage : ContentPage
    {
        /// <summary>
        /// Each call returns a new cell tree, so every row gets its own labels and buttons bound to
        /// its own item.
        /// </summary>
        private ViewCell CreateTaskGroupCell()
        {
            // Checkout header, shown only when the item's ShowCheckOutGrouping is true; it reads
            // as a red count followed by "ZoneName - BinsName".
            var checkOutGrouping = new StackLayout { Orientation = StackOrientation.Horizontal };
            checkOutGrouping.SetBinding(VisualElement.IsVisibleProperty, "ShowCheckOutGrouping");
            checkOutGrouping.Children.Add(CreateBoundLabel("Count", Colors.Red));
            checkOutGrouping.Children.Add(CreateBoundLabel("ZoneName"));
            checkOutGrouping.Children.Add(new Label { Text = "-", FontAttributes = FontAttributes.Bold });
            checkOutGrouping.Children.Add(CreateBoundLabel("BinsName"));

            // Delivery header, a red count followed by the shipper name. Both headers sit in the
            // same stack, so the two Show flags decide which ones appear.
            var deliveryGrouping = new StackLayout { Orientation = StackOrientation.Horizontal };
            deliveryGrouping.SetBinding(VisualElement.IsVisibleProperty, "ShowDeliveryGrouping");
            deliveryGrouping.Children.Add(CreateBoundLabel("Count", Colors.Red));
            deliveryGrouping.Children.Add(CreateBoundLabel("ShipperName"));

            // The Orders button has no visibility binding, so it appears in every row. It is 40
            // high, while Accept and Reject are 35.
            var btnViewTaskGroup = CreateTaskGroupButton("btnViewTaskGroup", "Orders", Color.FromHex("#2196F3"), 40d, Icon.CardList, btnViewTaskGroup_Clicked);

            var btnAcceptTaskGroup = CreateTaskGroupButton("btnAcceptTaskGroup", "Accept", Color.FromHex("#1BC5BD"), 35d, Icon.CheckLg, btnAcceptTaskGroup_Clicked);
            btnAcceptTaskGroup.SetBinding(VisualElement.IsVisibleProperty, "ShowAccept");

            var btnRejectTaskGroup = CreateTaskGroupButton("btnRejectTaskGroup", "Reject", Color.FromHex("#F64E60"), 35d, Icon.XLg, btnRejectTaskGroup_Clicked);
            btnRejectTaskGroup.SetBinding(VisualElement.IsVisibleProperty, "ShowReject");

            var btnScanTaskGroup = CreateTaskGroupButton("btnScanTaskGroup", "Bulk Scan", Colors.Black, 40d, Icon.UpcScan, btnScanTaskGroup_Clicked);
            btnScanTaskGroup.SetBinding(VisualElement.IsVisibleProperty, "ShowScan");

            // EndAndExpand takes the row's spare width and pushes this action group to the right
            // edge, keeping Orders at the left.
            var taskGroupActions = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            taskGroupActions.Children.Add(btnAcceptTaskGroup);
            taskGroupActions.Children.Add(new Line());
            taskGroupActions.Children.Add(new Line());
            taskGroupActions.Children.Add(btnRejectTaskGroup);
            taskGroupActions.Children.Add(btnScanTaskGroup);

            var buttonRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Colors.Transparent,
                Padding = new Thickness(0d)
            };
            Grid.SetRow(buttonRow, 5);
            buttonRow.Children.Add(btnViewTaskGroup);
            buttonRow.Children.Add(taskGroupActions);

            var content = new StackLayout();
            content.Children.Add(checkOutGrouping);
            content.Children.Add(deliveryGrouping);
            content.Children.Add(buttonRow);

            var frame = new Frame
            {
                CornerRadius = 8f,
                BackgroundColor = Colors.White,
                Margin = new Thickness(2d),
                Padding = new Thickness(5d),
                Content = content
            };

            var cell = new ViewCell { View = frame };
            // ClassId takes the item's ShipperId, which tags each row's cell with an identifier
            // from its data.
            cell.SetBinding(Element.ClassIdProperty, "ShipperId");
            return cell;
        }

        /// <summary>
        /// Makes a bold label whose Text is bound to the given property path.
        /// </summary>
        private static Label CreateBoundLabel(string path, Color? textColor = null)
        {
            var label = new Label { FontAttributes = FontAttributes.Bold };
            // When no color is passed, the label keeps its default text color. The counts pass
            // red.
            if (textColor != null)
            {
                label.TextColor = textColor;
            }
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>
        /// Makes a rounded button with a white 18-point icon and small text on the given color. The
        /// style id is the same in every row, so it names the button's role rather than its row.
        /// </summary>
        private static Button CreateTaskGroupButton(string styleId, string text, Color backgroundColor, double height, Icon icon, EventHandler clicked)
        {
            var button = new Button
            {
                StyleId = styleId,
                HeightRequest = height,
                Margin = new Thickness(0d, 2d, 0d, 2d),
                BackgroundColor = backgroundColor,
                Text = text,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                CornerRadius = 8,
                ImageSource = new IconSource
                {
                    Icon = icon,
                    Size = 18d,
                    Color = Colors.White
                }
            };
            // Each call attaches the given page handler to a new button, so one handler serves
            // that button in every row built.
            button.Clicked += clicked;
            return button;
        }
    }
}
