using System.ComponentModel.DataAnnotations;
using SelmeMex.Common.Enums;
using SelmeMex.Domain.CoreEntities;

namespace SelmeMex.Domain.Entities;

/// <summary>
/// This device's provisioning request and its last known approval status.
/// </summary>
public class DeviceProvisioning : BaseEntity
{
    [MaxLength(15)]
    public string EmpCode { get; set; } = string.Empty;

    public ApprovalStatusType ApprovalStatusType { get; set; }

    public long EmployeeId { get; set; }

    public DateTime LastCheckedTs { get; set; }
}
