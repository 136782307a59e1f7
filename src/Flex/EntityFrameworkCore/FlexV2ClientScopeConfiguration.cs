/*
 * Maps client scope rows to dbo.[FlexV2.ClientScopes] for Entity Framework Core, with one required
 * scope name of up to 200 characters per row, an identity key and a required link to the owning
 * client.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FlexV2ClientScopeConfiguration : IEntityTypeConfiguration<FlexV2ClientScope>
{
    public void Configure(EntityTypeBuilder<FlexV2ClientScope> builder)
    {
        builder.ToTable("FlexV2.ClientScopes", "dbo");

        builder.Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
        builder.Property(x => x.Scope).HasColumnName("Scope").HasColumnType("nvarchar(200)").IsRequired().ValueGeneratedNever().HasMaxLength(200);
        builder.Property(x => x.ClientId).HasColumnName("ClientId").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

        builder.HasKey("Id");

        // Each scope row must name an existing client, and deleting that client deletes its
        // scopes.
        builder.HasOne(x => x.FlexV2Client).WithMany(op => op.FlexV2ClientScopes).OnDelete(DeleteBehavior.Cascade).HasForeignKey("ClientId").IsRequired();

    }
}
