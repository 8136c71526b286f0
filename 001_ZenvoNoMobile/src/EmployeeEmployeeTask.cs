/// <summary>
/// Link row pairing one employee id with one employee task id.
/// </summary>
public class EmployeeEmployeeTask
{
    public int EmployeeEmployeeTaskId { get; set; }
    public int EmployeeTaskId { get; set; }
    public int EmployeeId { get; set; }

}
