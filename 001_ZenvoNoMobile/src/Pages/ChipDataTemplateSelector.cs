/*
 * Chooses a chip template for each item: selected tags get the selected template, and everything
 * else gets the normal one.
 */
namespace ZenvoNo.Mobile.Pages;

public class ChipDataTemplateSelector : DataTemplateSelector
{
    public required DataTemplate SelectedTagTemplate { get; set; }
    public required DataTemplate NormalTagTemplate { get; set; }

    protected override DataTemplate? OnSelectTemplate(object item, BindableObject container)
    {
        // Null items, non-Tag items and unselected tags all take the normal template.
        if ((item as Models.Tag)?.IsSelected != true)
        {
            return NormalTagTemplate;
        }
        return SelectedTagTemplate;
    }
}
