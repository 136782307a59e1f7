/*
 * Maps GroupDefaultAccessLevel onto dbo.GroupDefaultAccessLevels as a link table between groups
 * and access-level descriptions. Its primary key spans the group, the access level and the source
 * system. It has two required relationships, one to each side.
 */
#nullable disable
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class GroupDefaultAccessLevelConfiguration : IEntityTypeConfiguration<GroupDefaultAccessLevel>
{
    public void Configure(EntityTypeBuilder<GroupDefaultAccessLevel> builder)
    {
        builder.ToTable("GroupDefaultAccessLevels", "dbo");

        builder.Property(x => x.GroupID).HasColumnName(@"GroupID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0);
        builder.Property(x => x.AccessLevelID).HasColumnName(@"AccessLevelID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0);
        builder.Property(x => x.SrcSystem).HasColumnName(@"SrcSystem").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql(@"0");

        // SrcSystem is part of the key, so the same group and access-level pair can be stored once
        // for each source system.
        builder.HasKey(table => new {
            table.GroupID, table.AccessLevelID, table.SrcSystem
        });

        // The group is reached through GroupID alone, so every row needs an existing group.
        builder.HasOne(x => x.Group).WithMany(op => op.GroupDefaultAccessLevels).HasForeignKey(table => new {
            table.GroupID
        }).IsRequired();

        // HasPrincipalKey points the link at AccessLevelDescription.AccessLevelID explicitly, and
        // EF treats that column as a unique key on the description side.
        builder.HasOne(x => x.AccessLevelDescription).WithMany(op => op.GroupDefaultAccessLevels).HasPrincipalKey(x => new {
            x.AccessLevelID
        }).HasForeignKey((GroupDefaultAccessLevel x) => new {
            x.AccessLevelID
        }).IsRequired();
    }
}
