/*
 * Maps the EngageSite entity onto a dbo table whose name is literally "Engage.Sites". The dot is
 * part of the table name, not a schema separator. EF Core calls Configure while it builds the
 * model. The columns are declared first, then the primary key on SiteNumber. Last come two
 * optional one-to-many links to gateways and doors, which join on SiteReference rather than on the
 * primary key.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class EngageSiteConfiguration : IEntityTypeConfiguration<EngageSite>
{
    public void Configure(EntityTypeBuilder<EngageSite> builder)
    {
        builder.ToTable("Engage.Sites", "dbo");
        // SiteNumber is the primary key and is never generated, so callers must assign it. EF
        // always sends the value, so the 0 SQL default only shapes the schema and inserts made
        // outside EF.
        builder.Property(x => x.SiteNumber)
            .HasColumnName("SiteNumber")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasDefaultValueSql("0")
            .HasPrecision(10, 0);
        builder.Property(x => x.SiteKey)
            .HasColumnName("SiteKey")
            .HasColumnType("varchar(128)")
            .IsRequired()
            .ValueGeneratedNever()
            .HasMaxLength(128);
        builder.Property(x => x.SiteName)
            .HasColumnName("SiteName")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);
        builder.Property(x => x.SiteReference)
            .HasColumnName("SiteReference")
            .HasColumnType("varchar(37)")
            .ValueGeneratedNever()
            .HasMaxLength(37);
        builder.Property(x => x.DefSiteOperator)
            .HasColumnName("DefSiteOperator")
            .HasColumnType("varchar(128)")
            .ValueGeneratedNever()
            .HasMaxLength(128);
        builder.Property(x => x.DefSitePassword)
            .HasColumnName("DefSitePassword")
            .HasColumnType("varchar(128)")
            .ValueGeneratedNever()
            .HasMaxLength(128);
        // When UniqueKey is left at its CLR default, EF omits it from the INSERT and reads back
        // the value that newid() produced.
        builder.Property(x => x.UniqueKey)
            .HasColumnName("UniqueKey")
            .HasColumnType("uniqueidentifier")
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasDefaultValueSql("newid()");
        builder.HasKey(new[] { nameof(EngageSite.SiteNumber) });
        // Naming SiteReference as the principal key makes it an alternate key. EF then treats it
        // as unique and non-null, even though its own property is not marked required, and refuses
        // to change it on a site that is already saved.
        builder.HasMany(x => x.EngageGateways)
            .WithOne(op => op.EngageSite)
            .HasPrincipalKey(nameof(EngageSite.SiteReference))
            .HasForeignKey(nameof(EngageGateway.SiteReference))
            .IsRequired(false);
        builder.HasMany(x => x.EngageDoors)
            .WithOne(op => op.EngageSite)
            .HasPrincipalKey(nameof(EngageSite.SiteReference))
            .HasForeignKey(nameof(EngageDoor.SiteReference))
            .IsRequired(false);
    }
}
