namespace ZenvoNo.Mobile.Views.Sorter
{
    // The controls the page's C# InitializeComponent makes, and what its item template loaders lack (XAML compilation's generated part).
    public partial class DashboardPage
    {
        /// <summary>
        /// These fields match the controls the page layout declares. The day frames and labels come
        /// in Monday-to-Sunday sets.
        /// </summary>
        Grid WeekDays;
        ImageButton PreviousWeek, NextWeek;
        Frame btnMonday, btnTuesday, btnWednesday, btnThursday, btnFriday, btnSaturday, btnSunday;
        Label lblSelectedDate, lblTitle, lblTitleTransferred, lblTitleTotalTransferred,
            txtMonday, txtTuesday, txtWednesday, txtThursday, txtFriday, txtSaturday, txtSunday,
            intMonday, intTuesday, intWednesday, intThursday, intFriday, intSaturday, intSunday;
        ListView ListViewItems, ListViewItemsTransferred, ListViewItemsTotalTransferred;

        /// <summary>
        /// Holds the page and parent values that an item template needs. Its rows use the layout
        /// that CreateOrderItemTemplate defines.
        /// </summary>
        sealed class ItemsTemplate
        {
            internal object[] parentValues;
            internal DashboardPage root;
            internal object LoadDataTemplate() => root.CreateOrderItemTemplate().CreateContent();
        }

        sealed partial class TransferredTemplate
        {
            internal object[] parentValues;
            internal DashboardPage root;
        }
    }
}

// The task statuses and type of the transfers the sorter dashboard lists (a confirmed package is carried as a transfer).
public partial class PickupDelivery
{
    /// <summary>
    /// The values are explicit because casts and stored codes depend on the number, not the name,
    /// so they must not be renumbered.
    /// </summary>
    public enum PickupDeliveryStatuses { Scheduled = 1, InTransit = 3 }
    public enum PickupDeliveryTypes { BulkScan = 3 }
}
