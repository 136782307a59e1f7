/*
 * Maps the Site entity onto the dbo.Sites table, giving each property its column name, SQL type,
 * nullability and database default, and keys rows by the Station and Site1 pair. EF Core calls
 * Configure while it builds the model, so these settings govern every query and insert for Site.
 */
using Flex.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class SiteConfiguration : IEntityTypeConfiguration<Site>
    {
        public void Configure(EntityTypeBuilder<Site> builder)
        {
            builder.ToTable("Sites", "dbo");
            // ValueGeneratedNever means EF always sends Station on insert, so the SQL default of 1
            // only fills the column for inserts made outside this mapping.
            builder.Property(x => x.Station).HasColumnName("Station").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("1");
            // The property is Site1 but the column is Site; the key below refers to the property
            // name, not the column.
            builder.Property(x => x.Site1).HasColumnName("Site").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.SiteName).HasColumnName("SiteName").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.SiteDescription).HasColumnName("SiteDescription").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.SiteLocation).HasColumnName("SiteLocation").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.SitePort).HasColumnName("SitePort").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.ConnectType).HasColumnName("ConnectType").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property(x => x.LocalPort).HasColumnName("LocalPort").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property(x => x.CurrStateAll).HasColumnName("CurrStateAll").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property(x => x.RightsMask).HasColumnName("RightsMask").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property(x => x.NotCommunicating).HasColumnName("NotCommunicating").HasColumnType("bit").ValueGeneratedNever();
            // ValueGeneratedOnAdd lets EF leave IsFQDN out of an insert when it is false, so the
            // database default 0 is stored; true is sent as written.
            builder.Property(x => x.IsFQDN).HasColumnName("IsFQDN").HasColumnType("bit").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("0");
            builder.HasKey("Station", "Site1");
        }
    }
    
}
