/*
 * Maps DSRDayExceptionTimePeriod onto the dbo table "DSR.DayExceptionTimePeriod". Each row stores
 * a start time and an end time, each split into separate int columns for hour, minute, second and
 * millisecond. Rows are keyed by DayExceptionID plus Ndx, so one DayExceptionID can hold several
 * periods, told apart by Ndx. Only UniqueKey is generated by the database; all other values come
 * from the entity.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DSRDayExceptionTimePeriodConfiguration : IEntityTypeConfiguration<DSRDayExceptionTimePeriod>
    {
        public void Configure(EntityTypeBuilder<DSRDayExceptionTimePeriod> builder)
        {
            builder.ToTable("DSR.DayExceptionTimePeriod", "dbo");

            // DayExceptionID is never generated here, so the caller sets it before saving.
            builder.Property(x => x.DayExceptionID)
                .HasColumnName("DayExceptionID")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            // Ndx is assigned by the caller and must differ between periods that share a
            // DayExceptionID, because the pair is the primary key. For example, Ndx 0 and Ndx 1
            // under ID 7 can coexist, but a second Ndx 1 under ID 7 is rejected.
            builder.Property(x => x.Ndx)
                .HasColumnName("Ndx")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            // A start of 08:30:15.250 is stored as StartHour 8, StartMinute 30, StartSecond 15 and
            // StartMillisecond 250. The mapping bounds none of these ints, so values such as 25 or
            // -1 pass through unchanged.
            builder.Property(x => x.StartHour)
                .HasColumnName("StartHour")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.StartMinute)
                .HasColumnName("StartMinute")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.StartSecond)
                .HasColumnName("StartSecond")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.StartMillisecond)
                .HasColumnName("StartMillisecond")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            // The end time is split the same way, and nothing here requires it to fall after the
            // start.
            builder.Property(x => x.EndHour)
                .HasColumnName("EndHour")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.EndMinute)
                .HasColumnName("EndMinute")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.EndSecond)
                .HasColumnName("EndSecond")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.EndMillisecond)
                .HasColumnName("EndMillisecond")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.CreateDate)
                .HasColumnName("CreateDate")
                .HasColumnType("datetime")
                .HasDefaultValueSql("getdate()")
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.LastChange)
                .HasColumnName("LastChange")
                .HasColumnType("datetime")
                .HasDefaultValueSql("getdate()")
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.UniqueKey)
                .HasColumnName("UniqueKey")
                .HasColumnType("uniqueidentifier")
                .HasDefaultValueSql("newid()")
                .IsRequired()
                .ValueGeneratedOnAdd();

            builder.HasKey("DayExceptionID", "Ndx");
        }
    }
}
