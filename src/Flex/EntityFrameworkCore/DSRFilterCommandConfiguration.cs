/*
 * Maps DSRFilterCommand to the dbo table "DSR.FilterCommands", a lookup keyed by the
 * caller-assigned Cmd number with an optional description.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public partial class DSRFilterCommandConfiguration : IEntityTypeConfiguration<DSRFilterCommand>
{
	public void Configure(EntityTypeBuilder<DSRFilterCommand> builder) 
	{
		builder.ToTable("DSR.FilterCommands", "dbo");
		builder.Property(x => x.Cmd).HasColumnName("Cmd").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
		// nvarchar stores Unicode text, unlike the varchar user columns elsewhere in these
		// mappings, and 50 characters is the cap.
		builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
		builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql(@"newid()");

		builder.HasKey(nameof(DSRFilterCommand.Cmd));
	}
}
