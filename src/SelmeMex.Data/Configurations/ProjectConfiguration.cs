using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using SelmeMex.Domain.Entities;

namespace SelmeMex.Data.Configurations
{
  /// <summary>
  /// Represents the Project Configuration.
  /// </summary>
  public sealed class ProjectConfiguration : IEntityTypeConfiguration<Project>
  {
    /// <summary>
    /// Configures the Project EntityTypeBuilder.
    /// </summary>
    /// <param name="builder">The builder.</param>
    public void Configure(EntityTypeBuilder<Project> builder)
    {
      // Project ids come from outside and are kept as given; nothing generates them locally.
      builder.Property(p => p.Id).ValueGeneratedNever();
    }
  }
}
