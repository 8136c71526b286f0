/*
 * Builds, entirely in code, the list cell that shows one task: a narrow left column with the
 * assignment time over a column of status icons, and a white rounded card on the right with order
 * details, two cash-on-delivery lists, action buttons and a failure status. Local helper functions
 * each create one kind of view and bind its visibility and content to a property path. The
 * template therefore holds no state of its own, and everything shown comes from the item bound to
 * the cell. Three buttons forward taps to the page's click handlers, and the cell's ClassId
 * carries the item's PickupDeliveryId.
 */
using System;
using Xamarin.Forms.Bootstrap.Icons;
using ZXing.Net.Mobile.Forms;
using ZenvoNo.Mobile.ViewModels;
using ZenvoNo.Mobile.Services;
using System.Linq;
using ZXing;
using Newtonsoft.Json.Linq;
using Debug = System.Diagnostics.Debug;

namespace ZenvoNo.Mobile.Views
{
    public partial class TransferPage : ContentPage
    {
        /// <summary>
        /// Each call creates a fresh view tree and shares no view instance between calls, which a
        /// per-cell template needs. Every value reaches the views through bindings resolved against
        /// the cell's BindingContext, so a property name the item lacks leaves that target at its
        /// default instead of throwing.
        /// </summary>
        private ViewCell LoadOrderTemplate()
        {
            // Wraps an icon glyph as an image source so the same helper can feed both Image.Source
            // and Button.ImageSource.
            IconSource CreateIcon(Icon icon, double size, Color color)
            {
                return new IconSource { Icon = icon, Size = size, Color = color };
            }

            // Each status icon is toggled only by its own bound flag, and nothing here makes the
            // flags exclusive, so several icons can show at once in the vertical stack.
            Image CreateStatusImage(string visiblePath, Icon icon, double size, Color color)
            {
                var statusImage = new Image
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 15, 0),
                    Source = CreateIcon(icon, size, color)
                };
                statusImage.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
                return statusImage;
            }

            // With the format below, an item whose id path gives 42, OrderReference A7 and
            // ShipmentTypeName Express reads as "Order: 42-A7 Express".
            Label CreateOrderLabel(string visiblePath, string idPath)
            {
                var orderLabel = new Label { VerticalOptions = LayoutOptions.FillAndExpand };
                orderLabel.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
                // SetDynamicResource keeps the style linked to the resource key, so replacing that
                // resource later restyles cells that already exist.
                orderLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                orderLabel.SetBinding(Label.TextProperty, new MultiBinding
                {
                    StringFormat = "Order: {0}-{1} {2}",
                    Bindings =
                    {
                        new Binding(idPath),
                        new Binding("OrderReference"),
                        new Binding("ShipmentTypeName")
                    }
                });
                return orderLabel;
            }

            // StyleId records the given name on the control. The button inherits the row item as
            // its BindingContext, so a click handler can reach the task through the sender.
            Button CreateTaskButton(string name, string visiblePath, Color backgroundColor, string text, Icon icon)
            {
                var taskButton = new Button
                {
                    StyleId = name,
                    HeightRequest = 40,
                    Margin = new Thickness(0, 2, 0, 2),
                    BackgroundColor = backgroundColor,
                    Text = text,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                    CornerRadius = 8,
                    ImageSource = CreateIcon(icon, 18, Colors.White)
                };
                taskButton.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
                return taskButton;
            }

            // The list's height is bound to a value on the item rather than measured from its
            // rows, so the card's height follows that number. RowHeight 70 acts only as a default,
            // because HasUnevenRows lets each item template size its own row.
            ListView CreateCodList(int row, string heightPath, string visiblePath, string itemsPath, DataTemplate itemTemplate)
            {
                var codList = new ListView
                {
                    Margin = new Thickness(0),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    RowHeight = 70,
                    HasUnevenRows = true,
                    SeparatorVisibility = SeparatorVisibility.None,
                    SeparatorColor = Colors.Transparent,
                    SelectionMode = ListViewSelectionMode.None,
                    ItemTemplate = itemTemplate
                };
                // The row index is a parameter so both COD lists can share this helper while
                // landing in rows 4 and 5 of the card grid.
                Grid.SetRow(codList, row);
                codList.SetBinding(VisualElement.HeightRequestProperty, heightPath);
                codList.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
                codList.SetBinding(ListView.ItemsSourceProperty, itemsPath);
                return codList;
            }

            var assignTimeLabel = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                Padding = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.FromHex("#BFC0C0"),
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Start
            };
            // Row 0 of the fixed 70-unit left column, above the status icons.
            Grid.SetRow(assignTimeLabel, 0);
            Grid.SetColumn(assignTimeLabel, 0);
            assignTimeLabel.SetBinding(Label.TextProperty, "AssignTime");

            var statusStack = new StackLayout
            {
                Padding = new Thickness(0),
                Margin = new Thickness(5, 0, 0, 0),
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Colors.Transparent,
                Children =
                {
                    CreateStatusImage("ShowPickup", Icon.ArrowDownSquareFill, 20, Color.FromHex("#2196F3")),
                    CreateStatusImage("ShowWarehouse", Icon.HouseFill, 20, Colors.Black),
                    CreateStatusImage("ShowConsignee", Icon.PersonFill, 20, Colors.Black),
                    CreateStatusImage("ShowDelivery", Icon.ArrowUpSquareFill, 20, Colors.Red),
                    CreateStatusImage("ShowWithDriver", Icon.Truck, 20, Colors.Green),
                    CreateStatusImage("ShowDone", Icon.Check, 30, Colors.Green),
                    CreateStatusImage("ShowDoneAll", Icon.CheckAll, 30, Colors.Green)
                }
            };

            // The silver BoxView is added before the icon stack, so it is drawn behind it. In the
            // 70-unit column its margins of 15 and 50 leave a strip 5 units wide, a vertical line
            // behind the icons.
            var statusGrid = new Grid();
            Grid.SetRow(statusGrid, 1);
            Grid.SetColumn(statusGrid, 0);
            statusGrid.Children.Add(new BoxView { Color = Colors.Silver, Margin = new Thickness(15, 0, 50, 0) });
            statusGrid.Children.Add(statusStack);

            var codImage = new Image { Source = CreateIcon(Icon.Coin, 25, Colors.Red) };
            // Bound to the same ShowCODList flag as the first COD list, so the coin appears
            // exactly when that list does.
            codImage.SetBinding(VisualElement.IsVisibleProperty, "ShowCODList");

            var returnImage = new Image { Source = CreateIcon(Icon.ArrowCounterclockwise, 25, Color.FromHex("#3699FF")) };
            returnImage.SetBinding(VisualElement.IsVisibleProperty, "ShowWithReturn");

            // Which order label shows is decided by the ShowChiledSection and ShowParentSection
            // flags; the first label formats OrderId and the second MainParentId. If both flags
            // are true, both labels appear side by side.
            var orderStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    CreateOrderLabel("ShowChiledSection", "OrderId"),
                    CreateOrderLabel("ShowParentSection", "MainParentId"),
                    codImage,
                    returnImage
                }
            };
            Grid.SetRow(orderStack, 0);

            var pickupDeliveryTypeLabel = new Label { IsVisible = false, VerticalOptions = LayoutOptions.FillAndExpand };
            pickupDeliveryTypeLabel.SetBinding(Label.TextProperty, "PickupDeliveryType");
            pickupDeliveryTypeLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");

            var deliveryNameLabel = new Label { FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.FillAndExpand };
            deliveryNameLabel.SetBinding(Label.TextProperty, "DeliveryName");
            deliveryNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");

            var deliveryStack = new StackLayout { Children = { pickupDeliveryTypeLabel, deliveryNameLabel } };
            Grid.SetRow(deliveryStack, 1);

            var consigneeNameLabel = new Label();
            consigneeNameLabel.SetBinding(Label.TextProperty, "ConsigneeName");
            Grid.SetRow(consigneeNameLabel, 2);
            consigneeNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");

            var consigneeMobileLabel = new Label();
            consigneeMobileLabel.SetBinding(Label.TextProperty, "ConsigneeContactMobileNumber");
            consigneeMobileLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");

            var contactStack = new StackLayout
            {
                Spacing = 25,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Colors.Transparent,
                Children = { consigneeMobileLabel }
            };
            Grid.SetRow(contactStack, 3);

            // Each COD list gets its own height path, visibility flag, items path and item
            // template. The templates build one row view per entry in the bound collection.
            var orderCodList = CreateCodList(4, "CODheight", "ShowCODList", "OrderCod", new DataTemplate(LoadOrderCodTemplate));
            var codRefundList = CreateCodList(5, "CodRefundheight", "ShowCODRefundList", "CodRefundList", new DataTemplate(LoadCodRefundTemplate));

            // Each button is shown or hidden by its own flag (ShowAccept, ShowReject, ShowScan),
            // so the horizontal stack lays out only the buttons whose flags are true.
            var btnAcceptTask = CreateTaskButton("btnAcceptTask", "ShowAccept", Color.FromHex("#1BC5BD"), "Accept", Icon.CheckLg);
            btnAcceptTask.Clicked += btnAcceptTask_Clicked;

            var btnRejectTask = CreateTaskButton("btnRejectTask", "ShowReject", Color.FromHex("#F64E60"), "Reject", Icon.XLg);
            btnRejectTask.Clicked += btnRejectTask_Clicked;

            var btnScanTask = CreateTaskButton("btnScanTask", "ShowScan", Colors.Black, "Scan", Icon.UpcScan);
            btnScanTask.Clicked += btnScanTask_Clicked;

            var buttonsStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Colors.Transparent,
                Padding = new Thickness(0),
                Children = { btnAcceptTask, btnRejectTask, btnScanTask }
            };
            Grid.SetRow(buttonsStack, 6);

            var failureStatusLabel = new Label { Padding = new Thickness(0), TextColor = Color.FromHex("#F64E60") };
            // The failure status text is placed in row 8 of the card grid, below the buttons in
            // row 6.
            Grid.SetRow(failureStatusLabel, 8);
            failureStatusLabel.SetBinding(Label.TextProperty, "PickupDeliveryFailureStatusName");
            failureStatusLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");

            // Rows 0 to 6 size to their content, so a row whose views are all hidden collapses to
            // nothing. The eighth definition has a fixed height of 20.
            var detailGrid = new Grid
            {
                BackgroundColor = Colors.Transparent,
                RowDefinitions =
                {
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
            // The order in which the children are added does not decide their position; each row
            // was already set with Grid.SetRow above.
            detailGrid.Children.Add(orderStack);
            detailGrid.Children.Add(deliveryStack);
            detailGrid.Children.Add(consigneeNameLabel);
            detailGrid.Children.Add(contactStack);
            detailGrid.Children.Add(orderCodList);
            detailGrid.Children.Add(codRefundList);
            detailGrid.Children.Add(buttonsStack);
            detailGrid.Children.Add(failureStatusLabel);

            var detailFrame = new Frame
            {
                CornerRadius = 8,
                BackgroundColor = Colors.White,
                Margin = new Thickness(0, 5, 5, 5),
                Padding = new Thickness(5),
                Content = detailGrid
            };
            // Spanning both rows lets the card grow as tall as its content, while the time and
            // status icons in the left column stay anchored at its top.
            Grid.SetRow(detailFrame, 0);
            Grid.SetRowSpan(detailFrame, 2);
            Grid.SetColumn(detailFrame, 1);

            // Column 0 is fixed at 70 units for the time and icons, and column 1 takes all the
            // remaining width for the card.
            var cellGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 70 },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            cellGrid.Children.Add(assignTimeLabel);
            cellGrid.Children.Add(statusGrid);
            cellGrid.Children.Add(detailFrame);

            var orderCell = new ViewCell { View = cellGrid };
            // Tags the cell with the item's PickupDeliveryId, so the cell can be matched to its
            // item by id.
            orderCell.SetBinding(Element.ClassIdProperty, "PickupDeliveryId");

            return orderCell;
        }
    }
}
