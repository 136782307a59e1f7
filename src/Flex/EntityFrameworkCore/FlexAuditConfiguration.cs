/*
 * Maps the FlexAudit entity onto the dbo table Flex.Audit and sets each property's column name,
 * SQL Server type and length. The UniqueKey GUID is the primary key. EF Core runs Configure while
 * it builds its model, and that model then shapes the SQL it emits for this table.
 */
using Flex.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FlexAuditConfiguration : IEntityTypeConfiguration<FlexAudit>
{
    public void Configure(EntityTypeBuilder<FlexAudit> builder)
    {
        builder.ToTable("Flex.Audit", "dbo");

        // Generation is set to never, so EF writes the entity's own GUID on insert; the newid()
        // default fills the column only for inserts that leave it out.
        builder.Property(x => x.UniqueKey)
            .HasColumnName(@"UniqueKey")
            .HasColumnType("uniqueidentifier")
            .IsRequired()
            .ValueGeneratedNever()
            .HasDefaultValueSql("newid()");

        // A value longer than 50 characters is rejected by SQL Server when saved.
        builder.Property(x => x.Identifier)
            .HasColumnName(@"Identifier")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.Service)
            .HasColumnName(@"Service")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.Method)
            .HasColumnName(@"Method")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.Count)
            .HasColumnName(@"Count")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        // SQL datetime starts at year 1753 and rounds to steps of about 3 ms, so a time read back
        // can differ slightly from the one saved.
        builder.Property(x => x.First)
            .HasColumnName(@"First")
            .HasColumnType("datetime")
            .ValueGeneratedNever();

        builder.Property(x => x.Last)
            .HasColumnName(@"Last")
            .HasColumnType("datetime")
            .ValueGeneratedNever();

        builder.HasKey("UniqueKey");
    }
}
