/*
 * Maps DRARAVANOperatorTenant onto dbo.DRARAVANOperatorTenants as a link row that joins one
 * operator profile to one tenant, with an optional rights value for that pairing.
 */
using Flex.Models;
using Flex.ServiceHost.Modules.Operator.Models.EF;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class DRARAVANOperatorTenantConfiguration : IEntityTypeConfiguration<DRARAVANOperatorTenant>
{
    public void Configure(EntityTypeBuilder<DRARAVANOperatorTenant> builder)
    {
        builder.ToTable("DRARAVANOperatorTenants", "dbo");

        builder.Property<string>(x => x.OperatorProfileName).HasColumnName("OperatorProfileName").HasColumnType("varchar(50)").IsRequired(true).ValueGeneratedNever().HasMaxLength(50);
        builder.Property<int>   (x => x.OperatorTenant).     HasColumnName("OperatorTenant").     HasColumnType("int").        IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property<int?>  (x => x.OperatorRights).     HasColumnName("OperatorRights").     HasColumnType("int").                         ValueGeneratedNever().HasPrecision(10, 0);

        // The composite key allows each profile and tenant pair only once.
        builder.HasKey(x => new { x.OperatorProfileName, x.OperatorTenant });

        // Both relationships are required, so each row must reference an existing profile and
        // tenant. The Tenants and Profiles collections on those principals gather the rows that
        // point at them.
        builder.HasOne(x => x.Profiles).WithMany(op => op.Tenants).HasForeignKey(nameof(DRARAVANOperatorTenant.OperatorProfileName)).IsRequired(true);
        builder.HasOne(x => x.Tenant).WithMany(op => op.Profiles).HasForeignKey(nameof(DRARAVANOperatorTenant.OperatorTenant)).IsRequired(true);
    }
}
