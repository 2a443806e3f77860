using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using SelmeMex.Domain.Entities;

namespace SelmeMex.Data.Configurations
{
  /// <summary>
  /// Represents the announcement Configuration.
  /// </summary>
  public sealed class AnnouncementConfiguration : IEntityTypeConfiguration<Announcement>
  {
    /// <summary>
    /// Configures the Announcement EntityTypeBuilder.
    /// </summary>
    /// <param name="builder">The builder.</param>
    public void Configure(EntityTypeBuilder<Announcement> builder)
    {
      // Announcement ids are assigned outside this database and stored as given, so the value must
      // be set before saving.
      builder.Property(a => a.Id).ValueGeneratedNever();
    }
  }
}
