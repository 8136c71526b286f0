
/*
 * Shows a modal list of the given orders' pieces, leaving out those marked "Checked Out".
 */
namespace ZenvoNo.Mobile.Pages.Driver;

/// <summary>
/// Page for displaying missing pieces
/// </summary>
public partial class MissingPiecesPage : ContentPage
{
	public MissingPiecesPage(List<MissingPiecesObj> missingOrders)
	{
		InitializeComponent();

		// Select sets each piece's ClientName from its parent order before filtering, and the
		// status match is exact and case-sensitive.
		var pieces = missingOrders
			.SelectMany(x => x.Pieces.Select(p => { p.ClientName = x.ClientName; return p; }))
			.Where(x => x.status != "Checked Out")
			.ToList();

		PiecesCollection.ItemsSource = pieces;

		this.BindingContext = this;
	}

	private async void CloseButton_Clicked(object sender, EventArgs e)
	{
		// Close the modal page
		await Navigation.PopModalAsync();
	}
}
