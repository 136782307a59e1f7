using Flex.LogLib;
using Flex.DatabaseTools;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
	/// <summary>
	/// Maps DRARAVANEntry to dbo.DRARAVANEntries, one row per field name for each entry number.
	/// </summary>
	public class DRARAVANEntryConfiguration : IEntityTypeConfiguration<DRARAVANEntry>
	{
		public void Configure(EntityTypeBuilder<DRARAVANEntry> builder)
		{
			builder.ToTable("DRARAVANEntries", "dbo");

			builder.Property(x => x.EntryNumber)
				.HasColumnName("EntryNumber")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			// Part of the composite key, so the same field name may appear once per entry number;
			// a duplicate pair is rejected on save.
			builder.Property(x => x.DRARAVANFieldName)
				.HasColumnName("DRARAVANFieldName")
				.HasColumnType("nvarchar(50)")
				.IsRequired()
				.ValueGeneratedNever()
				.HasMaxLength(50);

			builder.Property(x => x.DraravanFieldData)
				.HasColumnName("DraravanFieldData")
				.HasColumnType("nvarchar(100)")
				.ValueGeneratedNever()
				.HasMaxLength(100);

		// Key order is EntryNumber then DRARAVANFieldName; keep the same order when building key
		// lookups such as Find.
		builder.HasKey("EntryNumber", "DRARAVANFieldName");
		}
	}
}
