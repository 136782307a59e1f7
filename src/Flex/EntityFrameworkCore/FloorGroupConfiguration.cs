/*
 * Maps the FloorGroup entity onto the dbo.FloorGroups table with EF Core's fluent API. It sets
 * each column's SQL type and defaults, the three-part primary key, and the required link to a
 * controller record. EF Core calls Configure once while it builds the model.
 */
#nullable disable
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FloorGroupConfiguration : IEntityTypeConfiguration<FloorGroup>
{
    public void Configure(EntityTypeBuilder<FloorGroup> builder)
    {
        builder.ToTable("FloorGroups", "dbo");

        // Each key column is ValueGeneratedNever, so EF always sends the value it holds and the
        // SQL default of 0 is only used by inserts made outside EF.
        builder.Property(x => x.Site).HasColumnName(@"Site").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql(@"0");
        builder.Property(x => x.SSP).HasColumnName(@"SSP").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql(@"0");
        builder.Property(x => x.SSPFloorGroup).HasColumnName(@"SSPFloorGroup").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql(@"0");
        builder.Property(x => x.Description).HasColumnName(@"Description").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        builder.Property(x => x.FloorGrpID).HasColumnName(@"FloorGrpID").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql(@"0");
        builder.Property(x => x.RightsMask).HasColumnName(@"RightsMask").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql(@"0");
        // Because the value is generated on add, an entity left with Guid.Empty has the column
        // left out of the INSERT, and newid() fills it in.
        builder.Property(x => x.UniqueKey).HasColumnName(@"UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql(@"newid()");

        // A floor group is identified only by the full triple, so two rows may share SSPFloorGroup
        // as long as their Site or SSP differs.
        builder.HasKey(table => new {
            table.Site, table.SSP, table.SSPFloorGroup
        });

        // The foreign key (Site, SSP) is the leading part of the primary key, so every floor group
        // sits under exactly one controller record and cannot exist without it.
        builder.HasOne(x => x.ControllerRecord).WithMany(op => op.FloorGroups).HasForeignKey(table => new {
            table.Site, table.SSP
        }).IsRequired();
    }
}
