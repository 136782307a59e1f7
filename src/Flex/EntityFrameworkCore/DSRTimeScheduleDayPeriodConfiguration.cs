/*
 * Maps DSRTimeScheduleDayPeriod to the dbo table "DSR.TimeScheduleDayPeriods", pairing a
 * ScheduleID with a DayPeriodID plus audit columns; the pair is the key, so each pairing is stored
 * at most once.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public partial class DSRTimeScheduleDayPeriodConfiguration : IEntityTypeConfiguration<DSRTimeScheduleDayPeriod>
{
	public void Configure(EntityTypeBuilder<DSRTimeScheduleDayPeriod> builder) 
	{
		builder.ToTable("DSR.TimeScheduleDayPeriods", "dbo");
		// ScheduleID is assigned by the caller and, together with DayPeriodID, must be unique, so
		// adding a pair that already exists is rejected by the key.
		builder.Property(x => x.ScheduleID).HasColumnName("ScheduleID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		builder.Property(x => x.DayPeriodID).HasColumnName("DayPeriodID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql(@"getdate()");
		builder.Property(x => x.CreateUser).HasColumnName("CreateUser").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
		builder.Property(x => x.LastChange).HasColumnName("LastChange").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql(@"getdate()");
		builder.Property(x => x.LastChangeUser).HasColumnName("LastChangeUser").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
		// Unlike the pair columns, UniqueKey is generated by newid() on insert and read back into
		// the entity after saving.
		builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql(@"newid()");

		builder.HasKey(nameof(DSRTimeScheduleDayPeriod.ScheduleID), nameof(DSRTimeScheduleDayPeriod.DayPeriodID));
	}
}
