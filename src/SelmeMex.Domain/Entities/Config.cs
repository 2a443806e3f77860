using SelmeMex.Domain.CoreEntities;

namespace SelmeMex.Domain.Entities;

/// <summary>
/// A key/value application setting.
/// </summary>
public class Config : BaseEntity
{
    public string Key { get; set; } = string.Empty;

    public string Value { get; set; } = string.Empty;

    public string DefaultValue { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    public bool IsVisibleInUi { get; set; }
}
