/*
 * Holds a model name and description; both default to null.
 */
namespace ZenvoNo.Mobile.Views.Sorter;

public class EZPrintModel
{
    public EZPrintModel()
    {

    }

    public string ModelName { get; set; }

    public string ModelDescription { get; set; }
}
