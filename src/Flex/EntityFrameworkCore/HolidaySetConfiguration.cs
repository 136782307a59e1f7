/*
 * Maps HolidaySet onto dbo.HolidaySet, keyed by the set number. Its Holidays collection is a
 * required one-to-many whose foreign key refers back to that number.
 */
#nullable disable
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class HolidaySetConfiguration : IEntityTypeConfiguration<HolidaySet>
{
    public void Configure(EntityTypeBuilder<HolidaySet> builder)
    {
        builder.ToTable("HolidaySet", "dbo");

        // A C# member cannot share its enclosing type's name, so the property HolidaySet1 is
        // mapped back to the column HolidaySet.
        builder.Property(x => x.HolidaySet1).HasColumnName(@"HolidaySet").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql(@"0");
        builder.Property(x => x.SetDescription).HasColumnName(@"SetDescription").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        builder.Property(x => x.UniqueKey).HasColumnName(@"UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql(@"newid()");

        builder.HasKey(table => new {
            table.HolidaySet1
        });

        // Each holiday's HolidaySet property holds the number of its owning set. Because the
        // relationship is required, a holiday cannot be saved without one.
        builder.HasMany(x => x.Holidays).WithOne(op => op.HolidaySetRecord).HasForeignKey(table => new {
            table.HolidaySet
        }).IsRequired();
    }
}
