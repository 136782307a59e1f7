/*
 * Maps the Bosch user-area entity onto a SQL Server table of five required integer columns, all
 * set by the application because none is database-generated.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class BoschUserAreaConfiguration : IEntityTypeConfiguration<BoschUserArea>
{
    #region [Public Functions:]

    public void Configure(EntityTypeBuilder<BoschUserArea> builder)
    {
        builder.Property(x => x.BUserId).IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasColumnName("BUserId").HasColumnType("int");
        builder.Property(x => x.Site).IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasColumnName("Site").HasColumnType("int");
        builder.Property(x => x.PanelId).IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasColumnName("PanelId").HasColumnType("int");
        builder.Property(x => x.AreaId).IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasColumnName("AreaId").HasColumnType("int");
        builder.Property(x => x.AuthorityLevel).IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasColumnName("AuthorityLevel").HasColumnType("int");

        // The dot belongs to the table name, so the table is Bosch.UserArea inside dbo, not
        // UserArea in a Bosch schema.
        builder.ToTable("Bosch.UserArea", "dbo");

        // AuthorityLevel is left out of the key, so each user, site, panel and area combination
        // holds exactly one level.
        builder.HasKey(x => new { x.BUserId, x.Site, x.PanelId, x.AreaId });
    }
    #endregion
}
