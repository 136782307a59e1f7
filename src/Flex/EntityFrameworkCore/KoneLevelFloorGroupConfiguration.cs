/*
 * Maps KoneLevelFloorGroup to its table for EF Core, declaring each column's name and store type.
 * The int key, UniqueId, is generated by the database.
 */
#nullable disable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Flex.Database.CommandDefinition;
using Flex.Database.BaseClasses;
using Flex.Database.LiftEntities;
using Flex.Database.LogEntities;


namespace Flex.EntityFrameworkCore;
public class KoneLevelFloorGroupConfiguration : IEntityTypeConfiguration<KoneLevelFloorGroup>
{
    public void Configure(EntityTypeBuilder<KoneLevelFloorGroup> builder)
    {
        builder.ToTable("Kone.LevelFloorGroups", "dbo");
        
        // The database assigns UniqueId on insert, and EF reads it back during SaveChanges.
        builder.Property(x => x.UniqueId).HasColumnName("UniqueId").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
        builder.Property(x => x.LevelKey).HasColumnName("LevelKey").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.DoorSrc).HasColumnName("DoorSrc").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        // DoorId and DoorKey are the only columns without IsRequired, so whether they accept NULL
        // follows their CLR types.
        builder.Property(x => x.DoorId).HasColumnName("DoorId").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        // Unlike UniqueKey in the group table, this uniqueidentifier has no default or generation,
        // so the entity must supply it.
        builder.Property(x => x.DoorKey).HasColumnName("DoorKey").HasColumnType("uniqueidentifier").ValueGeneratedNever();
        builder.Property(x => x.FloorGroupId).HasColumnName("FloorGroupId").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.DOPId).HasColumnName("DOPId").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        
        builder.HasKey(x => new { x.UniqueId });
    }
}
