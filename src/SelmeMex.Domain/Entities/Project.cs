using System.ComponentModel.DataAnnotations;
using SelmeMex.Domain.CoreEntities;

namespace SelmeMex.Domain.Entities;

/// <summary>
/// A project timesheet entries are booked against.
/// </summary>
public class Project : BaseEntity
{
    [MaxLength(50)]
    public string? Code { get; set; }

    [MaxLength(200)]
    public string Name { get; set; } = string.Empty;

    public bool IsActive { get; set; }
}
