/*
 * Maps the group-floor entity to one table keyed by GroupNo plus FloorNo, holding per-floor
 * integers for front and rear unlocking, an override value and an optional override expiry.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class TKEGroupFloorConfiguration : IEntityTypeConfiguration<TKEGroupFloor>
    {
        public void Configure(EntityTypeBuilder<TKEGroupFloor> builder)
        {
            builder.ToTable("TKE.GroupFloors", "dbo");
            builder.Property(x => x.GroupNo).HasColumnName("GroupNo").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.FloorNo).HasColumnName("FloorNo").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // As with the other zero defaults here, ValueGeneratedNever makes EF send the CLR
            // value on every insert, so the database default only applies to rows written outside
            // EF.
            builder.Property(x => x.FrontUnlockTZ).HasColumnName("FrontUnlockTZ").HasColumnType("int").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.RearUnlockTZ).HasColumnName("RearUnlockTZ").HasColumnType("int").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.OverRide).HasColumnName("OverRide").HasColumnType("int").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // SQL datetime starts at year 1753 and rounds to about 3 ms, so a saved DateTime can
            // read back slightly changed.
            builder.Property(x => x.OverRideExpires).HasColumnName("OverRideExpires").HasColumnType("datetime").ValueGeneratedNever();
            // Find takes its key values in the order (GroupNo, FloorNo).
            builder.HasKey(x => new { x.GroupNo, x.FloorNo});
        }
    }
}
