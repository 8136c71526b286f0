/*
 * Declares a class with no fields or behavior, only an empty parameterless constructor.
 */
namespace ZenvoNo.Mobile.PageModels
{
    public class RemoveSearchFocus
    {
        public RemoveSearchFocus()
        {
        }
    }
}
