/*
 * Code-behind for a page listing pickup and delivery tasks; the XAML supplies the two list views,
 * and the constructor gives each one a template built in code. The nested TaskTemplate builds
 * every view of a task row by hand: each view is bound to a named property of the row's item, and
 * a small set of static helpers produces the icons, status images, nested lists and action
 * buttons. The page is handed to the template as root, so the template's buttons can raise the
 * page's click handlers and the nested templates can reach the page too.
 */
using System;
using System.Runtime.CompilerServices;
using ZenvoNo.Mobile.Helpers;
using ZenvoNo.Mobile.ViewModels;
using Newtonsoft.Json;
using Plugin.SimpleAudioPlayer;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms.Bootstrap.Icons;
using ZXing.Net.Mobile;

namespace ZenvoNo.Mobile.Views
{
    public partial class RtsPage : ContentPage
    {
		
public RtsPage ()
{
	// InitializeComponent must run first, because it creates the XAML-named list views; assigning
	// their templates before this call would fail on null references.
	InitializeComponent ();
	// DataTemplate with a factory calls the method once for each cell it creates, so every row
	// gets its own fresh views.
	ListViewPickupDeliveryGroup.ItemTemplate = new DataTemplate(CreateTaskGroupCell);
	// The page passes itself as root so the button handlers wired inside the template run on this
	// page instance.
	ListViewItems.ItemTemplate = new DataTemplate(new TaskTemplate { root = this }.LoadDataTemplate);
  IPlatform platform = DependencyService.Get<IPlatform>();
  // The comparison ignores case, so "android" and "ANDROID" also match; only on that platform is
  // the toolbar item with scanner.png and BtnScan_Clicked added.
  if(string.Compare(platform.GetPlatformname(), "Android", true) == 0){
    var toolbarItem4 = new ToolbarItem();
    toolbarItem4.IconImageSource = "scanner.png";
    toolbarItem4.Clicked += BtnScan_Clicked;
    this.ToolbarItems.Add(toolbarItem4);
  }
}

        private sealed partial class TaskTemplate
        {
            /// <summary>
            /// Builds one task row as a two-column grid: a fixed 70-unit left column holding the
            /// assign time above a column of status icons, and a star-sized right column holding a
            /// rounded white frame with the task details. Every text, visibility flag and list is
            /// bound by property name, so the item must expose those names or the views fall back
            /// to their defaults.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var assignTimeLabel = new Label
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    Padding = new Thickness(0),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.FromHex("#BFC0C0"),
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Start
                };
                // Row 0 and column 0 of the outer item grid put the assign time at the top of the
                // left column.
                Grid.SetRow(assignTimeLabel, 0);
                Grid.SetColumn(assignTimeLabel, 0);
                assignTimeLabel.SetBinding(Label.TextProperty, "AssignTime");

                // The line and the icon stack share one grid cell, so they overlap; the stack is
                // added later and is drawn over the line.
                var statusLine = new BoxView
                {
                    Color = Colors.Silver,
                    Margin = new Thickness(15, 0, 50, 0)
                };

                var statusStack = new StackLayout
                {
                    Padding = new Thickness(0),
                    Margin = new Thickness(5, 0, 0, 0),
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = Colors.Transparent
                };
                // Each status icon is shown only while its Show* flag is true on the item; the
                // last two use size 30 instead of 20.
                statusStack.Children.Add(CreateStatusImage("ShowPickup", (Icon)61733, 20, Color.FromHex("#2196F3")));
                statusStack.Children.Add(CreateStatusImage("ShowWarehouse", (Icon)62500, 20, Colors.Black));
                statusStack.Children.Add(CreateStatusImage("ShowConsignee", (Icon)62682, 20, Colors.Black));
                statusStack.Children.Add(CreateStatusImage("ShowDelivery", (Icon)61766, 20, Colors.Red));
                statusStack.Children.Add(CreateStatusImage("ShowWithDriver", (Icon)62954, 20, Colors.Green));
                statusStack.Children.Add(CreateStatusImage("ShowDone", (Icon)62062, 30, Colors.Green));
                statusStack.Children.Add(CreateStatusImage("ShowDoneAll", (Icon)62057, 30, Colors.Green));

                var statusGrid = new Grid();
                Grid.SetRow(statusGrid, 1);
                Grid.SetColumn(statusGrid, 0);
                statusGrid.Children.Add(statusLine);
                statusGrid.Children.Add(statusStack);

                // Row 0 of the detail grid holds the order text plus the COD and return markers;
                // no column is set, so it sits in column 0.
                var orderStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                Grid.SetRow(orderStack, 0);

                var childOrderLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The child and parent labels share one format but differ in their first value and
                // their visibility flag. For example, OrderId 12, OrderReference A7 and
                // ShipmentTypeName Express render as "Order: 12-A7 Express".
                childOrderLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowChiledSection");
                childOrderLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                childOrderLabel.SetBinding(Label.TextProperty, new MultiBinding
                {
                    StringFormat = "Order: {0}-{1} {2}",
                    Bindings =
                    {
                        new Binding("OrderId"),
                        new Binding("OrderReference"),
                        new Binding("ShipmentTypeName")
                    }
                });
                orderStack.Children.Add(childOrderLabel);

                var parentOrderLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Same layout as the child label, but the order number comes from MainParentId and
                // the label shows only when ShowParentSection is true.
                parentOrderLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowParentSection");
                parentOrderLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                parentOrderLabel.SetBinding(Label.TextProperty, new MultiBinding
                {
                    StringFormat = "Order: {0}-{1} {2}",
                    Bindings =
                    {
                        new Binding("MainParentId"),
                        new Binding("OrderReference"),
                        new Binding("ShipmentTypeName")
                    }
                });
                orderStack.Children.Add(parentOrderLabel);

                var codImage = new Image
                {
                    Source = CreateIcon((Icon)63030, 25, Colors.Red)
                };
                // The COD marker uses the same ShowCODList flag as the COD list further down, so
                // the two appear and disappear together.
                codImage.SetBinding(VisualElement.IsVisibleProperty, "ShowCODList");
                orderStack.Children.Add(codImage);

                var returnImage = new Image
                {
                    Source = CreateIcon((Icon)61719, 25, Color.FromHex("#3699FF"))
                };
                returnImage.SetBinding(VisualElement.IsVisibleProperty, "ShowWithReturn");
                orderStack.Children.Add(returnImage);

                var deliveryStack = new StackLayout();
                Grid.SetRow(deliveryStack, 1);

                // IsVisible is a fixed false here and not bound, so this label stays hidden
                // whatever the item holds, even though its text is still bound.
                var deliveryTypeLabel = new Label
                {
                    IsVisible = false,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                deliveryTypeLabel.SetBinding(Label.TextProperty, "PickupDeliveryType");
                deliveryTypeLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                deliveryStack.Children.Add(deliveryTypeLabel);

                var deliveryNameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                deliveryNameLabel.SetBinding(Label.TextProperty, "DeliveryName");
                deliveryNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                deliveryStack.Children.Add(deliveryNameLabel);

                var consigneeNameLabel = new Label();
                consigneeNameLabel.SetBinding(Label.TextProperty, "ConsigneeName");
                Grid.SetRow(consigneeNameLabel, 2);
                consigneeNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");

                var contactStack = new StackLayout
                {
                    Spacing = 25,
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Colors.Transparent
                };
                Grid.SetRow(contactStack, 3);

                var contactNumberLabel = new Label();
                contactNumberLabel.SetBinding(Label.TextProperty, "ConsigneeContactMobileNumber");
                contactNumberLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                contactStack.Children.Add(contactNumberLabel);

                // The COD and refund lists go in rows 4 and 5; each gets its height, visibility
                // and items from the item, and root is passed on to their templates.
                var codListView = CreateCodListView(4, "CODheight", "ShowCODList", "OrderCod",
                    new DataTemplate(new CodTemplate { root = root }.LoadDataTemplate));

                var codRefundListView = CreateCodListView(5, "CodRefundheight", "ShowCODRefundList", "CodRefundList",
                    new DataTemplate(new CodRefundTemplate { root = root }.LoadDataTemplate));

                var buttonStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Colors.Transparent,
                    Padding = new Thickness(0)
                };
                // Row 6 of the detail grid holds the action buttons; each button appears only when
                // its own Show* flag is true.
                Grid.SetRow(buttonStack, 6);

                // The handler comes from root, so a tap on any row's button runs the page's
                // handler; the handler tells rows apart only by its sender.
                var btnAcceptTask = CreateTaskButton("btnAcceptTask", "ShowAccept", Color.FromHex("#1BC5BD"), "Accept", (Icon)63027, root.btnAcceptTask_Clicked);
                buttonStack.Children.Add(btnAcceptTask);

                var btnRejectTask = CreateTaskButton("btnRejectTask", "ShowReject", Color.FromHex("#F64E60"), "Reject", (Icon)63065, root.btnRejectTask_Clicked);
                buttonStack.Children.Add(btnRejectTask);

                var btnScanTask = CreateTaskButton("btnScanTask", "ShowScan", Colors.Black, "Scan", (Icon)62977, root.btnScanTask_Clicked);
                buttonStack.Children.Add(btnScanTask);

                var failureStatusLabel = new Label
                {
                    Padding = new Thickness(0),
                    TextColor = Color.FromHex("#F64E60")
                };
                Grid.SetRow(failureStatusLabel, 8);
                failureStatusLabel.SetBinding(Label.TextProperty, "PickupDeliveryFailureStatusName");
                failureStatusLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");

                // All rows but the last size to their content; the last has a fixed height of 20.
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
                        new RowDefinition { Height = new GridLength(20) }
                    }
                };
                detailGrid.Children.Add(orderStack);
                detailGrid.Children.Add(deliveryStack);
                detailGrid.Children.Add(consigneeNameLabel);
                detailGrid.Children.Add(contactStack);
                detailGrid.Children.Add(codListView);
                detailGrid.Children.Add(codRefundListView);
                detailGrid.Children.Add(buttonStack);
                detailGrid.Children.Add(failureStatusLabel);

                var detailFrame = new Frame
                {
                    CornerRadius = 8,
                    BackgroundColor = Color.FromHex("#FFFFFF"),
                    Margin = new Thickness(0, 5, 5, 5),
                    Padding = new Thickness(5),
                    Content = detailGrid
                };
                // The frame spans both outer rows in column 1, so the detail card stands beside
                // both the time and the status column.
                Grid.SetRow(detailFrame, 0);
                Grid.SetRowSpan(detailFrame, 2);
                Grid.SetColumn(detailFrame, 1);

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
                itemGrid.Children.Add(assignTimeLabel);
                itemGrid.Children.Add(statusGrid);
                itemGrid.Children.Add(detailFrame);

                var cell = new ViewCell();
                // Tags each cell with the item's PickupDeliveryId through ClassId.
                cell.SetBinding(Element.ClassIdProperty, "PickupDeliveryId");
                cell.View = itemGrid;
                return cell;
            }

            /// <summary>
            /// Builds a new IconSource on every call, setting the icon through its bindable
            /// property, so no icon object is shared between rows.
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
            /// The image is right-aligned with a 15-unit right margin and shows only while the
            /// bound flag is true.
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
            /// Returns a borderless list with selection turned off whose height is bound to an item
            /// property, not measured from its rows. The item therefore decides how tall the nested
            /// list is inside the row, while HasUnevenRows lets each inner row differ from the
            /// 70-unit RowHeight.
            /// </summary>
            private static ListView CreateCodListView(int row, string heightPath, string visibilityPath, string itemsPath, DataTemplate itemTemplate)
            {
                var listView = new ListView
                {
                    Margin = new Thickness(0),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    RowHeight = 70,
                    HasUnevenRows = true,
                    SeparatorVisibility = SeparatorVisibility.None,
                    SeparatorColor = Colors.Transparent,
                    SelectionMode = ListViewSelectionMode.None
                };
                Grid.SetRow(listView, row);
                listView.SetBinding(VisualElement.HeightRequestProperty, heightPath);
                listView.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
                listView.SetBinding(ListView.ItemsSourceProperty, itemsPath);
                listView.ItemTemplate = itemTemplate;
                return listView;
            }

            /// <summary>
            /// Makes a rounded 40-unit button with a white 18-unit icon. StyleId carries the given
            /// name, and the handler is subscribed to this one button only.
            /// </summary>
            private static Button CreateTaskButton(string name, string visibilityPath, Color backgroundColor, string text, Icon icon, EventHandler clicked)
            {
                var button = new Button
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
                button.Clicked += clicked;
                button.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
                return button;
            }
        }

  	}
}
