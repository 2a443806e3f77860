using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using SelmeMex.Domain.Entities;

namespace SelmeMex.Data.Configurations
{
  /// <summary>
  /// Represents the Reason Configuration.
  /// </summary>
  public sealed class ReasonConfiguration : IEntityTypeConfiguration<Reason>
  {
    /// <summary>
    /// Configures the Reason EntityTypeBuilder.
    /// </summary>
    /// <param name="builder">The builder.</param>
    public void Configure(EntityTypeBuilder<Reason> builder)
    {
      // Reason ids are kept as supplied from outside, so inserting a Reason without an Id set is
      // not filled in here.
      builder.Property(r => r.Id).ValueGeneratedNever();
    }
  }
}
