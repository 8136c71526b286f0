/*
 * Button subclass whose constructor only loads its XAML-defined appearance and content.
 */
namespace ZenvoNo.Mobile.Pages.Controls;
public partial class SignatureButton : Button { 
	public SignatureButton() {
		InitializeComponent();
	}
}
