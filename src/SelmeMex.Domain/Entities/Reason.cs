using System.ComponentModel.DataAnnotations;
using SelmeMex.Common.Enums;
using SelmeMex.Domain.CoreEntities;

namespace SelmeMex.Domain.Entities;

/// <summary>
/// A reason that can be given for idle or edited time.
/// </summary>
public class Reason : BaseEntity
{
    [MaxLength(100)]
    public string Name { get; set; } = string.Empty;

    [MaxLength(200)]
    public string Description { get; set; } = string.Empty;

    public IdleType IdleType { get; set; }
}
