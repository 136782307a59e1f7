/*
 * Maps the floor-group floor entity onto one SQL Server table, with a composite key of ID and
 * FloorNo and two integer columns that default to zero in the database.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class TKEFloorGroupFloorConfiguration : IEntityTypeConfiguration<TKEFloorGroupFloor>
    {
        public void Configure(EntityTypeBuilder<TKEFloorGroupFloor> builder)
        {
            // The dot is part of the table name, so EF targets [dbo].[TKE.FloorGroupFloors] rather
            // than a table in a TKE schema.
            builder.ToTable("TKE.FloorGroupFloors", "dbo");
            builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.FloorNo).HasColumnName("FloorNo").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.FrontTZ).HasColumnName("FrontTZ").HasColumnType("int").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.RearTZ).HasColumnName("RearTZ").HasColumnType("int").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // Key order follows this anonymous type, so Find takes (ID, FloorNo), and the caller
            // must set both before inserting.
            builder.HasKey(x => new { x.ID, x.FloorNo});
        }
    }
}
