/*
 * Maps the Bosch user group-level entity onto its table as a pairing of group and user
 * identifiers, both set by the application.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class BoschUserGroupLevelConfiguration : IEntityTypeConfiguration<BoschUserGroupLevel>
{
    #region [Public Functions:]

    public void Configure(EntityTypeBuilder<BoschUserGroupLevel> builder)
    {
        builder.Property(x => x.GroupID).IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasColumnName("GroupID").HasColumnType("int");
        builder.Property(x => x.UserID).IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasColumnName("UserID").HasColumnType("int");

        builder.ToTable("Bosch.UserGroupLevels", "dbo");

        // The composite key lets a user appear in several groups but only once per group.
        builder.HasKey(x => new { x.GroupID, x.UserID });
    }
    #endregion
}
