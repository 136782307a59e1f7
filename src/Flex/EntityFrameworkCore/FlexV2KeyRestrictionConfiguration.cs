/*
 * Maps key restriction rows to dbo.[FlexV2.KeyRestrictions] for Entity Framework Core. Each row is
 * keyed by a GUID and holds a required Key GUID, an int Type and a string Value of up to 255
 * characters.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FlexV2KeyRestrictionConfiguration : IEntityTypeConfiguration<FlexV2KeyRestriction>
{
    public void Configure(EntityTypeBuilder<FlexV2KeyRestriction> builder)
    {
        builder.ToTable("FlexV2.KeyRestrictions", "dbo");

        builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");
        // Key is a plain required GUID column with no relationship configured, so the model
        // enforces no link to another table.
        builder.Property(x => x.Key).HasColumnName("Key").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedNever();
        builder.Property(x => x.Type).HasColumnName("Type").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Value).HasColumnName("Value").HasColumnType("nvarchar(255)").IsRequired().ValueGeneratedNever().HasMaxLength(255);

        builder.HasKey("UniqueKey");
    }
}
