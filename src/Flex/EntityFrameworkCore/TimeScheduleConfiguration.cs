/*
 * Maps time schedules with a two-part key and links each schedule to its set and to its intervals.
 * Because of that key, a schedule number is unique only within its set. Schedule and set numbers
 * are supplied by the caller. UniqueKey is the only value left to the database.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class TimeScheduleConfiguration : IEntityTypeConfiguration<TimeSchedule>
{
    public void Configure(EntityTypeBuilder<TimeSchedule> builder)
    {
        builder.ToTable("TimeSchedules", "dbo");

        // The property TimeSchedule1 is stored in a column named TimeSchedule, and the
        // string-based HasKey call below names the property, not the column.
        builder.Property(x => x.TimeSchedule1)
            .IsRequired()
            .HasPrecision(10,0)
            .HasColumnName("TimeSchedule")
            .HasColumnType("int")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.TimeScheduleSet)
            .IsRequired()
            .HasPrecision(10,0)
            .HasColumnName("TimeScheduleSet")
            .HasColumnType("int")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.Description)
            .HasMaxLength(255)
            .HasColumnName("Description")
            .HasColumnType("nvarchar(255)")
            .ValueGeneratedNever();

        builder.Property(x => x.Mode)
            .HasPrecision(10,0)
            .HasColumnName("Mode")
            .HasColumnType("int")
            .ValueGeneratedNever();

        builder.Property(x => x.CurrState)
            .HasPrecision(10,0)
            .HasColumnName("CurrState")
            .HasColumnType("int")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.RightsMask)
            .HasPrecision(10,0)
            .HasColumnName("RightsMask")
            .HasColumnType("int")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.HostMacro)
            .HasPrecision(10,0)
            .HasColumnName("HostMacro")
            .HasColumnType("int")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever();

        builder.Property(x => x.ThreatManager)
            .HasPrecision(10,0)
            .HasColumnName("ThreatManager")
            .HasColumnType("int")
            .ValueGeneratedNever();

        // Marked as generated on add, so callers need not set it; when EF leaves the column out of
        // an INSERT, newid() supplies the value.
        builder.Property(x => x.UniqueKey)
            .IsRequired()
            .HasColumnName("UniqueKey")
            .HasColumnType("uniqueidentifier")
            .HasDefaultValueSql("newid()")
            .ValueGeneratedOnAdd();

        // This is varchar, not nvarchar like the other text columns here, so it is not a Unicode
        // column type.
        builder.Property(x => x.ExpTest)
            .HasMaxLength(32)
            .HasColumnName("ExpTest")
            .HasColumnType("varchar(32)")
            .ValueGeneratedNever();

        // SQL Server datetime has a narrower range and coarser precision than .NET DateTime, so
        // values can be rounded or rejected on save.
        builder.Property(x => x.StartDate)
            .HasColumnName("StartDate")
            .HasColumnType("datetime")
            .ValueGeneratedNever();

        builder.Property(x => x.StopDate)
            .HasColumnName("StopDate")
            .HasColumnType("datetime")
            .ValueGeneratedNever();

        // For example, schedule 1 in set 1 and schedule 1 in set 2 are separate rows.
        builder.HasKey("TimeSchedule1", "TimeScheduleSet");

        // Foreign key columns are matched to this key by position, so schedule comes first, then
        // set. TimeScheduleIntervalConfiguration declares the same relationship, and the two must
        // agree. Because the relationship is required, EF by convention cascades deletes to
        // intervals unless told otherwise.
        builder.HasMany(x => x.Intervals)
            .WithOne(op => op.TimeScheduleRecord)
            .HasForeignKey("TimeSchedule", "TimeScheduleSet")
            .IsRequired(true);

        builder.HasOne(x => x.TimeScheduleSetRecord)
            .WithMany(op => op.TimeSchedules)
            .HasForeignKey("TimeScheduleSet")
            .IsRequired(true);
    }
}
