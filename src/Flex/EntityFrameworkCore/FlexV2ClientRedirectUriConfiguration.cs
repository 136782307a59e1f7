/*
 * Maps client redirect URIs to dbo.[FlexV2.ClientRedirectUris] for Entity Framework Core: an
 * identity int Id, a required URI of up to 2000 characters, and a required ClientId tying each row
 * to one client.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FlexV2ClientRedirectUriConfiguration : IEntityTypeConfiguration<FlexV2ClientRedirectUri>
{
    public void Configure(EntityTypeBuilder<FlexV2ClientRedirectUri> builder)
    {
        builder.ToTable("FlexV2.ClientRedirectUris", "dbo");

        builder.Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
        builder.Property(x => x.RedirectUri).HasColumnName("RedirectUri").HasColumnType("nvarchar(2000)").IsRequired().ValueGeneratedNever().HasMaxLength(2000);
        builder.Property(x => x.ClientId).HasColumnName("ClientId").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

        builder.HasKey("Id");

        // Cascade delete removes a client's redirect URIs along with the client.
        builder.HasOne(x => x.FlexV2Client).WithMany(op => op.FlexV2ClientRedirectUris).OnDelete(DeleteBehavior.Cascade).HasForeignKey("ClientId").IsRequired();

    }
}
