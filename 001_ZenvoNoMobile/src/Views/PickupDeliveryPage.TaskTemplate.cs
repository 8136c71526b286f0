/*
 * Builds, in code, the visual tree for one list cell of the pickup and delivery page. The cell is
 * laid out in two columns: a narrow left column with the assign time and a stack of status icons,
 * and a rounded white card on the right holding order, shipper, contact, COD, instruction and
 * action rows. Almost every value and visibility flag is bound by property name to the cell's
 * binding context. The buttons are registered in a per-cell name scope, and their Clicked events
 * go to handlers on root. Small static helpers give icons and action buttons a shared look.
 */
using Microsoft.Maui.Controls.Internals;
using Xamarin.Forms.Bootstrap.Icons;

namespace ZenvoNo.Mobile.Views {
    public partial class PickupDeliveryPage : ContentPage {
        private sealed partial class TaskTemplate {
            /// <summary>
            /// Creates a fresh cell and all of its children on each call, so no view instance is
            /// shared between cells. Nothing is cached, and the method keeps no state of its own
            /// beyond the handlers it wires onto root.
            /// </summary>
            internal object LoadDataTemplate() {
                var cell = new ViewCell();
                // Each call gets its own NameScope, so the seven button names can repeat from cell
                // to cell without colliding.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);

                var btnCall = new Button();
                var btnChat = new Button();
                var btnGeoLocation = new Button();
                var btnAcceptTask = new Button();
                var btnRejectTask = new Button();
                var btnScanTask = new Button();
                var btnFailedTask = new Button();
                // The buttons are created and named before any layout is built, so the name scope
                // is complete even though each button is configured further down.
                RegisterName(nameScope, "btnCall", btnCall);
                RegisterName(nameScope, "btnChat", btnChat);
                RegisterName(nameScope, "btnGeoLocation", btnGeoLocation);
                RegisterName(nameScope, "btnAcceptTask", btnAcceptTask);
                RegisterName(nameScope, "btnRejectTask", btnRejectTask);
                RegisterName(nameScope, "btnScanTask", btnScanTask);
                RegisterName(nameScope, "btnFailedTask", btnFailedTask);

                // Puts the bound PickupDeliveryId on the cell's ClassId, which tags the whole cell
                // with the identifier of its task.
                cell.SetBinding(Element.ClassIdProperty, "PickupDeliveryId");

                // Two auto-height rows by two columns: column 0 is fixed at 70 units, and column 1
                // takes all remaining width through the star size.
                var cellGrid = new Grid {
                    RowDefinitions = {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(70) },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                // The assign time sits in row 0 of the narrow column, top-aligned, in small bold
                // grey text.
                var assignTimeLabel = new Label {
                    Margin = new Thickness(5, 0, 0, 0),
                    Padding = new Thickness(0),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.FromHex("#BFC0C0"),
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(assignTimeLabel, 0);
                Grid.SetColumn(assignTimeLabel, 0);
                assignTimeLabel.SetBinding(Label.TextProperty, "AssignTime");
                cellGrid.Children.Add(assignTimeLabel);

                // The BoxView and the icon stack share this grid's single cell. The stack is added
                // later, so the icons draw over the silver strip, which the 15 and 50 side margins
                // narrow to a band inside the 70-unit column.
                var statusGrid = new Grid();
                Grid.SetRow(statusGrid, 1);
                Grid.SetColumn(statusGrid, 0);
                statusGrid.Children.Add(new BoxView {
                    Color = Colors.Silver,
                    Margin = new Thickness(15, 0, 50, 0)
                });

                var statusIcons = new StackLayout {
                    Padding = new Thickness(0),
                    Margin = new Thickness(5, 0, 0, 0),
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = Colors.Transparent
                };
                // Seven status icons stack vertically, and each shows only while its bound boolean
                // property is true, so the visible set follows the task's state flags. The two
                // check icons are drawn at 30 rather than 20.
                statusIcons.Children.Add(StatusImage("ShowPickup", Icon.GeoAlt, 20, Color.FromHex("#2196F3")));
                statusIcons.Children.Add(StatusImage("ShowWarehouse", Icon.BoxSeam, 20, Colors.Black));
                statusIcons.Children.Add(StatusImage("ShowConsignee", Icon.PersonXFill, 20, Colors.Black));
                statusIcons.Children.Add(StatusImage("ShowDelivery", Icon.BoxArrowUpRight, 20, Colors.Red));
                statusIcons.Children.Add(StatusImage("ShowWithDriver", Icon.HandThumbsUp, 20, Colors.Green));
                statusIcons.Children.Add(StatusImage("ShowDone", Icon.Check, 30, Colors.Green));
                statusIcons.Children.Add(StatusImage("ShowDoneAll", Icon.CheckAll, 30, Colors.Green));
                statusGrid.Children.Add(statusIcons);
                cellGrid.Children.Add(statusGrid);

                // Row 0 with a span of 2 places the card in column 1 across the full height of
                // both left-hand rows.
                var card = new Frame {
                    CornerRadius = 8,
                    BackgroundColor = Colors.White,
                    Margin = new Thickness(0, 5, 5, 5),
                    Padding = new Thickness(5)
                };
                Grid.SetRow(card, 0);
                Grid.SetRowSpan(card, 2);
                Grid.SetColumn(card, 1);

                // Seven auto rows hold the content rows 0 to 6, and the last row is fixed at 20
                // units for the failure text in row 7.
                var details = new Grid {
                    BackgroundColor = Colors.Transparent,
                    RowDefinitions = {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = new GridLength(20) }
                    }
                };

                var orderHeader = new StackLayout { Orientation = StackOrientation.Horizontal };
                Grid.SetRow(orderHeader, 0);
                var orderLabel = new Label { VerticalOptions = LayoutOptions.FillAndExpand };
                orderLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                // Joins three bound values into one line. For example, OrderId 12,
                // PickupDeliveryId 345 and ShipmentTypeName "Express" give "Order: 12-345
                // Express".
                orderLabel.SetBinding(Label.TextProperty, new MultiBinding {
                    StringFormat = "Order: {0}-{1} {2}",
                    Bindings = {
                        new Binding("OrderId"),
                        new Binding("PickupDeliveryId"),
                        new Binding("ShipmentTypeName")
                    }
                });
                orderHeader.Children.Add(orderLabel);
                // These icons follow the order label in the horizontal header, and each shows only
                // when its bound flag is true.
                orderHeader.Children.Add(IconImage("ShowCOD", Icon.CurrencyDollar, 25, Colors.Red));
                orderHeader.Children.Add(IconImage("ShowWithReturn", Icon.ArrowUpCircle, 25, Color.FromHex("#3699FF")));
                details.Children.Add(orderHeader);

                var typeLabel = new Label {
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(typeLabel, 1);
                typeLabel.SetBinding(Label.TextProperty, "PickupDeliveryType");
                typeLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                details.Children.Add(typeLabel);

                var shipperLabel = new Label();
                Grid.SetRow(shipperLabel, 2);
                shipperLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
                // Shows the shipper name, a colon, then the contact name. For example, "Acme" and
                // "Sam" give "Acme: Sam".
                shipperLabel.SetBinding(Label.TextProperty, new MultiBinding {
                    StringFormat = "{0}: {1}",
                    Bindings = {
                        new Binding("ShipperName"),
                        new Binding("ShipperContactName")
                    }
                });
                details.Children.Add(shipperLabel);

                var contactStack = new StackLayout {
                    Spacing = 25,
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Colors.Transparent
                };
                Grid.SetRow(contactStack, 3);

                var mobileLabel = new Label();
                mobileLabel.SetBinding(Label.TextProperty, "ShipperContactMobileNumber");
                mobileLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                contactStack.Children.Add(mobileLabel);

                btnCall.BackgroundColor = Colors.Transparent;
                btnCall.WidthRequest = 20;
                btnCall.HeightRequest = 20;
                // Binds the mobile number to the call button's ClassId, so the button itself
                // carries the number to dial. The chat button below gets the same binding.
                btnCall.SetBinding(Element.ClassIdProperty, "ShipperContactMobileNumber");
                btnCall.Clicked += root.btnCall_Clicked;
                btnCall.ImageSource = CreateIcon(Icon.TelephoneFill, 25, Color.FromHex("#3699FF"));
                contactStack.Children.Add(btnCall);

                btnChat.BackgroundColor = Colors.Transparent;
                btnChat.WidthRequest = 20;
                btnChat.HeightRequest = 20;
                btnChat.SetBinding(Element.ClassIdProperty, "ShipperContactMobileNumber");
                btnChat.Clicked += root.btnChat_Clicked;
                btnChat.ImageSource = CreateIcon(Icon.ChatTextFill, 25, Colors.Green);
                contactStack.Children.Add(btnChat);
                details.Children.Add(contactStack);

                var codLabel = new Label { TextColor = Colors.Red };
                Grid.SetRow(codLabel, 4);
                codLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowCOD");
                codLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
                // The "#,0" format drops decimals and groups thousands. Under a culture that uses
                // commas, a CODAmount of 1234567.8 with CurrencyCode "USD" renders as "COD:
                // 1,234,568 USD". The whole label is hidden unless ShowCOD is true.
                codLabel.SetBinding(Label.TextProperty, new MultiBinding {
                    StringFormat = "COD: {0:#,0} {1}",
                    Bindings = {
                        new Binding("CODAmount"),
                        new Binding("CurrencyCode")
                    }
                });
                details.Children.Add(codLabel);

                var pickupInstructionsLabel = new Label { VerticalOptions = LayoutOptions.FillAndExpand };
                // The pickup and delivery instruction labels both occupy row 5, and each one's
                // visibility comes from its own Show flag.
                Grid.SetRow(pickupInstructionsLabel, 5);
                pickupInstructionsLabel.SetBinding(Label.TextProperty, "PickupSpecialInstructions");
                pickupInstructionsLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowPickupSpecialInstructions");
                pickupInstructionsLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                details.Children.Add(pickupInstructionsLabel);

                var deliveryInstructionsLabel = new Label { VerticalOptions = LayoutOptions.FillAndExpand };
                Grid.SetRow(deliveryInstructionsLabel, 5);
                deliveryInstructionsLabel.SetBinding(Label.TextProperty, "DeliverySpecialInstructions");
                deliveryInstructionsLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowDeliverySpecialInstructions");
                deliveryInstructionsLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                details.Children.Add(deliveryInstructionsLabel);

                var actions = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Colors.Transparent,
                    Padding = new Thickness(0)
                };
                Grid.SetRow(actions, 6);

                // The location button is styled inline and has no visibility binding, so unlike
                // the task buttons it is shown for every task. Its width is also fixed at 40.
                btnGeoLocation.HeightRequest = 40;
                btnGeoLocation.WidthRequest = 40;
                btnGeoLocation.VerticalOptions = LayoutOptions.End;
                btnGeoLocation.Clicked += root.btnGeoLocation_Clicked;
                btnGeoLocation.Margin = new Thickness(0, 2, 0, 2);
                btnGeoLocation.BackgroundColor = Color.FromHex("#3699FF");
                btnGeoLocation.Text = "";
                btnGeoLocation.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
                btnGeoLocation.CornerRadius = 8;
                btnGeoLocation.ImageSource = CreateIcon(Icon.GeoAltFill, 18, Colors.White);
                actions.Children.Add(btnGeoLocation);

                // Each task button gets its handler on root, then the shared style, with a
                // visibility flag that decides whether it appears for the current task.
                btnAcceptTask.Clicked += root.btnAcceptTask_Clicked;
                ConfigureTaskButton(btnAcceptTask, "ShowAccept", Color.FromHex("#1BC5BD"), "Accept", Icon.HandThumbsUpFill);
                actions.Children.Add(btnAcceptTask);

                btnRejectTask.Clicked += root.btnRejectTask_Clicked;
                ConfigureTaskButton(btnRejectTask, "ShowReject", Color.FromHex("#F64E60"), "Reject", Icon.HandThumbsDownFill);
                actions.Children.Add(btnRejectTask);

                btnScanTask.Clicked += root.btnScanTask_Clicked;
                ConfigureTaskButton(btnScanTask, "ShowScan", Colors.Black, "Scan", Icon.UpcScan);
                actions.Children.Add(btnScanTask);

                btnFailedTask.Clicked += root.btnFailedTask_Clicked;
                ConfigureTaskButton(btnFailedTask, "ShowFailed", Color.FromHex("#F64E60"), "Failed", Icon.EmojiFrown);
                actions.Children.Add(btnFailedTask);
                details.Children.Add(actions);

                var failureLabel = new Label {
                    Padding = new Thickness(0),
                    TextColor = Color.FromHex("#F64E60")
                };
                // The failure status name goes in the fixed 20-unit last row.
                Grid.SetRow(failureLabel, 7);
                failureLabel.SetBinding(Label.TextProperty, "PickupDeliveryFailureStatusName");
                failureLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
                details.Children.Add(failureLabel);

                // The details grid becomes the card's content, the card joins the outer grid, and
                // that grid becomes the cell's view.
                card.Content = details;
                cellGrid.Children.Add(card);
                cell.View = cellGrid;
                return cell;
            }

            /// <summary>
            /// Registers the element under the name in the cell's scope, and also copies the name
            /// into StyleId only when none is already set, so an existing StyleId is kept.
            /// </summary>
            private static void RegisterName(INameScope scope, string name, Element element) {
                scope.RegisterName(name, element);
                if (element.StyleId == null) {
                    element.StyleId = name;
                }
            }

            /// <summary>
            /// Wraps an icon, size and color into an IconSource, which is used as both an Image
            /// source and a Button image here.
            /// </summary>
            private static IconSource CreateIcon(Icon icon, double size, Color color) {
                return new IconSource {
                    Icon = icon,
                    Size = size,
                    Color = color
                };
            }

            /// <summary>
            /// Builds an image whose visibility is bound to the named property, so it is shown only
            /// while that value is true.
            /// </summary>
            private static Image IconImage(string visibleBinding, Icon icon, double size, Color color) {
                var image = new Image();
                image.SetBinding(VisualElement.IsVisibleProperty, visibleBinding);
                image.Source = CreateIcon(icon, size, color);
                return image;
            }

            /// <summary>
            /// Adds top and end alignment and a 15-unit right margin to IconImage, so the status
            /// icons line up along the right edge of the narrow column.
            /// </summary>
            private static Image StatusImage(string visibleBinding, Icon icon, double size, Color color) {
                var image = IconImage(visibleBinding, icon, size, color);
                image.VerticalOptions = LayoutOptions.Start;
                image.HorizontalOptions = LayoutOptions.End;
                image.Margin = new Thickness(0, 0, 15, 0);
                return image;
            }

            /// <summary>
            /// Applies the common look for the task buttons: height 40, small text, rounded corners
            /// and a white 18-size icon. The button is visible only while the bound flag is true.
            /// The Clicked handler is not set here, so callers wire it themselves.
            /// </summary>
            private static void ConfigureTaskButton(Button button, string visibleBinding, Color backgroundColor, string text, Icon icon) {
                button.HeightRequest = 40;
                button.SetBinding(VisualElement.IsVisibleProperty, visibleBinding);
                button.Margin = new Thickness(0, 2, 0, 2);
                button.BackgroundColor = backgroundColor;
                button.Text = text;
                button.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
                button.CornerRadius = 8;
                button.ImageSource = CreateIcon(icon, 18, Colors.White);
            }
        }
    }
}
