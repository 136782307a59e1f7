/*
 * Maps identity provider restriction rows to dbo.[FlexV2.ClientIdPRestrictions] for Entity
 * Framework Core. Each row holds a required provider name of up to 200 characters and belongs to
 * exactly one client through ClientId.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FlexV2ClientIdPRestrictionConfiguration : IEntityTypeConfiguration<FlexV2ClientIdPRestriction>
{
    public void Configure(EntityTypeBuilder<FlexV2ClientIdPRestriction> builder)
    {
        builder.ToTable("FlexV2.ClientIdPRestrictions", "dbo");

        // EF treats an Id of 0 as unset and lets the database assign the identity value on insert.
        builder.Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
        builder.Property(x => x.Provider).HasColumnName("Provider").HasColumnType("nvarchar(200)").IsRequired().ValueGeneratedNever().HasMaxLength(200);
        builder.Property(x => x.ClientId).HasColumnName("ClientId").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

        builder.HasKey("Id");

        builder.HasOne(x => x.FlexV2Client).WithMany(op => op.FlexV2ClientIdPRestrictions).OnDelete(DeleteBehavior.Cascade).HasForeignKey("ClientId").IsRequired();

    }
}
