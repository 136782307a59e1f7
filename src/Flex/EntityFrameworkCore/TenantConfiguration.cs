/*
 * Maps the Tenant entity onto dbo.Tenant, keyed by a TenantID that the application supplies. It
 * also links each tenant to its profiles and its route tenants.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class TenantConfiguration : IEntityTypeConfiguration<Tenant>
{
    public void Configure(EntityTypeBuilder<Tenant> builder)
    {
        builder.ToTable("Tenant", "dbo");

        builder.Property(x => x.TenantID).HasColumnName("TenantID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.TenantName).HasColumnName("TenantName").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        builder.Property(x => x.TenantGroup).HasColumnName("TenantGroup").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.RightsMask).HasColumnName("RightsMask").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);
        // ArchProfileName is required and uses varchar(50), unlike the nvarchar text columns. Its
        // database default 'Default' applies only to inserts that leave the column out, since
        // ValueGeneratedNever makes EF Core send its own value.
        builder.Property(x => x.ArchProfileName).HasColumnName("ArchProfileName").HasColumnType("varchar(50)").HasDefaultValueSql("'Default'").IsRequired().ValueGeneratedNever().HasMaxLength(50);

        builder.HasKey("TenantID");

        // Profiles refer to their tenant through a required OperatorTenant foreign key, so each
        // profile belongs to exactly one tenant.
        builder.HasMany(x => x.Profiles).WithOne(op => op.Tenant).HasForeignKey("OperatorTenant").IsRequired();
        // Route tenants use an optional TenantID foreign key, so a route tenant can exist without
        // a tenant.
        builder.HasMany(x => x.RouteTenants).WithOne(op => op.Tenant).HasForeignKey("TenantID").IsRequired(false);
    }
}
