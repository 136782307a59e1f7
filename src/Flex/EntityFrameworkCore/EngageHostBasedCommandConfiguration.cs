/*
 * Maps EngageHostBasedCommand onto the dbo table named Engage.HostBasedCommands. Each row ties a
 * command number and its parameter to a door, identified by Site, DoorID and DoorReference, and to
 * a macro, identified by MacroID and MacroActionID.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class EngageHostBasedCommandConfiguration : IEntityTypeConfiguration<EngageHostBasedCommand>
{
    public void Configure(EntityTypeBuilder<EngageHostBasedCommand> builder)
    {
        builder.ToTable("Engage.HostBasedCommands", schema: "dbo");

        // The database generates this surrogate key on insert, so new rows leave it unset and EF
        // reads the assigned number back.
        builder.Property(x => x.UniqueKey)
            .HasColumnType("int")
            .HasColumnName("UniqueKey")
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasPrecision(10, 0);

        builder.Property(x => x.Site)
            .HasColumnType("int")
            .HasColumnName("Site")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.DoorID)
            .HasColumnType("int")
            .HasColumnName("DoorID")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.DoorReference)
            .HasColumnType("varchar(37)")
            .HasColumnName("DoorReference")
            .IsRequired()
            .ValueGeneratedNever()
            .HasMaxLength(37);

        builder.Property(x => x.MacroID)
            .HasColumnType("int")
            .HasColumnName("MacroID")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.MacroActionID)
            .HasColumnType("int")
            .HasColumnName("MacroActionID")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        // Because ValueGeneratedNever is set explicitly, EF sends this value on every insert. The
        // 0 default therefore applies only to inserts made outside EF, and the same holds for
        // EngageCommandParam.
        builder.Property(x => x.EngageCommand)
            .HasColumnType("int")
            .HasColumnName("EngageCommand")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0");

        builder.Property(x => x.EngageCommandParam)
            .HasColumnType("int")
            .HasColumnName("EngageCommandParam")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0");

        // UniqueKey is the only key. Nothing here stops two rows from sharing the same door, macro
        // and command, and this mapping configures no relationship to doors.
        builder.HasKey("UniqueKey");
    }
}
