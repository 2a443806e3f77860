using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using SelmeMex.Domain.Entities;

namespace SelmeMex.Data.Configurations
{
  /// <summary>
  /// Represents the TaskTypeMaster Configuration.
  /// </summary>
  public sealed class TaskTypeMasterConfiguration : IEntityTypeConfiguration<TaskTypeMaster>
  {
    /// <summary>
    /// Configures the TaskTypeMaster EntityTypeBuilder.
    /// </summary>
    /// <param name="builder">The builder.</param>
    public void Configure(EntityTypeBuilder<TaskTypeMaster> builder)
    {
      // TaskTypeMaster ids are assigned elsewhere and kept; the database does not generate a key
      // for them.
      builder.Property(t => t.Id).ValueGeneratedNever();
    }
  }
}
