/*
 * Maps the CORS origin entity for Entity Framework Core to a table literally named
 * FlexV2.ClientCorsOrigins in the dbo schema, where the dot is part of the table name and not a
 * schema separator. Each row is tied to one owning client.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FlexV2ClientCorsOriginConfiguration : IEntityTypeConfiguration<FlexV2ClientCorsOrigin>
{
    public void Configure(EntityTypeBuilder<FlexV2ClientCorsOrigin> builder)
    {
        builder.ToTable("FlexV2.ClientCorsOrigins", "dbo");

        builder.Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
        builder.Property(x => x.Origin).HasColumnName("Origin").HasColumnType("nvarchar(150)").IsRequired().ValueGeneratedNever().HasMaxLength(150);
        builder.Property(x => x.ClientId).HasColumnName("ClientId").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

        builder.HasKey("Id");

        // Removing a client cascades to these origin rows.
        builder.HasOne(x => x.FlexV2Client).WithMany(op => op.FlexV2ClientCorsOrigins).OnDelete(DeleteBehavior.Cascade).HasForeignKey("ClientId").IsRequired();

    }
}
