/*
 * Maps the SiteDriver entity onto dbo.SiteDrivers, keyed by Site alone, and links each driver to
 * its channels and controller records through a Site foreign key on those rows. Unlike the Sites
 * mapping, the text columns here are non-Unicode varchar.
 */
using Flex.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class SiteDriverConfiguration : IEntityTypeConfiguration<SiteDriver>
    {
        public void Configure(EntityTypeBuilder<SiteDriver> builder)
        {
            builder.ToTable("SiteDrivers", "dbo");
            builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.SiteName).HasColumnName("SiteName").HasColumnType("varchar(100)").IsRequired().ValueGeneratedNever().HasMaxLength(100);
            builder.Property(x => x.SiteDescription).HasColumnName("SiteDescription").HasColumnType("varchar(255)").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.LocalPort).HasColumnName("LocalPort").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.SiteLocation).HasColumnName("SiteLocation").HasColumnType("varchar(255)").IsRequired().ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.SiteEnabled).HasColumnName("SiteEnabled").HasColumnType("bit").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.Controllers).HasColumnName("Controllers").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Subcontrollers).HasColumnName("Subcontrollers").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.SiteSpare1).HasColumnName("SiteSpare1").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.SiteSpare2).HasColumnName("SiteSpare2").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.HostMacro).HasColumnName("HostMacro").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            // Precision 18 with scale 0 stores whole numbers of up to 18 digits, wider than the
            // int columns around it.
            builder.Property(x => x.PackedAddress).HasColumnName("PackedAddress").HasColumnType("numeric(18)").ValueGeneratedNever().HasPrecision(18, 0);
            builder.Property(x => x.DNAUSN).HasColumnName("DNAUSN").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            // As in Sites, a false IsFQDN is left out of the insert and the database default 0 is
            // stored.
            builder.Property(x => x.IsFQDN).HasColumnName("IsFQDN").HasColumnType("bit").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("0");
            // When UniqueKey is left as Guid.Empty on a new entity, EF omits it and the database
            // fills it with newid(), which EF reads back after SaveChanges.
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");
            builder.HasKey("Site");
            // Optional link: a channel's Site may be null, so a channel can exist without a site
            // driver.
            builder.HasMany(x => x.Channels).WithOne(op => op.SiteDriver).HasForeignKey("Site").IsRequired(false);
            // Required link: every controller record must name an existing site driver through its
            // Site value; the navigation on the record is SiteRecord, not SiteDriver.
            builder.HasMany(x => x.ControllerRecords).WithOne(op => op.SiteRecord).HasForeignKey("Site").IsRequired();
        }
    }
    
}
