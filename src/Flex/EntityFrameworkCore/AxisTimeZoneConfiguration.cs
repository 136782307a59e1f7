/*
 * Maps AxisTimeZone to the dbo table Axis.TimeZones, a lookup of time zone values with optional
 * descriptions.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class AxisTimeZoneConfiguration : IEntityTypeConfiguration<AxisTimeZone>
    {
        public void Configure(EntityTypeBuilder<AxisTimeZone> builder)
        {
            builder.ToTable("Axis.TimeZones", "dbo");
            // Value is also the primary key. The application must set it, non-empty of null and
            // within 100 characters, because nothing generates it.
            builder.Property(x => x.Value).HasColumnName("Value").HasColumnType("nvarchar(100)").IsRequired().HasMaxLength(100).ValueGeneratedNever();
            builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(100)").HasMaxLength(100).ValueGeneratedNever();

            // PK
            builder.HasKey(nameof(AxisTimeZone.Value));
        }
    }
}
