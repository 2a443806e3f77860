using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using SelmeMex.Domain.Entities;

namespace SelmeMex.Data.Configurations
{
  /// <summary>
  /// Represents the UserInfo Configuration.
  /// </summary>
  public sealed class UserInfoConfiguration : IEntityTypeConfiguration<UserInfo>
  {
    /// <summary>
    /// Configures the UserInfo EntityTypeBuilder.
    /// </summary>
    /// <param name="builder">The builder.</param>
    public void Configure(EntityTypeBuilder<UserInfo> builder)
    {
      // UserInfo ids are kept as given; the seeding code sets Id to the employee id.
      builder.Property(u => u.Id).ValueGeneratedNever();
    }
  }
}
