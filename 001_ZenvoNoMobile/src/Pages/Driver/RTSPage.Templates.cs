namespace ZenvoNo.Mobile.Pages.Driver;

// The RTS page's view (Pages/Driver/RTSPage.View.cs) creates PageTitle and txtSearch and its list rows
// with these templates: a group (shipper or bin, with its count) and a task (order code, shipper, consignee).
public partial class RTSPage
{
    Label PageTitle;
    SearchBar txtSearch;

    /// <summary>
    /// Rows bind by property name against each list item; no type is checked.
    /// </summary>
    sealed class GroupItemTemplate
    {
        internal RTSPage root;
        internal object LoadDataTemplate() => Row("ShipperName", "BinsName", "Count");
    }

    sealed class RecordItemTemplate
    {
        internal RTSPage root;
        internal object LoadDataTemplate() => Row("Label", "ShipperName", "ConsigneeName");
    }

    /// <summary>
    /// One label per path, in the order given. A path missing on the item leaves its label empty.
    /// </summary>
    static View Row(params string[] paths)
    {
        var row = new HorizontalStackLayout { Spacing = 10, Padding = new Thickness(5) };
        foreach (var path in paths)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            row.Children.Add(label);
        }
        return row;
    }
}
