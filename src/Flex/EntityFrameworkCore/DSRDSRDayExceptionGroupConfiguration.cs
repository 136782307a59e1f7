/*
 * Maps the DSRDSRDayExceptionGroup entity onto the dbo table literally named
 * "DSR.DSRDayExceptionGroup", dot included, with every column typed explicitly and a key made of
 * ID together with DSRID.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public partial class DSRDSRDayExceptionGroupConfiguration : IEntityTypeConfiguration<DSRDSRDayExceptionGroup>
{
	public void Configure(EntityTypeBuilder<DSRDSRDayExceptionGroup> builder) 
	{
		builder.ToTable("DSR.DSRDayExceptionGroup", "dbo");
		// ID is never generated, so the caller assigns it, and it only has to be unique within one
		// DSRID because the key pairs both columns.
		builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		builder.Property(x => x.DSRID).HasColumnName("DSRID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		builder.Property(x => x.Status).HasColumnName("Status").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		// With generation set to never, EF Core writes the entity's own CreateDate on insert, so
		// getdate() only covers inserts that omit the column.
		builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql(@"getdate()");
		builder.Property(x => x.LastChange).HasColumnName("LastChange").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql(@"getdate()");
		builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql(@"newid()");

		builder.HasKey(nameof(DSRDSRDayExceptionGroup.ID), nameof(DSRDSRDayExceptionGroup.DSRID));
	}
}
