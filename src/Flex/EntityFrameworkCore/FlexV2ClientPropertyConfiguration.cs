/*
 * Stores client key/value properties in dbo.[FlexV2.ClientProperties] through Entity Framework
 * Core. Key (up to 250 characters) and Value (up to 2000) are both required, and each row belongs
 * to one client through ClientId.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FlexV2ClientPropertyConfiguration : IEntityTypeConfiguration<FlexV2ClientProperty>
{
    public void Configure(EntityTypeBuilder<FlexV2ClientProperty> builder)
    {
        builder.ToTable("FlexV2.ClientProperties", "dbo");

        builder.Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
        // No unique index is configured here, so the model alone does not stop one client from
        // having the same key twice.
        builder.Property(x => x.Key).HasColumnName("Key").HasColumnType("nvarchar(250)").IsRequired().ValueGeneratedNever().HasMaxLength(250);
        builder.Property(x => x.Value).HasColumnName("Value").HasColumnType("nvarchar(2000)").IsRequired().ValueGeneratedNever().HasMaxLength(2000);
        builder.Property(x => x.ClientId).HasColumnName("ClientId").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

        builder.HasKey("Id");

        builder.HasOne(x => x.FlexV2Client).WithMany(op => op.FlexV2ClientProperties).OnDelete(DeleteBehavior.Cascade).HasForeignKey("ClientId").IsRequired();

    }
}
