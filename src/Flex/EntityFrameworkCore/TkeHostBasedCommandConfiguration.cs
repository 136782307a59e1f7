/*
 * Maps host-based command rows to one table keyed by a generated integer, each row tying a group
 * and floor to a macro and macro action and carrying a command code, its parameter and a packed
 * address, all as required ints.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class TkeHostBasedCommandConfiguration : IEntityTypeConfiguration<TkeHostBasedCommand>
    {
        public void Configure(EntityTypeBuilder<TkeHostBasedCommand> builder)
        {
            // The dot belongs to the table name, so EF targets [dbo].[Tke.HostBasedCommands].
            builder.ToTable("Tke.HostBasedCommands", "dbo");
            // A new command with UniqueKey 0 is inserted without this column and receives the
            // generated key back after SaveChanges.
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
            // None of the seven columns after the key has a default, so an unset int is written as
            // 0 rather than left to the database.
            builder.Property(x => x.GroupNo).HasColumnName("GroupNo").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.FloorNo).HasColumnName("FloorNo").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.MacroID).HasColumnName("MacroID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.MacroActionID).HasColumnName("MacroActionID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.TkeCommand).HasColumnName("TkeCommand").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.TkeCommandParam).HasColumnName("TkeCommandParam").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.PackedAddress).HasColumnName("PackedAddress").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.HasKey(x => x.UniqueKey);
        }
    }
}
