/*
 * Gives a class nested two levels deep in a page a public constructor that does nothing.
 */
using Microsoft.Maui.Controls;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class DeliveryPage : ContentPage
{
	private sealed partial class DeliveryScope
	{
		internal sealed partial class DeliveryStepScope
		{
			public DeliveryStepScope()
			{
			}
		}
	}
}
