/*
 * Builds the list-row template for one pickup or delivery item in code rather than markup.
 * CreatePickupItemCell lays out a two-column grid. The narrow left column holds the assign time
 * above a stack of status icons. The right column holds a rounded frame with order details,
 * shipper contact, special instructions, action buttons and a failure status. All text, visibility
 * flags and ClassId values are bound by property path to the row's binding context, so one
 * template serves every item. Buttons are wired to the page's click handlers and registered in a
 * per-cell name scope through RegisterName, and all icons come from CreateIcon.
 */
using Microsoft.Maui.Controls.Internals;
using ZenvoNo.Mobile.ViewModels;
using Xamarin.Forms.Bootstrap.Icons;

namespace ZenvoNo.Mobile.Views
{
    public partial class PickupPage : ContentPage
    {
        /// <summary>
        /// Each call returns a fresh cell whose bindings resolve against whatever item the list
        /// assigns as its BindingContext, so no item data is read here.
        /// </summary>
        private ViewCell CreatePickupItemCell()
        {
            var cell = new ViewCell();
            // Each cell gets its own name scope, so names such as btnCall are registered once per
            // row; with one shared scope the same names would be registered again for every row.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);
            // ClassId on the cell carries the item's PickupDeliveryId, so the item's identity is
            // available from the cell itself.
            cell.SetBinding(Element.ClassIdProperty, "PickupDeliveryId");

            // The left column is fixed at 70 units for the time and status icons, and the right
            // column takes the remaining width. The two auto rows put the time in row 0 and the
            // icons in row 1, while the details frame spans both.
            var itemGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(70) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var assignTimeLabel = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                Padding = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.FromHex("#BFC0C0"),
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Start
            };
            assignTimeLabel.SetBinding(Label.TextProperty, "AssignTime");
            Grid.SetRow(assignTimeLabel, 0);
            Grid.SetColumn(assignTimeLabel, 0);
            itemGrid.Children.Add(assignTimeLabel);

            var statusGrid = new Grid();
            Grid.SetRow(statusGrid, 1);
            Grid.SetColumn(statusGrid, 0);
            // The BoxView is added before the icon stack, so it sits behind the icons in the same
            // grid cell. With margins of 15 left and 50 right inside the 70-unit column, it is
            // drawn as a strip 70 - 15 - 50 = 5 units wide.
            statusGrid.Children.Add(new BoxView { Color = Colors.Silver, Margin = new Thickness(15, 0, 50, 0) });

            var statusIcons = new StackLayout
            {
                Padding = new Thickness(0),
                Margin = new Thickness(5, 0, 0, 0),
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Colors.Transparent
            };
            // Each status icon's IsVisible is bound to its own Show flag, so which icons appear
            // depends entirely on the item. The last two are drawn at size 30, the others at 20.
            statusIcons.Children.Add(CreateStatusImage("ShowPickup", (Icon)0xF125, 20, Color.FromHex("#2196F3")));
            statusIcons.Children.Add(CreateStatusImage("ShowWarehouse", (Icon)0xF424, 20, Colors.Black));
            statusIcons.Children.Add(CreateStatusImage("ShowConsignee", (Icon)0xF4DA, 20, Colors.Black));
            statusIcons.Children.Add(CreateStatusImage("ShowDelivery", (Icon)0xF146, 20, Colors.Red));
            statusIcons.Children.Add(CreateStatusImage("ShowWithDriver", (Icon)0xF5EA, 20, Colors.Green));
            statusIcons.Children.Add(CreateStatusImage("ShowDone", (Icon)0xF26E, 30, Colors.Green));
            statusIcons.Children.Add(CreateStatusImage("ShowDoneAll", (Icon)0xF269, 30, Colors.Green));
            statusGrid.Children.Add(statusIcons);
            itemGrid.Children.Add(statusGrid);

            var detailsFrame = new Frame
            {
                CornerRadius = 8,
                BackgroundColor = Colors.White,
                Margin = new Thickness(0, 5, 5, 5),
                Padding = new Thickness(5)
            };
            Grid.SetRow(detailsFrame, 0);
            // Column 1 with a row span of 2 makes the details frame as tall as both left-column
            // rows together.
            Grid.SetRowSpan(detailsFrame, 2);
            Grid.SetColumn(detailsFrame, 1);

            // Six auto-sized rows hold the content, and the seventh is fixed at 20 units for the
            // failure text. Each child below picks its row explicitly with Grid.SetRow.
            var detailsGrid = new Grid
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
                    new RowDefinition { Height = new GridLength(20) }
                }
            };

            var orderLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(orderLayout, 0);
            var orderLabel = new Label { VerticalOptions = LayoutOptions.FillAndExpand };
            orderLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
            // The three bound values fill the format in order. For example, OrderId 12,
            // OrderReference 3 and ShipmentTypeName "Express" display as "Order: 12-3 Express".
            orderLabel.SetBinding(Label.TextProperty, new MultiBinding
            {
                StringFormat = "Order: {0}-{1} {2}",
                Bindings =
                {
                    new Binding("OrderId"),
                    new Binding("OrderReference"),
                    new Binding("ShipmentTypeName")
                }
            });
            orderLayout.Children.Add(orderLabel);
            var returnImage = new Image { Source = CreateIcon((Icon)0xF117, 25, Color.FromHex("#3699FF")) };
            // The icon after the order text is shown only while ShowWithReturn is true.
            returnImage.SetBinding(VisualElement.IsVisibleProperty, "ShowWithReturn");
            orderLayout.Children.Add(returnImage);
            detailsGrid.Children.Add(orderLayout);

            var typeLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(typeLabel, 1);
            typeLabel.SetBinding(Label.TextProperty, "PickupDeliveryType");
            typeLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
            detailsGrid.Children.Add(typeLabel);

            var shipperLabel = new Label();
            Grid.SetRow(shipperLabel, 2);
            shipperLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
            // This displays the shipper name and contact name separated by a colon, for example
            // "Acme: Jane".
            shipperLabel.SetBinding(Label.TextProperty, new MultiBinding
            {
                StringFormat = "{0}: {1}",
                Bindings =
                {
                    new Binding("ShipperName"),
                    new Binding("ShipperContactName")
                }
            });
            detailsGrid.Children.Add(shipperLabel);

            var contactLayout = new StackLayout
            {
                Spacing = 25,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Colors.Transparent
            };
            Grid.SetRow(contactLayout, 3);
            var mobileNumberLabel = new Label();
            mobileNumberLabel.SetBinding(Label.TextProperty, "ShipperContactMobileNumber");
            mobileNumberLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
            contactLayout.Children.Add(mobileNumberLabel);

            var btnCall = new Button
            {
                BackgroundColor = Colors.Transparent,
                WidthRequest = 20,
                HeightRequest = 20,
                ImageSource = CreateIcon((Icon)0xF5B4, 25, Color.FromHex("#3699FF"))
            };
            // The call and chat buttons both carry the contact mobile number in ClassId, so the
            // number travels with the clicked button passed as the handler's sender.
            btnCall.SetBinding(Element.ClassIdProperty, "ShipperContactMobileNumber");
            btnCall.Clicked += btnCall_Clicked;
            RegisterName(nameScope, "btnCall", btnCall);
            contactLayout.Children.Add(btnCall);

            var btnChat = new Button
            {
                BackgroundColor = Colors.Transparent,
                WidthRequest = 20,
                HeightRequest = 20,
                ImageSource = CreateIcon((Icon)0xF24B, 25, Colors.Green)
            };
            btnChat.SetBinding(Element.ClassIdProperty, "ShipperContactMobileNumber");
            btnChat.Clicked += btnChat_Clicked;
            RegisterName(nameScope, "btnChat", btnChat);
            contactLayout.Children.Add(btnChat);
            detailsGrid.Children.Add(contactLayout);

            var pickupInstructionsLabel = new Label { VerticalOptions = LayoutOptions.FillAndExpand };
            // Both instruction labels occupy row 4. Their separate IsVisible bindings decide which
            // one is shown for a given item.
            Grid.SetRow(pickupInstructionsLabel, 4);
            pickupInstructionsLabel.SetBinding(Label.TextProperty, "PickupSpecialInstructions");
            pickupInstructionsLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowPickupSpecialInstructions");
            pickupInstructionsLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
            detailsGrid.Children.Add(pickupInstructionsLabel);

            var deliveryInstructionsLabel = new Label { VerticalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRow(deliveryInstructionsLabel, 4);
            deliveryInstructionsLabel.SetBinding(Label.TextProperty, "DeliverySpecialInstructions");
            deliveryInstructionsLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowDeliverySpecialInstructions");
            deliveryInstructionsLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
            detailsGrid.Children.Add(deliveryInstructionsLabel);

            var actionsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Colors.Transparent,
                Padding = new Thickness(0)
            };
            Grid.SetRow(actionsLayout, 5);

            // An empty caption makes this an icon-only button, narrowed to 40 units. Unlike the
            // other actions it has no visibility binding, so every item shows it.
            var btnGeoLocation = CreateActionButton("", Color.FromHex("#3699FF"), (Icon)0xF64C);
            btnGeoLocation.WidthRequest = 40;
            btnGeoLocation.VerticalOptions = LayoutOptions.End;
            btnGeoLocation.Clicked += btnGeoLocation_Clicked;
            RegisterName(nameScope, "btnGeoLocation", btnGeoLocation);
            actionsLayout.Children.Add(btnGeoLocation);

            var btnAcceptTask = CreateActionButton("Accept", Color.FromHex("#1BC5BD"), (Icon)0xF633);
            btnAcceptTask.Clicked += btnAcceptTask_Clicked;
            // Accept, Reject, Scan and Failed each bind IsVisible to their own Show flag, so the
            // item decides which actions are offered. The buttons appear left to right in the
            // order they are added.
            btnAcceptTask.SetBinding(VisualElement.IsVisibleProperty, "ShowAccept");
            RegisterName(nameScope, "btnAcceptTask", btnAcceptTask);
            actionsLayout.Children.Add(btnAcceptTask);

            var btnRejectTask = CreateActionButton("Reject", Color.FromHex("#F64E60"), (Icon)0xF659);
            btnRejectTask.Clicked += btnRejectTask_Clicked;
            btnRejectTask.SetBinding(VisualElement.IsVisibleProperty, "ShowReject");
            RegisterName(nameScope, "btnRejectTask", btnRejectTask);
            actionsLayout.Children.Add(btnRejectTask);

            var btnScanTask = CreateActionButton("Scan", Colors.Black, (Icon)0xF601);
            btnScanTask.Clicked += btnScanTask_Clicked;
            btnScanTask.SetBinding(VisualElement.IsVisibleProperty, "ShowScan");
            RegisterName(nameScope, "btnScanTask", btnScanTask);
            actionsLayout.Children.Add(btnScanTask);

            var btnFailedTask = CreateActionButton("Failed", Color.FromHex("#F64E60"), (Icon)0xF627);
            btnFailedTask.Clicked += btnFailedTask_Clicked;
            btnFailedTask.SetBinding(VisualElement.IsVisibleProperty, "ShowFailed");
            RegisterName(nameScope, "btnFailedTask", btnFailedTask);
            actionsLayout.Children.Add(btnFailedTask);
            detailsGrid.Children.Add(actionsLayout);

            var failureLabel = new Label
            {
                Padding = new Thickness(0),
                TextColor = Color.FromHex("#F64E60")
            };
            // The failure status name goes in the fixed 20-unit last row, drawn in the same red
            // used by the Reject and Failed buttons.
            Grid.SetRow(failureLabel, 6);
            failureLabel.SetBinding(Label.TextProperty, "PickupDeliveryFailureStatusName");
            failureLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
            detailsGrid.Children.Add(failureLabel);

            // The frame's content is assigned only after every row has been populated. Grid
            // placement comes from the row set on each child, not from the order children are
            // added.
            detailsFrame.Content = detailsGrid;
            itemGrid.Children.Add(detailsFrame);
            cell.View = itemGrid;
            return cell;
        }

        /// <summary>
        /// Creates one status icon aligned to the top-right of its slot with a 15-unit right
        /// margin. The image is visible only while the bound property named by visibilityPath is
        /// true.
        /// </summary>
        private static Image CreateStatusImage(string visibilityPath, Icon icon, double size, Color color)
        {
            var image = new Image
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 15, 0),
                Source = CreateIcon(icon, size, color)
            };
            image.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            return image;
        }

        /// <summary>
        /// Creates an action button 40 units high with rounded corners, the given background color
        /// and a white icon of size 18. The caller attaches the click handler and any visibility
        /// binding.
        /// </summary>
        private static Button CreateActionButton(string text, Color backgroundColor, Icon icon)
        {
            return new Button
            {
                HeightRequest = 40,
                Margin = new Thickness(0, 2, 0, 2),
                BackgroundColor = backgroundColor,
                Text = text,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                CornerRadius = 8,
                ImageSource = CreateIcon(icon, 18, Colors.White)
            };
        }

        /// <summary>
        /// Builds an icon image source. The icon is assigned through its bindable property with
        /// SetValue, while size and color are set as plain properties.
        /// </summary>
        private static IconSource CreateIcon(Icon icon, double size, Color color)
        {
            var source = new IconSource();
            source.SetValue(IconSource.IconProperty, icon);
            source.Size = size;
            source.Color = color;
            return source;
        }

        /// <summary>
        /// Registers the element under the given name in the cell's scope. It also copies that name
        /// into StyleId, but only when StyleId is still null, so an existing StyleId is left
        /// unchanged.
        /// </summary>
        private static void RegisterName(INameScope nameScope, string name, Element element)
        {
            nameScope.RegisterName(name, element);
            if (element.StyleId == null)
            {
                element.StyleId = name;
            }
        }
    }
}
