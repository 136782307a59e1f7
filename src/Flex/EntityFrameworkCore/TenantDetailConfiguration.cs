/*
 * Maps the TenantDetail entity onto dbo.TenantDetail, keyed by an integer ID that the database
 * generates. No relationships are configured here, so TenantID, Site and SSP are stored as plain
 * columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class TenantDetailConfiguration : IEntityTypeConfiguration<TenantDetail>
{
    public void Configure(EntityTypeBuilder<TenantDetail> builder)
    {
        builder.ToTable("TenantDetail", "dbo");

        // Because ID is ValueGeneratedOnAdd, EF Core leaves it out of the INSERT while it is unset
        // and reads back the value the database assigns.
        builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
        builder.Property(x => x.TenantID).HasColumnName("TenantID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.TenantSSP).HasColumnName("TenantSSP").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);
        // IsSharedSSP, unlike the other defaulted columns, is ValueGeneratedOnAdd. When the
        // property holds its CLR default of false, EF Core omits it and the database stores 0. A
        // value of true is sent as given.
        builder.Property(x => x.IsSharedSSP).HasColumnName("IsSharedSSP").HasColumnType("bit").HasDefaultValueSql("0").IsRequired().ValueGeneratedOnAdd();
        builder.Property(x => x.TenantFlags).HasColumnName("TenantFlags").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.SSP).HasColumnName("SSP").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        builder.HasKey("ID");
    }
}
