/*
 * Maps FlexDevice onto dbo.Flex.Devices, keyed by the UniqueKey GUID, and configures no
 * relationships. Every property is set to never be generated, so EF writes the values the entity
 * holds. The SQL defaults on UniqueKey and Block take effect only for inserts that omit those
 * columns.
 */
using Flex.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FlexDeviceConfiguration : IEntityTypeConfiguration<FlexDevice>
{
    public void Configure(EntityTypeBuilder<FlexDevice> builder)
    {
        builder.ToTable("Flex.Devices", "dbo");

        builder.Property(x => x.UniqueKey)
            .HasColumnName(@"UniqueKey")
            .HasColumnType("uniqueidentifier")
            .IsRequired()
            .ValueGeneratedNever()
            .HasDefaultValueSql("newid()");

        builder.Property(x => x.DeviceName)
            .HasColumnName(@"DeviceName")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        // DeviceType and DevicePlatform are plain int columns; precision 10 matches the 10 digits
        // of the largest int, 2147483647.
        builder.Property(x => x.DeviceType)
            .HasColumnName(@"DeviceType")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.DevicePlatform)
            .HasColumnName(@"DevicePlatform")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        // DeviceToken, DeviceUDID and OpenUDID each take up to 100 characters, twice the width of
        // the other text columns here; SQL Server rejects longer values on save.
        builder.Property(x => x.DeviceToken)
            .HasColumnName(@"DeviceToken")
            .HasColumnType("nvarchar(100)")
            .ValueGeneratedNever()
            .HasMaxLength(100);

        builder.Property(x => x.DeviceUDID)
            .HasColumnName(@"DeviceUDID")
            .HasColumnType("nvarchar(100)")
            .ValueGeneratedNever()
            .HasMaxLength(100);

        builder.Property(x => x.OpenUDID)
            .HasColumnName(@"OpenUDID")
            .HasColumnType("nvarchar(100)")
            .ValueGeneratedNever()
            .HasMaxLength(100);

        builder.Property(x => x.Keychain)
            .HasColumnName(@"Keychain")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        // First and Last use SQL datetime, so values before 1753 are rejected and times round to
        // steps of about 3 ms.
        builder.Property(x => x.First)
            .HasColumnName(@"First")
            .HasColumnType("datetime")
            .ValueGeneratedNever();

        builder.Property(x => x.Last)
            .HasColumnName(@"Last")
            .HasColumnType("datetime")
            .ValueGeneratedNever();

        builder.Property(x => x.IPAddress)
            .HasColumnName(@"IPAddress")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        // Because generation is never, EF inserts whatever Block value the entity carries; the 0
        // default applies only when an insert omits the column.
        builder.Property(x => x.Block)
            .HasColumnName(@"Block")
            .HasColumnType("bit")
            .ValueGeneratedNever()
            .HasDefaultValueSql("0");

        // The key is named by string, so it must match the CLR property name UniqueKey exactly.
        builder.HasKey("UniqueKey");
    }
}
