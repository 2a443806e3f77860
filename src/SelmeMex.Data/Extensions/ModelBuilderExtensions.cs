using Microsoft.EntityFrameworkCore;

namespace SelmeMex.Data.Extensions
{
  /// <summary>
  /// Extensions methods for <see cref="ModelBuilder"/>
  /// </summary>
  // This extension method will convert all table & Column & constraint names to lower case
  public static class ModelBuilderExtensions
  {
    /// <summary>
    /// Uses the lowercase column names.
    /// </summary>
    /// <param name="modelBuilder">The model builder.</param>
    public static void UseLowercaseColumnNames(this ModelBuilder modelBuilder)
    {
      foreach (var entity in modelBuilder.Model.GetEntityTypes())
      {
        // Entities mapped to views are skipped, so view names keep their casing.
        if (entity.GetViewName() != null)
          continue;
        // Every name below is lower-cased in place, so a table "UserInfo" is created as
        // "userinfo".
        entity.SetTableName(entity.GetTableName()?.ToLower());

        foreach (var property in entity.GetProperties())
          property.SetColumnName(property.GetColumnName().ToLower());

        foreach (var key in entity.GetKeys())
        {
          var keyName = key.GetName();

          // Keys and foreign keys may have no name, so those are left alone instead of being
          // lower-cased.
          if (keyName != null)
            key.SetName(keyName.ToLower());
        }

        foreach (var key in entity.GetForeignKeys())
        {
          var keyName = key.GetConstraintName();

          if (keyName != null)
            key.SetConstraintName(keyName.ToLower());
        }

        foreach (var index in entity.GetIndexes())
        {
          var indexName = index.GetDatabaseName();
          // Index names are lower-cased without a null check, unlike keys.
          index.SetDatabaseName(indexName.ToLower());
        }
      }
    }
  }
}
