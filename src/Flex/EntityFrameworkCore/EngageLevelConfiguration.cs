/*
 * Maps EngageLevel onto the dbo table named Engage.Levels. Rows are keyed by a database-generated
 * UniqueKey, while ID is an ordinary required value that the caller supplies.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class EngageLevelConfiguration : IEntityTypeConfiguration<EngageLevel>
{
    public void Configure(EntityTypeBuilder<EngageLevel> builder)
    {
        builder.ToTable("Engage.Levels", schema: "dbo");

        builder.Property(x => x.UniqueKey)
            .HasColumnType("int")
            .HasColumnName("UniqueKey")
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasPrecision(10, 0);

        builder.Property(x => x.ID)
            .HasColumnType("int")
            .HasColumnName("ID")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.Description)
            .HasColumnType("nvarchar(50)")
            .HasColumnName("Description")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.DefaultTimeZone)
            .HasColumnType("int")
            .HasColumnName("DefaultTimeZone")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        // ValidFrom and ValidTo are nullable and use SQL Server datetime, which rounds times to
        // steps of about 3 ms. A DateTime read back may therefore not equal the one written.
        builder.Property(x => x.ValidFrom)
            .HasColumnType("datetime")
            .HasColumnName("ValidFrom")
            .ValueGeneratedNever();

        builder.Property(x => x.ValidTo)
            .HasColumnType("datetime")
            .HasColumnName("ValidTo")
            .ValueGeneratedNever();

        // Generation is turned off, so EF writes Override on every insert. The 0 default only
        // covers inserts made outside EF.
        builder.Property(x => x.Override)
            .HasColumnType("int")
            .HasColumnName("Override")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0");

        builder.HasKey("UniqueKey");
    }
}
