/*
 * Declares an empty class that has only a parameterless constructor.
 */
namespace ZenvoNo.Mobile.PageModels
{
    public class DeliverySearchFocus
    {
        public DeliverySearchFocus()
        {
        }
    }
}
