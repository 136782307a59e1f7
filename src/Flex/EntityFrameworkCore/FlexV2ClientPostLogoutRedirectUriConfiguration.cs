/*
 * Maps post-logout redirect URIs for Entity Framework Core to
 * dbo.[FlexV2.ClientPostLogoutRedirectUris], one row per URI with an identity key. Each row is
 * linked to a single owning client, and deleting that client removes the rows by cascade.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FlexV2ClientPostLogoutRedirectUriConfiguration : IEntityTypeConfiguration<FlexV2ClientPostLogoutRedirectUri>
{
    public void Configure(EntityTypeBuilder<FlexV2ClientPostLogoutRedirectUri> builder)
    {
        builder.ToTable("FlexV2.ClientPostLogoutRedirectUris", "dbo");

        builder.Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
        // The 2000-character cap is declared both in the column type and in HasMaxLength, so the
        // two should change together.
        builder.Property(x => x.PostLogoutRedirectUri).HasColumnName("PostLogoutRedirectUri").HasColumnType("nvarchar(2000)").IsRequired().ValueGeneratedNever().HasMaxLength(2000);
        builder.Property(x => x.ClientId).HasColumnName("ClientId").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

        builder.HasKey("Id");

        builder.HasOne(x => x.FlexV2Client).WithMany(op => op.FlexV2ClientPostLogoutRedirectUris).OnDelete(DeleteBehavior.Cascade).HasForeignKey("ClientId").IsRequired();

    }
}
