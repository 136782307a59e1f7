/*
 * Configures how Entity Framework Core stores grant type rows in dbo.[FlexV2.ClientGrantTypes]: an
 * identity int key, a required grant type string capped at 250 characters, and a required ClientId
 * foreign key.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FlexV2ClientGrantTypeConfiguration : IEntityTypeConfiguration<FlexV2ClientGrantType>
{
    public void Configure(EntityTypeBuilder<FlexV2ClientGrantType> builder)
    {
        builder.ToTable("FlexV2.ClientGrantTypes", "dbo");

        builder.Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
        builder.Property(x => x.GrantType).HasColumnName("GrantType").HasColumnType("nvarchar(250)").IsRequired().ValueGeneratedNever().HasMaxLength(250);
        builder.Property(x => x.ClientId).HasColumnName("ClientId").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

        builder.HasKey("Id");

        // Cascade delete means a client's grant types go with it, and the string key name must
        // stay in step with the ClientId property mapped above.
        builder.HasOne(x => x.FlexV2Client).WithMany(op => op.FlexV2ClientGrantTypes).OnDelete(DeleteBehavior.Cascade).HasForeignKey("ClientId").IsRequired();

    }
}
