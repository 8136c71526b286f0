namespace ZenvoNo.Mobile.Views;

public partial class PickupDeliveryPage
{
    // The page whose handlers the task cell's buttons call.
    private sealed partial class TaskTemplate
    {
        /// <summary>
        /// This must be set before LoadDataTemplate runs, because every cell wires its button
        /// handlers to this page.
        /// </summary>
        internal PickupDeliveryPage root;
    }
}
