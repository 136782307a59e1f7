/*
 * Maps DSRDSRDayPeriod onto the dbo table named "DSR.DSRDayPeriod", dot included, keyed by ID plus
 * DSRID, with audit timestamps and a generated UniqueKey.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public partial class DSRDSRDayPeriodConfiguration : IEntityTypeConfiguration<DSRDSRDayPeriod>
{
	public void Configure(EntityTypeBuilder<DSRDSRDayPeriod> builder) 
	{
		builder.ToTable("DSR.DSRDayPeriod", "dbo");
		// Precision 10 with scale 0 is the digit count a SQL int already has, so it adds no
		// further limit to the column.
		builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		builder.Property(x => x.DSRID).HasColumnName("DSRID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		builder.Property(x => x.Status).HasColumnName("Status").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql(@"getdate()");
		builder.Property(x => x.LastChange).HasColumnName("LastChange").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql(@"getdate()");
		// The database fills UniqueKey with newid() on insert, and EF Core reads the generated
		// value back into the entity after saving.
		builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql(@"newid()");

		builder.HasKey(nameof(DSRDSRDayPeriod.ID), nameof(DSRDSRDayPeriod.DSRID));
	}
}
