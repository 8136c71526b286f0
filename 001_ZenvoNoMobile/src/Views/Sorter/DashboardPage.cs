/*
 * A Xamarin.Forms page loads its layout from markup in the constructor and can build a list-row
 * template for orders, where each cell shows the order number and reference on a bold line with
 * the location name beneath it.
 */
using Xamarin.Forms.Bootstrap.Icons;
using ZXing;
using ZXing.Common;
namespace ZenvoNo.Mobile.Views.Sorter
{
    public partial class DashboardPage : ContentPage
    {
        public DashboardPage()
        {

            // Loads the layout declared in the page's markup; it has to run before anything uses
            // the elements that layout creates.
            InitializeComponent();
        }

        private DataTemplate CreateOrderItemTemplate()
        {
            // The factory runs once for each cell the list creates, so each row gets its own
            // controls.
            return new DataTemplate(() =>
            {
                var lblOrder = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    FontAttributes = FontAttributes.Bold
                };
                lblOrder.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                // With OrderId 42 and OrderReference "A7" the label reads "#42 Ref: A7".
                var orderBinding = new MultiBinding { StringFormat = "#{0} Ref: {1}" };
                orderBinding.Bindings.Add(new Binding("OrderId"));
                orderBinding.Bindings.Add(new Binding("OrderReference"));
                lblOrder.SetBinding(Label.TextProperty, orderBinding);

                var lblLocation = new Label();
                lblLocation.SetBinding(Label.TextProperty, "LocationName");

                var details = new StackLayout();
                details.Children.Add(lblOrder);
                details.Children.Add(lblLocation);

                var row = new StackLayout { Orientation = StackOrientation.Horizontal };
                row.Children.Add(details);

                var container = new StackLayout { Orientation = StackOrientation.Vertical };
                container.Children.Add(row);

                var cell = new ViewCell { View = container };
                // The "." path binds ClassId to the whole bound item rather than to one of its
                // properties.
                cell.SetBinding(Element.ClassIdProperty, ".");
                return cell;
            });
        }
    }
}
