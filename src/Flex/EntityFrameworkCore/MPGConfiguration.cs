/*
 * Maps the MPG entity to dbo.MPG for EF Core. It sets each column's name, SQL type and default,
 * makes MPGID the primary key, and wires an optional parent controller row through the composite
 * (Site, Controller) pair. It also wires two required child collections keyed by MPGID. EF runs
 * Configure once while building the model, so changes here reach the database only through the
 * model and any migrations built from it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class MPGConfiguration :  IEntityTypeConfiguration<MPG>
{
    public void Configure(EntityTypeBuilder<MPG> builder)
    {
        builder.ToTable("MPG", "dbo");

        // MPGID is never database-generated, so the application must assign a unique value before
        // insert. Both child relationships below also use it as their foreign key.
        builder.Property(x => x.MPGID).HasColumnName("MPGID").HasColumnType("int").IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Controller).HasColumnName("Controller").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        // With ValueGeneratedNever, EF inserts the property's own value, so the SQL default of 0
        // shapes the column definition but does not fill values for rows saved through EF.
        builder.Property(x => x.MPGNumber).HasColumnName("MPGNumber").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        builder.Property(x => x.TimeSchedule).HasColumnName("TimeSchedule").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.ArmedRdrMode).HasColumnName("ArmedRdrMode").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.DisarmedRdrMode).HasColumnName("DisarmedRdrMode").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.MacroID).HasColumnName("MacroID").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.CurrState).HasColumnName("CurrState").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.RightsMask).HasColumnName("RightsMask").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.HostMacro).HasColumnName("HostMacro").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.ThreatManager).HasColumnName("ThreatManager").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.DistributionMask).HasColumnName("DistributionMask").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        // numeric(18) with scale 0 holds whole numbers of up to 18 digits, far wider than int.
        builder.Property(x => x.PackedAddress).HasColumnName("PackedAddress").HasColumnType("numeric(18)").ValueGeneratedNever().HasPrecision(18, 0);
        builder.Property(x => x.DNAUSN).HasColumnName("DNAUSN").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.TSMacroID).HasColumnName("TSMacroID").HasColumnType("numeric(18)").ValueGeneratedNever().HasPrecision(18, 0);
        // While UniqueKey or IsSecuredArea still holds its CLR default, EF leaves it out of the
        // INSERT and reads back what newid() or 0 produced.
        builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired(true).ValueGeneratedOnAdd().HasDefaultValueSql("newid()");
        builder.Property(x => x.IsSecuredArea).HasColumnName("IsSecuredArea").HasColumnType("bit").IsRequired(true).ValueGeneratedOnAdd().HasDefaultValueSql("0");

        builder.HasKey(new [] {"MPGID"});

        // The relationship is optional, so an MPG need not match a controller row. Site and
        // Controller pair with that row's key columns in the listed order.
        builder.HasOne(x => x.ControllerRecord).WithMany(op => op.MPGs).HasForeignKey(new [] {"Site", "Controller"}).IsRequired(false);
        // The relationship is required, so every detail row must carry an existing MPGID. EF's
        // default for required relationships cascades an MPG delete to these rows.
        builder.HasMany(x => x.MPGDetails).WithOne(op => op.MPG).HasForeignKey(new [] {"MPGID"}).IsRequired(true);
        builder.HasMany(x => x.MpgPointDetails).WithOne(op => op.MPG).HasForeignKey(new [] {"MPGID"}).IsRequired(true);
    }

}
