/*
 * Maps the host-based command entity onto a SQL Server table of eight required int columns, keyed
 * by a single value that the database generates.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class BoschHostBasedCommandConfiguration : IEntityTypeConfiguration<BoschHostBasedCommand>
    {
        public void Configure(EntityTypeBuilder<BoschHostBasedCommand> builder)
        {
            // The dot belongs to the table name, so SQL Server sees dbo.[Bosch.HostBasedCommands],
            // not a schema named Bosch.
            builder.ToTable("Bosch.HostBasedCommands", "dbo");
            // While this holds 0, EF leaves it out of the INSERT and reads back the value the
            // database assigns; the other columns are sent exactly as the entity holds them.
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedOnAdd();
            builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever();
            builder.Property(x => x.PanelID).HasColumnName("PanelID").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever();
            builder.Property(x => x.MacroID).HasColumnName("MacroID").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever();
            builder.Property(x => x.MacroActionID).HasColumnName("MacroActionID").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever();
            builder.Property(x => x.BoschCommand).HasColumnName("BoschCommand").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever();
            builder.Property(x => x.BoschCommandParam).HasColumnName("BoschCommandParam").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever();
            builder.Property(x => x.PackedAddress).HasColumnName("PackedAddress").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever();
            // The key is named by string, so renaming the UniqueKey property without updating this
            // literal makes model building fail.
            builder.HasKey(new[] { "UniqueKey" });
        }
    }
}
