using SelmeMex.Common.Enums;

namespace SelmeMex.Domain.CoreEntities;

/// <summary>
/// Key, audit stamps and status shared by every stored entity.
/// </summary>
public abstract class BaseEntity
{
    public long Id { get; set; }

    public DateTime CreationTs { get; set; }

    public string CreationUserId { get; set; } = string.Empty;

    public DateTime? LastChangeTs { get; set; }

    public string? LastChangeUserId { get; set; }

    public StatusType StatusType { get; set; }
}
