/*
 * Maps level floor-group rows to a table keyed by a database-generated UniqueId, linking a level,
 * a door source, two optional door identifiers (an int and a GUID), a floor group and a kiosk
 * number that defaults to zero.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class TKELevelFloorGroupConfiguration : IEntityTypeConfiguration<TKELevelFloorGroup>
    {
        public void Configure(EntityTypeBuilder<TKELevelFloorGroup> builder)
        {
            builder.ToTable("TKE.LevelFloorGroups", "dbo");
            // With ValueGeneratedOnAdd, a new entity whose UniqueId is 0 is inserted without this
            // column and receives the store-generated value after SaveChanges, while a nonzero
            // value is sent as given.
            builder.Property(x => x.UniqueId).HasColumnName("UniqueId").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
            builder.Property(x => x.LevelKey).HasColumnName("LevelKey").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DoorSrc).HasColumnName("DoorSrc").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // DoorId and DoorKey lack IsRequired, so whether they accept NULL follows the
            // nullability of their CLR types.
            builder.Property(x => x.DoorId).HasColumnName("DoorId").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DoorKey).HasColumnName("DoorKey").HasColumnType("uniqueidentifier").ValueGeneratedNever();
            builder.Property(x => x.FloorGroupId).HasColumnName("FloorGroupId").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.KioskId).HasColumnName("KioskId").HasColumnType("int").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.HasKey(x => new { x.UniqueId});
        }
    }
}
