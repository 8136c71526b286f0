/*
 * Builds one list cell for a transfer task group: a white rounded frame with a header row of bound
 * labels (count, zone, bins) above a row of action buttons. Every binding uses a string property
 * path that resolves against the cell's binding context. The Accept, Reject and Bulk Scan buttons
 * show or hide per item, while Orders is always shown. Each button's Clicked event goes to a
 * page-level handler shared by all rows.
 */
using Microsoft.Maui.Controls.Shapes;
using Xamarin.Forms.Bootstrap.Icons;

namespace ZenvoNo.Mobile.Views
{
    public partial class TransferPage : ContentPage
    {
        /// <summary>
        /// These are raw integers cast to the icon enum. Every cell this method builds reuses them,
        /// and each one sets the glyph on one button.
        /// </summary>
        private const Icon OrdersIcon = (Icon)61991;
        private const Icon AcceptIcon = (Icon)63027;
        private const Icon RejectIcon = (Icon)63065;
        private const Icon ScanIcon = (Icon)62977;

        /// <summary>
        /// Each call builds a fresh set of controls and attaches the four handlers again, so no row
        /// shares a control with another. The property paths are plain strings, so a misspelled or
        /// renamed item property fails silently and leaves the label empty or the button visible.
        /// </summary>
        private ViewCell CreateTaskGroupCell()
        {
            var headerLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            var countLabel = new Label { TextColor = Colors.Red, FontAttributes = FontAttributes.Bold };
            // Shows the bound value's string form, in bold red, ahead of the zone name.
            countLabel.SetBinding(Label.TextProperty, "Count");
            headerLayout.Children.Add(countLabel);

            var zoneLabel = new Label { FontAttributes = FontAttributes.Bold };
            zoneLabel.SetBinding(Label.TextProperty, "ZoneName");
            headerLayout.Children.Add(zoneLabel);

            // This dash is fixed text, so the header still shows it when ZoneName or BinsName is
            // empty.
            headerLayout.Children.Add(new Label { Text = "-", FontAttributes = FontAttributes.Bold });

            var binsLabel = new Label { FontAttributes = FontAttributes.Bold };
            binsLabel.SetBinding(Label.TextProperty, "BinsName");
            headerLayout.Children.Add(binsLabel);

            // All four buttons share this single size, taken from the platform's named Small size
            // for buttons, so their text matches.
            double smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));

            var btnViewTaskGroup = new Button
            {
                StyleId = "btnViewTaskGroup",
                HeightRequest = 40,
                Margin = new Thickness(0, 2, 0, 2),
                BackgroundColor = Color.FromHex("#2196F3"),
                Text = "Orders",
                FontSize = smallFontSize,
                CornerRadius = 8,
                ImageSource = new IconSource { Icon = OrdersIcon, Size = 18, Color = Colors.White }
            };
            // The handler is a page method shared by every row, so the row it belongs to has to
            // come from the sender or its context, not from the handler itself.
            btnViewTaskGroup.Clicked += btnViewTaskGroup_Clicked;

            var btnAcceptTaskGroup = new Button
            {
                StyleId = "btnAcceptTaskGroup",
                HeightRequest = 35,
                Margin = new Thickness(0, 2, 0, 2),
                BackgroundColor = Color.FromHex("#1BC5BD"),
                Text = "Accept",
                FontSize = smallFontSize,
                CornerRadius = 8,
                ImageSource = new IconSource { Icon = AcceptIcon, Size = 18, Color = Colors.White }
            };
            btnAcceptTaskGroup.Clicked += btnAcceptTaskGroup_Clicked;
            // If the item has no ShowAccept property, the binding finds nothing and IsVisible
            // keeps its default of true.
            btnAcceptTaskGroup.SetBinding(VisualElement.IsVisibleProperty, "ShowAccept");

            var btnRejectTaskGroup = new Button
            {
                StyleId = "btnRejectTaskGroup",
                HeightRequest = 35,
                Margin = new Thickness(0, 2, 0, 2),
                BackgroundColor = Color.FromHex("#F64E60"),
                Text = "Reject",
                FontSize = smallFontSize,
                CornerRadius = 8,
                ImageSource = new IconSource { Icon = RejectIcon, Size = 18, Color = Colors.White }
            };
            btnRejectTaskGroup.Clicked += btnRejectTaskGroup_Clicked;
            btnRejectTaskGroup.SetBinding(VisualElement.IsVisibleProperty, "ShowReject");

            var btnScanTaskGroup = new Button
            {
                StyleId = "btnScanTaskGroup",
                HeightRequest = 40,
                Margin = new Thickness(0, 2, 0, 2),
                BackgroundColor = Colors.Black,
                Text = "Bulk Scan",
                FontSize = smallFontSize,
                CornerRadius = 8,
                ImageSource = new IconSource { Icon = ScanIcon, Size = 18, Color = Colors.White }
            };
            btnScanTaskGroup.Clicked += btnScanTaskGroup_Clicked;
            btnScanTaskGroup.SetBinding(VisualElement.IsVisibleProperty, "ShowScan");

            // EndAndExpand takes up the leftover width and pushes Accept, Reject and Bulk Scan to
            // the right edge, leaving Orders on the left.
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
            contentLayout.Children.Add(buttonLayout);

            var frame = new Frame
            {
                CornerRadius = 8,
                BackgroundColor = Colors.White,
                Margin = new Thickness(2),
                Padding = new Thickness(5),
                Content = contentLayout
            };

            var cell = new ViewCell { View = frame };
            // ClassId copies the item's ShipperId onto the cell, so the cell itself carries that
            // value.
            cell.SetBinding(Element.ClassIdProperty, "ShipperId");
            return cell;
        }
    }
}
