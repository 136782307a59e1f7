/*
 * Maps TriggerCode rows to dbo.TriggerCodes with EF Core's fluent API, fixing each column's name
 * and SQL type. The application supplies every value, and the database generates none.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class TriggerCodeConfiguration : IEntityTypeConfiguration<TriggerCode>
{
    public void Configure(EntityTypeBuilder<TriggerCode> builder)
    {
        builder.ToTable("TriggerCodes","dbo");

        builder.Property(x => x.TriggerID).HasColumnName("TriggerID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.SSP).HasColumnName("SSP").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

        builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);

    // A row is unique only by TriggerID, Site and SSP together, so one TriggerID can repeat across
    // Site and SSP pairs.
    builder.HasKey(x => new { x.TriggerID, x.Site, x.SSP });
    }
}
