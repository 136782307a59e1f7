/*
 * Maps FlexIntegrationsCannotInvoke onto dbo.Flex.Integrations.CannotInvoke with an int surrogate
 * key. Each row carries Name and Service text and an optional SystemID link to FlexIntegration.
 */
using Flex.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FlexIntegrationsCannotInvokeConfiguration : IEntityTypeConfiguration<FlexIntegrationsCannotInvoke>
{
    public void Configure(EntityTypeBuilder<FlexIntegrationsCannotInvoke> builder)
    {
        builder.ToTable("Flex.Integrations.CannotInvoke", "dbo");

        // On SQL Server, an int key generated on add becomes an identity column: EF leaves it out
        // of the insert and reads the new value back.
        builder.Property(x => x.UniqueKey)
            .HasColumnName(@"UniqueKey")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasPrecision(10, 0);

        // SystemID is nullable here, matching the optional relationship below.
        builder.Property(x => x.SystemID)
            .HasColumnName(@"SystemID")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.Name)
            .HasColumnName(@"Name")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.Service)
            .HasColumnName(@"Service")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.HasKey("UniqueKey");

        // Relationship with FlexIntegration
        builder.HasOne(x => x.FlexIntegration)
            .WithMany(op => op.FlexIntegrationsCannotInvokes)
            .HasForeignKey("SystemID")
            .IsRequired(false);
    }
}
