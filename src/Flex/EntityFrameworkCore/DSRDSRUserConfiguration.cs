/*
 * Maps DSRDSRUser to the dbo table "DSR.DSRUsers", pairing a DSRID with a KeyCardID; the pair
 * forms the key, so one key card can be listed once per DSRID.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public partial class DSRDSRUserConfiguration : IEntityTypeConfiguration<DSRDSRUser>
{
	public void Configure(EntityTypeBuilder<DSRDSRUser> builder) 
	{
		builder.ToTable("DSR.DSRUsers", "dbo");
		builder.Property(x => x.DSRID).HasColumnName("DSRID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		builder.Property(x => x.KeyCardID).HasColumnName("KeyCardID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		// Status carries a database default of 0, but with generation set to never EF Core sends
		// the entity's own value, so the default only matters for inserts that omit the column.
		builder.Property(x => x.Status).HasColumnName("Status").HasColumnType("int").IsRequired().ValueGeneratedNever().HasDefaultValueSql(@"0").HasPrecision(10, 0);
		builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql(@"getdate()");
		builder.Property(x => x.LastChange).HasColumnName("LastChange").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql(@"getdate()");
		builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql(@"newid()");

		builder.HasKey(nameof(DSRDSRUser.DSRID), nameof(DSRDSRUser.KeyCardID));
	}
}
