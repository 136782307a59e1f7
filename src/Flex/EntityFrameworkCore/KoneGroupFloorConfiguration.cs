/*
 * Maps KoneGroupFloor to its table for EF Core, declaring each column's name and store type.
 * Nothing is generated by EF or the database, so every value comes from the entity. Rows are
 * identified by a three-part composite key.
 */
#nullable disable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Flex.Database.CommandDefinition;
using Flex.Database.BaseClasses;
using Flex.Database.LiftEntities;
using Flex.Database.LogEntities;


namespace Flex.EntityFrameworkCore;
public class KoneGroupFloorConfiguration : IEntityTypeConfiguration<KoneGroupFloor>
{
    public void Configure(EntityTypeBuilder<KoneGroupFloor> builder)
    {
        // The dotted text is one table name inside schema dbo.
        builder.ToTable("Kone.GroupFloors", "dbo");
        
        builder.Property(x => x.GroupId).HasColumnName("GroupId").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.FloorId).HasColumnName("FloorId").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.State).HasColumnName("State").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.SrcFrontTz).HasColumnName("SrcFrontTz").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.SrcRearTz).HasColumnName("SrcRearTz").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.DestFrontTz).HasColumnName("DestFrontTz").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.DestRearTz).HasColumnName("DestRearTz").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Override).HasColumnName("Override").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        // OverrideExpires is the only column without IsRequired, so its nullability follows the
        // CLR type. SQL Server datetime starts in the year 1753, so earlier values such as
        // DateTime.MinValue cannot be stored.
        builder.Property(x => x.OverrideExpires).HasColumnName("OverrideExpires").HasColumnType("datetime").ValueGeneratedNever();
        
        // Because State is part of the key, the same group and floor may appear once for each
        // distinct State. The order of properties here sets the key's column order.
        builder.HasKey(x => new { x.GroupId,x.FloorId,x.State });
    }
}
