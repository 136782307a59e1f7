/*
 * Maps BoschAreaLevel to the dbo table Bosch.AreaLevel. Each row ties a site, panel and area to an
 * authority level and a group id, and all of those columns are required and set by the
 * application.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class BoschAreaLevelConfiguration : IEntityTypeConfiguration<BoschAreaLevel>
    {
        public void Configure(EntityTypeBuilder<BoschAreaLevel> builder)
        {
            builder.ToTable("Bosch.AreaLevel", "dbo");
            // ID is a database-assigned surrogate key. It is omitted on insert and read back
            // afterwards, so the key itself does not stop two rows sharing the same Site, Panel,
            // Area and AuthorityLevel.
            builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedOnAdd();
            builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever();
            builder.Property(x => x.Panel).HasColumnName("Panel").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever();
            builder.Property(x => x.Area).HasColumnName("Area").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever();
            builder.Property(x => x.AuthorityLevel).HasColumnName("AuthorityLevel").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever();
            builder.Property(x => x.GroupID).HasColumnName("GroupID").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever();


            // PK
            builder.HasKey(nameof(BoschAreaLevel.ID));

        }
    }
}
