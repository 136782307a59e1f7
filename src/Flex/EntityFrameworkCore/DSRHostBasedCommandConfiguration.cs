/*
 * Maps DSRHostBasedCommand to the dbo table "DSR.HostBasedCommands", storing one DSRCommand number
 * for each combination of access point, macro and macro action.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public partial class DSRHostBasedCommandConfiguration : IEntityTypeConfiguration<DSRHostBasedCommand>
{
	public void Configure(EntityTypeBuilder<DSRHostBasedCommand> builder) 
	{
		builder.ToTable("DSR.HostBasedCommands", "dbo");
		builder.Property(x => x.AccessPointID).HasColumnName("AccessPointID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		builder.Property(x => x.MacroID).HasColumnName("MacroID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		builder.Property(x => x.MacroActionID).HasColumnName("MacroActionID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		// DSRCommand sits outside the three-column key, so each AccessPointID, MacroID and
		// MacroActionID triple holds exactly one command value.
		builder.Property(x => x.DSRCommand).HasColumnName("DSRCommand").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql(@"newid()");

		// Key order follows the argument order here, which matters for composite-key lookups such
		// as Find, where values must be passed in this same order.
		builder.HasKey(nameof(DSRHostBasedCommand.AccessPointID), nameof(DSRHostBasedCommand.MacroID), nameof(DSRHostBasedCommand.MacroActionID));
	}
}
