/*
 * Names the status ids of the pickup list's tabs.
 */
namespace ZenvoNo.Mobile.Classes;

public static class Constants
{
    /// <summary>
    /// Inside Constants, the name Task means this nested class and not System.Threading.Tasks.Task.
    /// </summary>
    public static class Task
    {
        // PickupDeliveryStatusId of the pickup list's tabs.
        public enum Status { TaskStatus_New = 1, TaskStatus_Accepted = 2, TaskStatus_Arrived = 3, TaskStatus_Done = 4, TaskStatus_Rejected = 5, TaskStatus_Failed = 6, TaskStatus_Canceled = 8 }
    }
}
