/*
 * Maps DSRTimeSchedule to the dbo table "DSR.TimeSchedules"; unlike the tables keyed per DSRID,
 * its key is a single ID that the database generates, and each row carries a required text
 * DSRUniqueKey.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public partial class DSRTimeScheduleConfiguration : IEntityTypeConfiguration<DSRTimeSchedule>
{
	public void Configure(EntityTypeBuilder<DSRTimeSchedule> builder) 
	{
		builder.ToTable("DSR.TimeSchedules", "dbo");
		// ValueGeneratedOnAdd lets EF Core leave an unset ID out of the insert and read the
		// database-assigned value back, so a new entity only has its ID after SaveChanges.
		builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
		// DSRUniqueKey is required text of up to 255 characters rather than a uniqueidentifier, so
		// comparing it with the GUID UniqueKey columns needs a conversion.
		builder.Property(x => x.DSRUniqueKey).HasColumnName("DSRUniqueKey").HasColumnType("varchar(255)").IsRequired().ValueGeneratedNever().HasMaxLength(255);
		builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("varchar(255)").ValueGeneratedNever().HasMaxLength(255);
		builder.Property(x => x.Status).HasColumnName("Status").HasColumnType("int").IsRequired().ValueGeneratedNever().HasDefaultValueSql(@"0").HasPrecision(10, 0);
		builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql(@"getdate()");
		builder.Property(x => x.CreateUser).HasColumnName("CreateUser").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
		builder.Property(x => x.LastChange).HasColumnName("LastChange").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql(@"getdate()");
		builder.Property(x => x.LastChangeUser).HasColumnName("LastChangeUser").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
		builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql(@"newid()");

		builder.HasKey(nameof(DSRTimeSchedule.ID));
	}
}
