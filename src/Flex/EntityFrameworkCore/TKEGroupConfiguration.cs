/*
 * Maps the group entity to one table keyed by a caller-supplied GroupNo, with an optional name of
 * up to 100 characters, two integer counts and a database-generated GUID.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class TKEGroupConfiguration : IEntityTypeConfiguration<TKEGroup>
    {
        public void Configure(EntityTypeBuilder<TKEGroup> builder)
        {
            builder.ToTable("TKE.Groups", "dbo");
            builder.Property(x => x.GroupNo).HasColumnName("GroupNo").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.GroupName).HasColumnName("GroupName").HasColumnType("nvarchar(100)").ValueGeneratedNever().HasMaxLength(100);
            // ValueGeneratedNever after the SQL default makes EF always write the property's
            // value, even 0, so the "0" default only affects inserts made outside EF.
            builder.Property(x => x.Elevators).HasColumnName("Elevators").HasColumnType("int").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Floors).HasColumnName("Floors").HasColumnType("int").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // On insert EF sends a non-empty Guid as is, but when the property holds Guid.Empty it
            // leaves the column out and reads back the value from newid().
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").HasDefaultValueSql("newid()").IsRequired().ValueGeneratedOnAdd();
            builder.HasKey(x => x.GroupNo);
        }
    }
}
