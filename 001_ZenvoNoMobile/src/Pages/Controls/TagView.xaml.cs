/*
 * Border subclass whose constructor only loads the content defined in its XAML.
 */
using ZenvoNo.Mobile.Models; 

namespace ZenvoNo.Mobile.Pages.Controls;
public partial class TagView : Border { 
	public TagView() {
		InitializeComponent();
	}
}
