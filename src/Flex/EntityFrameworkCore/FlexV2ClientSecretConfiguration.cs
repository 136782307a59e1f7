/*
 * Maps client secrets to dbo.[FlexV2.ClientSecrets] for Entity Framework Core. Each row carries a
 * required value of up to 4000 characters, a required type, a creation time and an optional
 * description and expiration, and is owned by one client through ClientId.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FlexV2ClientSecretConfiguration : IEntityTypeConfiguration<FlexV2ClientSecret>
{
    public void Configure(EntityTypeBuilder<FlexV2ClientSecret> builder)
    {
        builder.ToTable("FlexV2.ClientSecrets", "dbo");

        builder.Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
        // Description and Expiration are not marked required, so their nullability follows the
        // entity's property types.
        builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(2000)").ValueGeneratedNever().HasMaxLength(2000);
        builder.Property(x => x.Value).HasColumnName("Value").HasColumnType("nvarchar(4000)").IsRequired().ValueGeneratedNever().HasMaxLength(4000);
        builder.Property(x => x.Expiration).HasColumnName("Expiration").HasColumnType("datetime2").ValueGeneratedNever();
        builder.Property(x => x.Type).HasColumnName("Type").HasColumnType("nvarchar(250)").IsRequired().ValueGeneratedNever().HasMaxLength(250);
        // ValueGeneratedNever means the application must set Created itself, because no database
        // default is configured here.
        builder.Property(x => x.Created).HasColumnName("Created").HasColumnType("datetime2").IsRequired().ValueGeneratedNever();
        builder.Property(x => x.ClientId).HasColumnName("ClientId").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

        builder.HasKey("Id");

        builder.HasOne(x => x.FlexV2Client).WithMany(op => op.FlexV2ClientSecrets).OnDelete(DeleteBehavior.Cascade).HasForeignKey("ClientId").IsRequired();

    }
}
