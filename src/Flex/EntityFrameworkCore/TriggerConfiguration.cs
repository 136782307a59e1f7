/*
 * Maps Trigger rows to dbo.Triggers, fixing each column's name and SQL type, and ties each trigger
 * to its Controller through the shared Site and SSP columns. The application supplies every column
 * except UniqueKey, and EF Core never expects the database to generate those values.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class TriggerConfiguration : IEntityTypeConfiguration<Trigger>
{
    public void Configure(EntityTypeBuilder<Trigger> builder)
    {
        builder.ToTable("Triggers","dbo");

        builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.SSP).HasColumnName("SSP").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

        // Value generation is switched off explicitly, so EF Core sends TriggerNumber in every
        // INSERT. The SQL default of 0 only fills rows that other writers insert without this
        // column.
        builder.Property(x => x.TriggerNumber).HasColumnName("TriggerNumber").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");

        builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);

        builder.Property(x => x.Command).HasColumnName("Command").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.ProcedureNo).HasColumnName("ProcedureNo").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.SourceType).HasColumnName("SourceType").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.SourceNumber).HasColumnName("SourceNumber").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.TransactionType).HasColumnName("TransactionType").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.CodeMap).HasColumnName("CodeMap").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        // CodeMap2 is a 64-bit bigint rather than an int like CodeMap, so it holds values of up to
        // 19 digits.
        builder.Property(x => x.CodeMap2).HasColumnName("CodeMap2").HasColumnType("bigint").ValueGeneratedNever().HasPrecision(19, 0);

        builder.Property(x => x.TimeZone).HasColumnName("TimeZone").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.TriggerVariable1).HasColumnName("TriggerVariable1").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.Arg1).HasColumnName("Arg1").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.TriggerVariable2).HasColumnName("TriggerVariable2").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.Arg2).HasColumnName("Arg2").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.TriggerVariable3).HasColumnName("TriggerVariable3").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.Arg3).HasColumnName("Arg3").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.TriggerVariable4).HasColumnName("TriggerVariable4").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.Arg4).HasColumnName("Arg4").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        // As with TriggerNumber, this 0 default and the one on HostMacro apply only to inserts
        // that leave the column out, never to EF Core inserts.
        builder.Property(x => x.PackedAddress).HasColumnName("PackedAddress").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");

        builder.Property(x => x.HostMacro).HasColumnName("HostMacro").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");

        builder.Property(x => x.DistributionMask).HasColumnName("DistributionMask").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        // numeric(18) with scale 0 holds whole numbers of up to 18 digits, wider than the int
        // PackedAddress column.
        builder.Property(x => x.PackedAddress1).HasColumnName("PackedAddress1").HasColumnType("numeric(18)").ValueGeneratedNever().HasPrecision(18, 0);

        builder.Property(x => x.DRARAVANAutoType).HasColumnName("DRARAVANAutoType").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.DNAUSN).HasColumnName("DNAUSN").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        // 1073741823 is 2^30 − 1, the ntext character limit, so this length cap adds nothing
        // beyond the column type.
        builder.Property(x => x.Notes).HasColumnName("Notes").HasColumnType("ntext").ValueGeneratedNever().HasMaxLength(1073741823);

        // The column is generated on add. If UniqueKey is left at its CLR default, EF Core omits
        // it from the INSERT and reads back the GUID from newid(). A value the caller sets is sent
        // as it is.
        builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");

    // The key begins with the two foreign-key columns, so trigger numbers are unique per Site and
    // SSP pair.
    builder.HasKey(x => new { x.Site, x.SSP, x.TriggerNumber });

    // Site and SSP must match the Controller's primary key in order and type. Because the
    // relationship is required, a trigger can't be saved without its controller.
    builder.HasOne(x=>x.Controller).WithMany((op =>op.Triggers)).HasForeignKey(x => new { x.Site, x.SSP }).IsRequired(true);
    }
}
