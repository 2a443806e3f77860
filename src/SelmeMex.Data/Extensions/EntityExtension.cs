using SelmeMex.Common.Enums;
using SelmeMex.Domain.CoreEntities;

namespace SelmeMex.Data.Extensions
{
  /// <summary>
  /// Represents the entity extension.
  /// </summary>
  public static class EntityExtension
  {
    /// <summary>
    /// Populates the meta data.
    /// </summary>
    /// <param name="entity">The entity.</param>
    /// <param name="currentUserId">The current user identifier.</param>
    /// <param name="statusType">The status type.</param>
    public static void PopulateMetaData(this BaseEntity entity, string currentUserId = "System", StatusType statusType = StatusType.Active)
    {
      // Id above zero is taken to mean the row was already saved, so only the last-change stamp
      // moves and creation data and status stay untouched.
      if (entity.Id > 0)
      {
        entity.LastChangeUserId = currentUserId;
        entity.LastChangeTs = DateTime.Now;
      }
      else
      {
        // A new entity (Id zero or less) gets its creator, creation time and initial status; the
        // last-change fields stay as they were.
        entity.CreationUserId = currentUserId;
        entity.CreationTs = DateTime.Now;
        entity.StatusType = statusType;
      }
    }

    /// <summary>
    /// Populates the creation meta data.
    /// </summary>
    /// <param name="entity">The entity.</param>
    /// <param name="currentUserId">The current user identifier.</param>
    /// <param name="statusType">The status type.</param>
    public static void PopulateCreationMetaData(this BaseEntity entity, string currentUserId, StatusType statusType = StatusType.Active)
    {
      // Stamps creation fields regardless of Id, so it suits entities whose Id is set before the
      // first save.
      entity.CreationUserId = currentUserId;
      entity.CreationTs = DateTime.Now;
      entity.StatusType = statusType;
    }
  }
}
