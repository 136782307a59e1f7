/*
 * Maps FlexIntegration onto dbo.Flex.Integrations with the int SystemID as primary key. It links
 * an integration to its cannot-invoke rows through SystemID and optionally to an operator through
 * OperatorKey. Restrictions point at the UniqueKey GUID instead of SystemID.
 */
using Flex.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FlexIntegrationConfiguration : IEntityTypeConfiguration<FlexIntegration>
{
    public void Configure(EntityTypeBuilder<FlexIntegration> builder)
    {
        builder.ToTable("Flex.Integrations", "dbo");

        // SystemID is never generated, so callers must supply it, and as primary key no two
        // integrations may share one.
        builder.Property(x => x.SystemID)
            .HasColumnName(@"SystemID")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.Name)
            .HasColumnName(@"Name")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.Description)
            .HasColumnName(@"Description")
            .HasColumnType("nvarchar(512)")
            .ValueGeneratedNever()
            .HasMaxLength(512);

        builder.Property(x => x.Enabled)
            .HasColumnName(@"Enabled")
            .HasColumnType("bit")
            .ValueGeneratedNever();

        builder.Property(x => x.OperatorKey)
            .HasColumnName(@"OperatorKey")
            .HasColumnType("uniqueidentifier")
            .ValueGeneratedNever();

        // Generated on add: when the entity holds the default value, EF omits the column on insert
        // and reads back the newid() result. The restrictions link below uses this column as its
        // principal key.
        builder.Property(x => x.UniqueKey)
            .HasColumnName(@"UniqueKey")
            .HasColumnType("uniqueidentifier")
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasDefaultValueSql("newid()");

        builder.HasKey("SystemID");

        // Relationship for CannotInvoke
        builder.HasMany(x => x.FlexIntegrationsCannotInvokes)
            .WithOne(op => op.FlexIntegration)
            .HasForeignKey("SystemID")
            .IsRequired(false);

        // Relationship with DRARAVANOperator
        builder.HasOne(x => x.OperatorRecord)
            .WithMany(op => op.FlexIntegrations)
            .HasForeignKey("OperatorKey")
            .IsRequired(false);

        // HasPrincipalKey makes UniqueKey an alternate key, which EF backs with a unique
        // constraint, so each restriction's Key holds an integration's GUID, not its SystemID.
        builder.HasMany(x => x.Restrictions)
            .WithOne().HasPrincipalKey("UniqueKey").HasForeignKey("Key").IsRequired();
    }
}
