/*
 * Maps the floor entity onto a dbo table and links each floor to its keycards. The numeric columns
 * take their values from the caller, and only UniqueKey is produced by the database.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class TKEFloorConfiguration : IEntityTypeConfiguration<TKEFloor>
{
    public void Configure(EntityTypeBuilder<TKEFloor> builder)
    {
        // The dot is part of the table name, because the schema is passed separately, so the table
        // is [dbo].[TKE.Floors].
        builder.ToTable("TKE.Floors", "dbo");

        // ValueGeneratedNever stops EF from treating this int key as an identity column, so
        // FloorNo must be set on each new floor before saving.
        builder.Property(x => x.FloorNo)
            .IsRequired()
            .HasPrecision(10,0)
            .HasColumnName("FloorNo")
            .HasColumnType("int")
            .ValueGeneratedNever();

        builder.Property(x => x.FloorName)
            .HasMaxLength(100)
            .HasColumnName("FloorName")
            .HasColumnType("nvarchar(100)")
            .ValueGeneratedNever();

        // The explicit ValueGeneratedNever takes precedence over the generated-on-add marking a
        // SQL default would otherwise bring, so EF always sends the property's value and the 0
        // default fills only rows inserted outside EF.
        builder.Property(x => x.HasRear)
            .IsRequired()
            .HasPrecision(10,0)
            .HasColumnName("HasRear")
            .HasColumnType("int")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.FrontUnlockTZ)
            .IsRequired()
            .HasPrecision(10,0)
            .HasColumnName("FrontUnlockTZ")
            .HasColumnType("int")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.RearUnlockTZ)
            .IsRequired()
            .HasPrecision(10,0)
            .HasColumnName("RearUnlockTZ")
            .HasColumnType("int")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.UniqueKey)
            .IsRequired()
            .HasColumnName("UniqueKey")
            .HasColumnType("uniqueidentifier")
            .HasDefaultValueSql("newid()")
            .ValueGeneratedOnAdd();

        builder.HasKey("FloorNo");

        // The relationship is required, so each keycard's EVal1 value must match an existing
        // FloorNo.
        builder.HasMany(x => x.Keycards)
            .WithOne(op => op.ThyssenKruppFloor)
            .HasForeignKey("EVal1")
            .IsRequired(true);
    }
}
