/*
 * Builds the row template for the packed-orders list, where each row shows an order's id and
 * reference in bold beside a trash button. The template reads OrderId, OrderReference and
 * ShowDelete from each bound item, and every row's button is wired to the page's single
 * btnRemove_Clicked handler.
 */
using Newtonsoft.Json;
using Xamarin.Forms.Bootstrap.Icons;

namespace ZenvoNo.Mobile.Views.Sorter
{
    public partial class PackingPage : ContentPage
    {
        private DataTemplate CreatePackedOrderTemplate()
        {
            // The DataTemplate runs this factory each time the list needs a new row, so each row
            // gets its own cell, label and button.
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();
                cell.SetBinding(Element.ClassIdProperty, ".");

                var layout = new StackLayout
                {
                    Padding = new Thickness(15, 0),
                    Orientation = StackOrientation.Horizontal
                };

                var label = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    FontAttributes = FontAttributes.Bold
                };
                label.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                // For OrderId 42 and OrderReference "A1", the label reads "#42 Ref: A1".
                label.SetBinding(Label.TextProperty, new MultiBinding
                {
                    StringFormat = "#{0} Ref: {1}",
                    Bindings =
                    {
                        new Binding("OrderId"),
                        new Binding("OrderReference")
                    }
                });
                layout.Children.Add(label);

                var btnRemove = new Button
                {
                    StyleId = "btnRemove",
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    BackgroundColor = Colors.Transparent,
                    WidthRequest = 20,
                    HeightRequest = 20,
                    ImageSource = new IconSource
                    {
                        Icon = Icon.Trash,
                        Size = 25,
                        Color = Color.FromHex("#F64E60")
                    }
                };
                // The button shows only while the item's ShowDelete is true.
                btnRemove.SetBinding(VisualElement.IsVisibleProperty, "ShowDelete");
                // Each row's button holds its own order id while all rows share one Clicked
                // handler.
                btnRemove.SetBinding(Element.ClassIdProperty, "OrderId");
                btnRemove.Clicked += btnRemove_Clicked;
                layout.Children.Add(btnRemove);

                cell.View = layout;
                return cell;
            });
        }
    }
}
