
/*
 * Builds, in code, the row cells for two dashboard lists of transferred orders: one row per order
 * showing its number, reference and route, and one row per delivery location showing its order
 * count. Each LoadDataTemplate call creates a new ViewCell whose labels bind to properties of the
 * row's data item, so the cell holds no data of its own.
 */
namespace ZenvoNo.Mobile.Views.Sorter {
    
    
    public partial class DashboardPage {
        private sealed partial class TransferredTemplate
        {
            internal object LoadDataTemplate ()
            {
                var viewCell = new ViewCell();
                // Binding "." sets the cell's ClassId from the whole row item rather than from one
                // of its properties.
                viewCell.SetBinding(Element.ClassIdProperty, new Binding("."));

                var rowLayout = new StackLayout { Orientation = StackOrientation.Vertical };
                var contentLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                var detailLayout = new StackLayout();

                var orderLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    FontAttributes = FontAttributes.Bold
                };
                // A dynamic resource is looked up by key at runtime and is re-applied if that
                // resource entry is later replaced.
                orderLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                // With OrderId 42 and OrderReference "A7", the label reads "#42 Ref: A7".
                var orderBinding = new MultiBinding { StringFormat = "#{0} Ref: {1}" };
                orderBinding.Bindings.Add(new Binding("OrderId"));
                orderBinding.Bindings.Add(new Binding("OrderReference"));
                orderLabel.SetBinding(Label.TextProperty, orderBinding);
                detailLayout.Children.Add(orderLabel);

                // The origin and destination names sit side by side, joined by a literal dash, for
                // example "Dock - Bay 3".
                var routeLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                var fromLabel = new Label();
                fromLabel.SetBinding(Label.TextProperty, new Binding("LocationName"));
                routeLayout.Children.Add(fromLabel);
                var separatorLabel = new Label { Text = "-" };
                routeLayout.Children.Add(separatorLabel);
                var toLabel = new Label();
                toLabel.SetBinding(Label.TextProperty, new Binding("ToLocationName"));
                routeLayout.Children.Add(toLabel);
                detailLayout.Children.Add(routeLayout);

                // The nesting runs from the vertical row stack, to the horizontal content stack,
                // to the two-line detail stack.
                contentLayout.Children.Add(detailLayout);
                rowLayout.Children.Add(contentLayout);
                viewCell.View = rowLayout;
                return viewCell;
            }
        }

        private sealed class TotalTransferredTemplate
        {
            internal object[] parentValues;
            internal global::ZenvoNo.Mobile.Views.Sorter.DashboardPage root;

            public TotalTransferredTemplate ()
            {
            }

            internal object LoadDataTemplate ()
            {
                var viewCell = new ViewCell();
                viewCell.SetBinding(Element.ClassIdProperty, new Binding("."));

                // Unlike the per-order row, this row holds a single label and no nested stacks.
                var rowLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

                var locationLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    FontAttributes = FontAttributes.Bold
                };
                locationLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                // For DeliveryLocationName "North" and NbrOfOrders 5, the label shows "North: 5".
                var locationBinding = new MultiBinding { StringFormat = "{0}: {1}" };
                locationBinding.Bindings.Add(new Binding("DeliveryLocationName"));
                locationBinding.Bindings.Add(new Binding("NbrOfOrders"));
                locationLabel.SetBinding(Label.TextProperty, locationBinding);
                rowLayout.Children.Add(locationLabel);

                viewCell.View = rowLayout;
                return viewCell;
            }
        }
    }
}
