/*
 * Maps the Bosch user entity onto its table, keyed by BUserId alone, with four required integer
 * columns and a name column.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class BoschUserConfiguration : IEntityTypeConfiguration<BoschUser>
{
    #region [Public Functions:]
    public void Configure(EntityTypeBuilder<BoschUser> builder)
    {
        // ValueGeneratedNever means the application must set BUserId before an insert, because the
        // database assigns no key.
        builder.Property(x => x.BUserId).IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasColumnName("BUserId").HasColumnType("int");
        builder.Property(x => x.UserId).IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasColumnName("UserId").HasColumnType("int");
        builder.Property(x => x.GroupId).IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasColumnName("GroupId").HasColumnType("int");
        builder.Property(x => x.Passcode).IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasColumnName("Passcode").HasColumnType("int");
        // varchar(32) holds non-Unicode text of at most 32 characters, and unlike the other
        // columns IsRequired is not called here.
        builder.Property(x => x.UserName).ValueGeneratedNever().HasMaxLength(32).HasColumnName("UserName").HasColumnType("varchar(32)");

        builder.ToTable("Bosch.Users", "dbo");

        builder.HasKey(x => new { x.BUserId });
    }
    #endregion
}
