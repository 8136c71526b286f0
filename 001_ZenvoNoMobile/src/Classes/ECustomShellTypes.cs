namespace ZenvoNo.Mobile.Classes;

// The driver's task (EmployeeTask ids): it decides which driver tabs show.
public enum ECustomShellTypes
{
    /// <summary>
    /// The numbers must match EmployeeTaskId, because GetDriverTask casts the id straight to this
    /// enum.
    /// </summary>
    Pickup = 1,
    Delivery = 2,
    Transfer = 3,
    PickupDelivery = 4
}
