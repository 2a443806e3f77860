using System.ComponentModel.DataAnnotations;
using SelmeMex.Domain.CoreEntities;

namespace SelmeMex.Domain.Entities;

/// <summary>
/// A task type timesheet entries are booked against.
/// </summary>
public class TaskTypeMaster : BaseEntity
{
    [MaxLength(200)]
    public string Name { get; set; } = string.Empty;

    public bool IsActive { get; set; }

    public bool IsLeave { get; set; }
}
