using ZenvoNo.Mobile.ViewModels;

namespace ZenvoNo.Mobile.Views
{
    /// <summary>
    /// The delivery page.
    /// </summary>
    public partial class DeliveryPage : ContentPage
    {
        /// <summary>
        /// Creates the cell template that shows an amount in red.
        /// </summary>
        /// <returns>The data template.</returns>
        private static DataTemplate CreateRedAmountTemplate()
        {
            return CreateAmountTemplate(Colors.Red);
        }

        /// <summary>
        /// Creates the cell template that shows an amount in blue.
        /// </summary>
        /// <returns>The data template.</returns>
        private static DataTemplate CreateBlueAmountTemplate()
        {
            return CreateAmountTemplate(Colors.Blue);
        }

        /// <summary>
        /// Creates a cell template that shows the currency code and the formatted amount.
        /// </summary>
        /// <param name="textColor">The text color of the amount.</param>
        /// <returns>The data template.</returns>
        private static DataTemplate CreateAmountTemplate(Color textColor)
        {
            // Each call of the factory builds a new label and cell, so rows never share a view and
            // each row's binding targets only its own label.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    TextColor = textColor
                };

                // With CurrencyCode "USD" and FormattedAmount "12.50" the label reads "- USD
                // 12.50". Both colors keep the leading dash because it is part of the format, not
                // of the color choice.
                var text = new MultiBinding { StringFormat = "- {0} {1}" };
                text.Bindings.Add(new Binding("CurrencyCode"));
                text.Bindings.Add(new Binding("FormattedAmount"));
                label.SetBinding(Label.TextProperty, text);

                return new ViewCell { View = label };
            });
        }
    }
}
