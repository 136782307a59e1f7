/*
 * Maps RouteTenant rows in dbo.RouteTenants, each linking an optional Tenant and an optional
 * RouteDefinition under a database-generated integer key.
 */
using System;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class RouteTenantConfiguration : IEntityTypeConfiguration<RouteTenant>
{
    public void Configure(EntityTypeBuilder<RouteTenant> builder)
    {
        builder.ToTable("RouteTenants", "dbo");
        // Index is the only key and is generated on add, so inserts leave it unset.
        builder.Property(x => x.Index)
            .HasColumnName("Index")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasPrecision(10, 0);
        builder.Property(x => x.TenantID)
            .HasColumnName("TenantID")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.Property(x => x.RouteID)
            .HasColumnName("RouteID")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.HasKey("Index");
        builder.HasOne<Tenant>(x => x.Tenant).WithMany(op => op.RouteTenants).HasForeignKey("TenantID").IsRequired(false);
        // HasPrincipalKey joins on RouteDefinition.RouteID instead of its primary key, which makes
        // RouteID an alternate key that must be unique.
        builder.HasOne<RouteDefinition>(x => x.RouteDefinition).WithMany(op => op.RouteTenants).HasPrincipalKey("RouteID").HasForeignKey("RouteID").IsRequired(false);
    }
}
