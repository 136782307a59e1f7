/*
 * Maps DSRDSRTimeSchedule rows to the dbo table "DSR.DSRTimeSchedules", keyed by ID and DSRID;
 * besides the timestamps it records the names of the creating and last-changing users.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public partial class DSRDSRTimeScheduleConfiguration : IEntityTypeConfiguration<DSRDSRTimeSchedule>
{
	public void Configure(EntityTypeBuilder<DSRDSRTimeSchedule> builder) 
	{
		builder.ToTable("DSR.DSRTimeSchedules", "dbo");
		builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		builder.Property(x => x.DSRID).HasColumnName("DSRID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		builder.Property(x => x.Status).HasColumnName("Status").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql(@"getdate()");
		// There is no IsRequired call, so whether CreateUser may be null follows the property's
		// CLR type; values are capped at 30 non-Unicode characters.
		builder.Property(x => x.CreateUser).HasColumnName("CreateUser").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
		// LastChange also has generation set to never and its default applies only on insert, so
		// EF Core never refreshes it on update; code that saves changes must set it.
		builder.Property(x => x.LastChange).HasColumnName("LastChange").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql(@"getdate()");
		builder.Property(x => x.LastChangeUser).HasColumnName("LastChangeUser").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
		builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql(@"newid()");

		// With a composite key, two rows may share an ID as long as their DSRID differs, and any
		// lookup by key needs both values.
		builder.HasKey(nameof(DSRDSRTimeSchedule.ID), nameof(DSRDSRTimeSchedule.DSRID));
	}
}
