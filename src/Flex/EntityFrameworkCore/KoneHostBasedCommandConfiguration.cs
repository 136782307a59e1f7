/*
 * Maps KoneHostBasedCommand to its table for EF Core, with every column typed as a required int.
 * The only generated value is the key, UniqueKey, which the database assigns when a row is
 * inserted.
 */
#nullable disable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Flex.Database.CommandDefinition;
using Flex.Database.BaseClasses;
using Flex.Database.LiftEntities;
using Flex.Database.LogEntities;


namespace Flex.EntityFrameworkCore;
public class KoneHostBasedCommandConfiguration : IEntityTypeConfiguration<KoneHostBasedCommand>
{
    public void Configure(EntityTypeBuilder<KoneHostBasedCommand> builder)
    {
        builder.ToTable("Kone.HostBasedCommands", "dbo");
        
        // With ValueGeneratedOnAdd, EF leaves an unset UniqueKey out of the INSERT. It then copies
        // the database's number back into the entity during SaveChanges, so the value means
        // nothing until the entity is saved.
        builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
        // The remaining columns are never generated and have no database default. Each must be set
        // before saving, or it is stored as 0, the int default.
        builder.Property(x => x.GroupNo).HasColumnName("GroupNo").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.FloorNo).HasColumnName("FloorNo").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.MacroID).HasColumnName("MacroID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.MacroActionID).HasColumnName("MacroActionID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.KoneCommand).HasColumnName("KoneCommand").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.KoneCommandParam).HasColumnName("KoneCommandParam").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.PackedAddress).HasColumnName("PackedAddress").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        
        builder.HasKey(x => new { x.UniqueKey });
    }
}
