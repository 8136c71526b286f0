/*
 * Builds, in code, the list cell that shows one task group on the delivery page. Each label and
 * button visibility is bound by property name to the item behind the cell, and each button's
 * Clicked event is wired to a page handler. The top row shows the count (in red), the zone name, a
 * dash and the bins name. The row below holds the Orders button, followed by a right-aligned group
 * of action buttons. CreateTaskGroupButton gives every button the same shape, font size and white
 * icon.
 */
using Xamarin.Forms.Bootstrap.Icons;
namespace ZenvoNo.Mobile.Views
{
    public partial class DeliveryPage : ContentPage
    {
        private ViewCell CreateTaskGroupCell()
        {
            var cell = new ViewCell();
            // The cell's ClassId is bound to the item's ShipperId, so each cell carries the id of
            // the group it shows.
            cell.SetBinding(Element.ClassIdProperty, "ShipperId");

            var countLabel = new Label { TextColor = Colors.Red, FontAttributes = FontAttributes.Bold };
            countLabel.SetBinding(Label.TextProperty, "Count");

            var zoneLabel = new Label { FontAttributes = FontAttributes.Bold };
            zoneLabel.SetBinding(Label.TextProperty, "ZoneName");

            var separatorLabel = new Label { Text = "-", FontAttributes = FontAttributes.Bold };

            var binsLabel = new Label { FontAttributes = FontAttributes.Bold };
            binsLabel.SetBinding(Label.TextProperty, "BinsName");

            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { countLabel, zoneLabel, separatorLabel, binsLabel }
            };

            // The Orders button has no IsVisible binding, so it appears on every cell. The Accept,
            // Reject, Bulk Scan and Failed buttons appear only while their matching Show flag on
            // the item is true.
            var btnViewTaskGroup = CreateTaskGroupButton("btnViewTaskGroup", "Orders", 40d, Color.FromHex("#2196F3"), Icon.CardList);
            btnViewTaskGroup.Clicked += btnViewTaskGroup_Clicked;

            // Accept and Reject request a height of 35, while Orders, Bulk Scan and Failed request
            // 40.
            var btnAcceptTaskGroup = CreateTaskGroupButton("btnAcceptTaskGroup", "Accept", 35d, Color.FromHex("#1BC5BD"), Icon.CheckLg);
            btnAcceptTaskGroup.Clicked += btnAcceptTaskGroup_Clicked;
            btnAcceptTaskGroup.SetBinding(VisualElement.IsVisibleProperty, "ShowAccept");

            var btnRejectTaskGroup = CreateTaskGroupButton("btnRejectTaskGroup", "Reject", 35d, Color.FromHex("#F64E60"), Icon.XLg);
            btnRejectTaskGroup.Clicked += btnRejectTaskGroup_Clicked;
            btnRejectTaskGroup.SetBinding(VisualElement.IsVisibleProperty, "ShowReject");

            var btnScanTaskGroup = CreateTaskGroupButton("btnScanTaskGroup", "Bulk Scan", 40d, Colors.Black, Icon.UpcScan);
            btnScanTaskGroup.Clicked += btnScanTaskGroup_Clicked;
            btnScanTaskGroup.SetBinding(VisualElement.IsVisibleProperty, "ShowScan");

            var btnFailedTaskGroup = CreateTaskGroupButton("btnFailedTaskGroup", "Failed", 40d, Color.FromHex("#F64E60"), Icon.XOctagon);
            btnFailedTaskGroup.Clicked += btnFailedTaskGroup_Clicked;
            btnFailedTaskGroup.SetBinding(VisualElement.IsVisibleProperty, "ShowFailed");

            // EndAndExpand lets this group take the leftover width of the row, which places the
            // action buttons after the Orders button.
            var actionButtonsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Children =
                {
                    btnAcceptTaskGroup,
                    new Microsoft.Maui.Controls.Shapes.Line(),
                    new Microsoft.Maui.Controls.Shapes.Line(),
                    btnRejectTaskGroup,
                    btnScanTaskGroup,
                    btnFailedTaskGroup
                }
            };

            var buttonsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Colors.Transparent,
                Padding = new Thickness(0),
                Children = { btnViewTaskGroup, actionButtonsLayout }
            };
            Grid.SetRow(buttonsLayout, 5);

            // The frame gives the cell a white card with rounded corners, a 2-unit margin and 5
            // units of inner padding around the two rows.
            var frame = new Frame
            {
                CornerRadius = 8,
                BackgroundColor = Colors.White,
                Margin = new Thickness(2),
                Padding = new Thickness(5),
                Content = new StackLayout
                {
                    Children = { headerLayout, buttonsLayout }
                }
            };

            cell.View = frame;
            return cell;
        }

        /// <summary>
        /// Only the style id, text, height, colour and icon vary between buttons. Font size comes
        /// from the platform's Small size for buttons, and the margin adds 2 units above and below
        /// each button.
        /// </summary>
        private static Button CreateTaskGroupButton(string styleId, string text, double height, Color backgroundColor, Icon icon)
        {
            return new Button
            {
                StyleId = styleId,
                HeightRequest = height,
                Margin = new Thickness(0, 2, 0, 2),
                BackgroundColor = backgroundColor,
                Text = text,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                CornerRadius = 8,
                ImageSource = new IconSource
                {
                    Icon = icon,
                    Size = 18,
                    Color = Colors.White
                }
            };
        }
    }
}
