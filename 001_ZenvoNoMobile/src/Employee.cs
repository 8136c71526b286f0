/// <summary>
/// Employee record sent to and received from the employee endpoints. It holds contact data,
/// organisation ids (type, department, position, division, location, parent, company, vendor),
/// salary, daily order limit, vehicle and licence details, and a linked user id. The dates of
/// birth, hiring, layoff and licence expiry are nullable, as is VehicleId, so they may be absent.
/// Other ids default to 0.
/// </summary>
public class Employee
{
    public int EmployeeId { get; set; }
    public string EmployeeName { get; set; }
    public string Email { get; set; }
    public string MobileNumber { get; set; }
    public string PhoneNumber { get; set; }
    public string AddressDetails { get; set; }
    public DateTime? DateOfBirth { get; set; }
    public int EmployeeTypeId { get; set; }
    public int DepartmentId { get; set; }
    public int PositionId { get; set; }
    public int DivisionId { get; set; }
    public DateTime? HiredDate { get; set; }
    public DateTime? LayoffDate { get; set; }
    public double Salary { get; set; }
    public int? VehicleId { get; set; }
    public double MaxOrderPerDay { get; set; }
    public string DrivingLicenseNumber { get; set; }
    public DateTime? DrivingLicenseExpiryDate { get; set; }
    public int UsersId { get; set; }
    public string ImagePath { get; set; }
    public int CompanyId { get; set; }
    public bool Active { get; set; }
    public int ParentId { get; set; }
    public int LocationId { get; set; }
    public bool External { get; set; }
    public int VendorId { get; set; }
}
