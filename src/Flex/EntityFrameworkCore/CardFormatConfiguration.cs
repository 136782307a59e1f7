/*
 * Maps the card-format entity onto the CardFormats table and wires its two relationships. The key
 * is generated by the database on insert, and SQL Server's newid() fills UniqueKey. Most layout
 * columns are smallint with a database default of 0. Each card format must point at an axis
 * controller card format through its own CardFormatID, and controller cards point back at a card
 * format through theirs.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class CardFormatConfiguration : IEntityTypeConfiguration<CardFormat>
{
    #region [Public Functions:]

    public void Configure(EntityTypeBuilder<CardFormat> builder)
    {
        // ValueGeneratedOnAdd leaves CardFormatID to the database on insert, so callers do not set
        // it for new rows.
        builder.Property(x => x.CardFormatID).IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0).HasColumnName("CardFormatID").HasColumnType("int");
        builder.Property(x => x.Description).ValueGeneratedNever().HasMaxLength(255).HasColumnName("Description").HasColumnType("nvarchar(255)");
        // With HasDefaultValueSql, EF Core leaves this column out of the INSERT when the property
        // holds its CLR default, so the database's 0 applies. The same holds for each defaulted
        // column below.
        builder.Property(x => x.TableNumber).ValueGeneratedNever().HasPrecision(5, 0).HasDefaultValueSql("0").HasColumnName("TableNumber").HasColumnType("smallint");
        builder.Property(x => x.FacilityCode).ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0").HasColumnName("FacilityCode").HasColumnType("int");
        builder.Property(x => x.Offset).ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0").HasColumnName("Offset").HasColumnType("int");
        builder.Property(x => x.FunctionID).ValueGeneratedNever().HasPrecision(5, 0).HasDefaultValueSql("0").HasColumnName("FunctionID").HasColumnType("smallint");
        builder.Property(x => x.Flags).ValueGeneratedNever().HasPrecision(5, 0).HasDefaultValueSql("0").HasColumnName("Flags").HasColumnType("smallint");
        builder.Property(x => x.FCLen).ValueGeneratedNever().HasPrecision(5, 0).HasDefaultValueSql("0").HasColumnName("FCLen").HasColumnType("smallint");
        builder.Property(x => x.FCLoc).ValueGeneratedNever().HasPrecision(5, 0).HasDefaultValueSql("0").HasColumnName("FCLoc").HasColumnType("smallint");
        builder.Property(x => x.CHLen).ValueGeneratedNever().HasPrecision(5, 0).HasDefaultValueSql("0").HasColumnName("CHLen").HasColumnType("smallint");
        builder.Property(x => x.CHLoc).ValueGeneratedNever().HasPrecision(5, 0).HasDefaultValueSql("0").HasColumnName("CHLoc").HasColumnType("smallint");
        builder.Property(x => x.ICLen).ValueGeneratedNever().HasPrecision(5, 0).HasDefaultValueSql("0").HasColumnName("ICLen").HasColumnType("smallint");
        builder.Property(x => x.ICLoc).ValueGeneratedNever().HasPrecision(5, 0).HasDefaultValueSql("0").HasColumnName("ICLoc").HasColumnType("smallint");
        builder.Property(x => x.BitsorMinDigits).ValueGeneratedNever().HasPrecision(5, 0).HasDefaultValueSql("0").HasColumnName("BitsorMinDigits").HasColumnType("smallint");
        builder.Property(x => x.PELenorMaxDigits).ValueGeneratedNever().HasPrecision(5, 0).HasDefaultValueSql("0").HasColumnName("PELenorMaxDigits").HasColumnType("smallint");
        builder.Property(x => x.PELoc).ValueGeneratedNever().HasPrecision(5, 0).HasDefaultValueSql("0").HasColumnName("PELoc").HasColumnType("smallint");
        builder.Property(x => x.POLen).ValueGeneratedNever().HasPrecision(5, 0).HasDefaultValueSql("0").HasColumnName("POLen").HasColumnType("smallint");
        builder.Property(x => x.POLoc).ValueGeneratedNever().HasPrecision(5, 0).HasDefaultValueSql("0").HasColumnName("POLoc").HasColumnType("smallint");
        // newid() gives each row a fresh GUID at insert time, and ValueGeneratedOnAdd tells EF
        // Core to read that value back after saving.
        builder.Property(x => x.UniqueKey).IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()").HasColumnName("UniqueKey").HasColumnType("uniqueidentifier");
        builder.Property(x => x.UseAsDefault).IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0").HasColumnName("UseAsDefault").HasColumnType("int");

        builder.ToTable("CardFormats", "dbo");

        builder.HasKey(x => new { x.CardFormatID });

        // The dependent key here is CardFormatID itself, matched against the principal's
        // CardFormatID. Each card format row therefore needs an existing axis controller card
        // format with the same ID.
        builder.HasOne(x => x.AxisControllerCardFormat).WithMany(op => op.CardFormats).HasForeignKey(x => new { x.CardFormatID }).HasPrincipalKey(x => new { x.CardFormatID }).IsRequired();
        // Because this relationship is required, each controller card must hold the CardFormatID
        // of an existing card format. EF Core's default delete behavior for a required
        // relationship is cascade.
        builder.HasMany(x => x.ControllerCards).WithOne(op => op.CardFormat).HasForeignKey(x => new { x.CardFormatID }).IsRequired();
    }
    #endregion
}
