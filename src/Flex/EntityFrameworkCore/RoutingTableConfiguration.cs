/*
 * Maps RoutingTable rows in dbo.RoutingTable, each tying a PackedAddress and an ObjectType to an
 * optional RouteDefinition, keyed by a database-generated Index.
 */
using System;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class RoutingTableConfiguration : IEntityTypeConfiguration<RoutingTable>
{
    public void Configure(EntityTypeBuilder<RoutingTable> builder)
    {
        builder.ToTable("RoutingTable", "dbo");
        // Index is the only key and is generated on add, so inserts leave it unset.
        builder.Property(x => x.Index)
            .HasColumnName("Index")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasPrecision(10, 0);
        builder.Property(x => x.PackedAddress)
            .HasColumnName("PackedAddress")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.Property(x => x.RouteID)
            .HasColumnName("RouteID")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.Property(x => x.ObjectType)
            .HasColumnName("ObjectType")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0");
        // UniqueKey has no default and is never generated, so the stored value is whatever the
        // caller sets.
        builder.Property(x => x.UniqueKey)
            .HasColumnName("UniqueKey")
            .HasColumnType("uniqueidentifier")
            .ValueGeneratedNever();
        builder.HasKey("Index");
        // This uses the same RouteID alternate key on RouteDefinition as RouteTenant, so routes
        // are matched by RouteID rather than by RouteDefinition's primary key.
        builder.HasOne<RouteDefinition>(x => x.RouteDefinition).WithMany(op => op.RoutingTables).HasPrincipalKey("RouteID").HasForeignKey("RouteID").IsRequired(false);
    }
}
