/*
 * Maps schedule sets, keyed by a number the caller supplies, and declares their links to time
 * schedules and to two kinds of controllers.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class TimeScheduleSetConfiguration : IEntityTypeConfiguration<TimeScheduleSet>
{
    public void Configure(EntityTypeBuilder<TimeScheduleSet> builder)
    {
        builder.ToTable("TimeScheduleSet", "dbo");

        builder.Property(x => x.TimeScheduleSet1)
            .IsRequired()
            .HasPrecision(10,0)
            .HasColumnName("TimeScheduleSet")
            .HasColumnType("int")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.SetDescription)
            .HasMaxLength(255)
            .HasColumnName("SetDescription")
            .HasColumnType("nvarchar(255)")
            .ValueGeneratedNever();

        builder.Property(x => x.UniqueKey)
            .IsRequired()
            .HasColumnName("UniqueKey")
            .HasColumnType("uniqueidentifier")
            .HasDefaultValueSql("newid()")
            .ValueGeneratedOnAdd();

        // TimeScheduleSet1 is the property name; its column is named TimeScheduleSet.
        builder.HasKey("TimeScheduleSet1");

        builder.HasMany(x => x.TimeSchedules)
            .WithOne(op => op.TimeScheduleSetRecord)
            .HasForeignKey("TimeScheduleSet")
            .IsRequired(true);
        
        // This relationship is optional, so an axis controller can exist without a set. By EF's
        // default, deleting a set clears the link on tracked controllers rather than deleting
        // them.
        builder.HasMany(x => x.AxisControllers)
            .WithOne(op => op.TimeScheduleSetRecord)
            .HasForeignKey("TimeScheduleSet")
            .IsRequired(false);

        // Mercury controllers refer to a set through their QtyTimezones value, which must match an
        // existing set number because the relationship is required.
        builder.HasMany(x => x.MercuryControllers)
            .WithOne(op => op.TimeSchedulesSet)
            .HasForeignKey("QtyTimezones")
            .IsRequired(true);
    }
}
