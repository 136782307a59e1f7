/*
 * Maps the host-based command entity onto a dbo table for Entity Framework Core, which calls
 * Configure while it builds the model. All seven properties are required int columns, and only
 * UniqueKey is generated by the database.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class IsonasHostBasedCommandConfiguration : IEntityTypeConfiguration<IsonasHostBasedCommand>
    {
        public void Configure(EntityTypeBuilder<IsonasHostBasedCommand> builder)
        {
            // The dotted name is one table name inside the dbo schema; EF Core quotes it as a
            // single identifier, so the dots are not read as schema parts.
            builder.ToTable("Isonas.HostBasedCommands", "dbo");

            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
            builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DoorID).HasColumnName("DoorID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.MacroID).HasColumnName("MacroID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.MacroActionID).HasColumnName("MacroActionID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // The database default of 0 applies when EF Core leaves the column out of an insert,
            // which it does when the property still holds the int default of 0. So an unset value
            // and an explicit 0 both store 0.
            builder.Property(x => x.IsonasCommand).HasColumnName("IsonasCommand").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property(x => x.IsonasCommandParam).HasColumnName("IsonasCommandParam").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");

            builder.HasKey(x => x.UniqueKey);
        }
    }
}
