/*
 * Shows a page whose XAML bindings use the page model it receives.
 */
using ZenvoNo.Mobile.PageModels;

namespace ZenvoNo.Mobile.Pages;

public partial class ProjectListPage : ContentPage
{
	public ProjectListPage(ProjectListPageModel model)
	{
		// Set before InitializeComponent so bindings find the model when created.
		BindingContext = model;
		InitializeComponent();
	}
}
