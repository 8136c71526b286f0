
/*
 * Builds two shared list-cell templates, red and blue, that show an amount as a minus sign,
 * currency code and amount.
 */
namespace ZenvoNo.Mobile.Views
{
	public partial class TransferPage : ContentPage
	{
		private static readonly DataTemplate RedAmountTemplate = CreateAmountTemplate(Colors.Red);

		private static readonly DataTemplate BlueAmountTemplate = CreateAmountTemplate(Colors.Blue);

		private static DataTemplate CreateAmountTemplate(Color textColor)
		{
			// The factory runs for each cell, so every cell gets its own label.
			return new DataTemplate(() =>
			{
				// With CurrencyCode "EUR" and FormattedAmount "12.50", the label shows "- EUR
				// 12.50".
				var amountBinding = new MultiBinding { StringFormat = "- {0} {1}" };
				amountBinding.Bindings.Add(new Binding("CurrencyCode"));
				amountBinding.Bindings.Add(new Binding("FormattedAmount"));

				var amountLabel = new Label
				{
					Margin = new Thickness(0),
					Padding = new Thickness(0),
					TextColor = textColor
				};
				amountLabel.SetBinding(Label.TextProperty, amountBinding);

				return new ViewCell { View = amountLabel };
			});
		}
	}
}
