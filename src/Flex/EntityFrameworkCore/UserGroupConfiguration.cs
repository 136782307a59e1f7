/*
 * Maps UserGroup rows to dbo.UserGroups, linking one Group to one Personnel record under a
 * TenantID, with a RightsMask on each link. The application supplies every value, and RightsMask
 * falls back to 0 only for inserts that omit it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class UserGroupConfiguration : IEntityTypeConfiguration<UserGroup>
{
    public void Configure(EntityTypeBuilder<UserGroup> builder)
    {
        builder.ToTable("UserGroups","dbo");

        builder.Property(x => x.TenantID).HasColumnName("TenantID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.GroupID).HasColumnName("GroupID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.UserID).HasColumnName("UserID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.RightsMask).HasColumnName("RightsMask").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");

    builder.HasKey(x => new { x.TenantID, x.GroupID, x.UserID });

    // Each foreign key is the single column GroupID or UserID, so TenantID is in neither
    // relationship. Group and Personnel must therefore have single-column int primary keys.
    builder.HasOne(x=>x.Group).WithMany((op =>op.UserGroups)).HasForeignKey(x => x.GroupID).IsRequired(true);
    builder.HasOne(x=>x.Personnel).WithMany((op =>op.UserGroups)).HasForeignKey(x => x.UserID).IsRequired(true);
    }
}
