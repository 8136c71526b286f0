namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssignedPage 
    {
    }
}
