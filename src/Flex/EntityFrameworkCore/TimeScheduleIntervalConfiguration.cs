/*
 * Maps schedule intervals, where each row is one numbered interval of a time schedule with a bit
 * flag for each weekday and a Holiday value. All columns except UniqueKey are sent by EF on
 * insert. Their 0 defaults therefore apply only to rows written outside EF.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class TimeScheduleIntervalConfiguration : IEntityTypeConfiguration<TimeScheduleInterval>
{
    public void Configure(EntityTypeBuilder<TimeScheduleInterval> builder)
    {
        builder.ToTable("TimeScheduleIntervals", "dbo");

        builder.Property(x => x.TimeScheduleSet)
            .IsRequired()
            .HasPrecision(10,0)
            .HasColumnName("TimeScheduleSet")
            .HasColumnType("int")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.TimeSchedule)
            .IsRequired()
            .HasPrecision(10,0)
            .HasColumnName("TimeSchedule")
            .HasColumnType("int")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        // tinyint limits interval numbers to 0–255, so one schedule can hold at most 256
        // intervals.
        builder.Property(x => x.Interval)
            .IsRequired()
            .HasPrecision(3,0)
            .HasColumnName("Interval")
            .HasColumnType("tinyint")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.BeginMPM)
            .HasPrecision(10,0)
            .HasColumnName("BeginMPM")
            .HasColumnType("int")
            .ValueGeneratedNever();

        builder.Property(x => x.EndMPM)
            .HasPrecision(10,0)
            .HasColumnName("EndMPM")
            .HasColumnType("int")
            .ValueGeneratedNever();

        // Each weekday has its own required bit column, so one interval row can apply to any
        // combination of days.
        builder.Property(x => x.Monday)
            .IsRequired()
            .HasColumnName("Monday")
            .HasColumnType("bit")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.Tuesday)
            .IsRequired()
            .HasColumnName("Tuesday")
            .HasColumnType("bit")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.Wednesday)
            .IsRequired()
            .HasColumnName("Wednesday")
            .HasColumnType("bit")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.Thursday)
            .IsRequired()
            .HasColumnName("Thursday")
            .HasColumnType("bit")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.Friday)
            .IsRequired()
            .HasColumnName("Friday")
            .HasColumnType("bit")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.Saturday)
            .IsRequired()
            .HasColumnName("Saturday")
            .HasColumnType("bit")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.Sunday)
            .IsRequired()
            .HasColumnName("Sunday")
            .HasColumnType("bit")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.Holiday)
            .IsRequired()
            .HasPrecision(10,0)
            .HasColumnName("Holiday")
            .HasColumnType("int")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        // As in the other configurations, UniqueKey is the only column here whose value the
        // database generates.
        builder.Property(x => x.UniqueKey)
            .IsRequired()
            .HasColumnName("UniqueKey")
            .HasColumnType("uniqueidentifier")
            .HasDefaultValueSql("newid()")
            .ValueGeneratedOnAdd();

        // Interval numbers restart for each schedule. For example, set 2, schedule 5 can hold
        // intervals 0, 1 and 2, and schedule 6 in the same set can reuse 0.
        builder.HasKey("TimeScheduleSet", "TimeSchedule", "Interval");

        // The foreign key follows TimeSchedule's key order (schedule, then set), not this entity's
        // own key order, because EF pairs the columns by position. Swapping them would pair the
        // schedule number with the set number.
        builder.HasOne(x => x.TimeScheduleRecord)
            .WithMany(op => op.Intervals)
            .HasForeignKey("TimeSchedule", "TimeScheduleSet")
            .IsRequired(true);
    }
}
