using System.ComponentModel.DataAnnotations;
using SelmeMex.Domain.CoreEntities;

namespace SelmeMex.Domain.Entities;

/// <summary>
/// The signed-in employee's profile, tokens and device.
/// </summary>
public class UserInfo : BaseEntity
{
    public long EmployeeId { get; set; }

    /// <summary>
    /// Employee codes longer than 10 characters fail MaxLength validation.
    /// </summary>
    [MaxLength(10)]
    public string EmployeeCode { get; set; } = string.Empty;

    [MaxLength(50)]
    public string FirstName { get; set; } = string.Empty;

    [MaxLength(50)]
    public string? LastName { get; set; }

    [MaxLength(50)]
    public string Email { get; set; } = string.Empty;

    /// <summary>
    /// A byte, so the user type ranges from 0 to 255.
    /// </summary>
    public byte UserType { get; set; }

    [MaxLength(100)]
    public string? DeviceId { get; set; }

    [MaxLength(50)]
    public string? DeviceName { get; set; }

    public string? AuthToken { get; set; }

    [MaxLength(256)]
    public string? RefreshToken { get; set; }

    public DateTime? TokenExpiry { get; set; }

    public DateTime? StartTime { get; set; }

    public DateTime? LastSync { get; set; }

    /// <summary>
    /// The hash and its salt are stored separately and are nullable.
    /// </summary>
    public byte[]? LocalPasswordHash { get; set; }

    public byte[]? LocalPasswordSalt { get; set; }
}
