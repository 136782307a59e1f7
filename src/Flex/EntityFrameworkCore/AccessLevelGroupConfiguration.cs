/*
 * Maps the AccessLevelGroup link entity onto dbo.AccessLevelGroup, keyed by five columns. Each row
 * joins a group to a controller record's access level through two required relationships.
 */
using Flex.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class AccessLevelGroupConfiguration : IEntityTypeConfiguration<AccessLevelGroup>
    {
        public void Configure(EntityTypeBuilder<AccessLevelGroup> builder)
        {
            builder.ToTable("AccessLevelGroup", "dbo");

            builder.Property(x => x.GroupID).HasColumnName("GroupID").HasColumnType("int").IsRequired()
                .HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").IsRequired().HasDefaultValueSql("0")
                .ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.SSP).HasColumnName("SSP").HasColumnType("int").IsRequired().HasDefaultValueSql("0")
                .ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.SSPAccessLevel).HasColumnName("SSPAccessLevel").HasColumnType("int").IsRequired()
                .HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.SrcSystem).HasColumnName("SrcSystem").HasColumnType("int").IsRequired()
                .HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.AccessLevelID).HasColumnName("AccessLevelID").HasColumnType("int")
                .ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier")
                .IsRequired().HasDefaultValueSql("newid()")
                .ValueGeneratedOnAdd();

            // A row is unique only on the full combination of GroupID, Site, SSP, SSPAccessLevel
            // and SrcSystem. The same group and access level may therefore appear once per source
            // system.
            builder.HasKey(new[] { "GroupID", "Site", "SSP", "SSPAccessLevel", "SrcSystem" });

            // GroupID must match an existing group, and Site with SSP must match an existing
            // controller record, because both relationships are required.
            builder.HasOne(x => x.Group)
                .WithMany(op => op.AccessLevelGroups).HasForeignKey(new[] { "GroupID" })
                .IsRequired();

            builder.HasOne(x => x.ControllerRecord)
                .WithMany(op => op.AccessLevelGroups).HasForeignKey(new[] { "Site", "SSP" })
                .IsRequired();
        }
    }
}
