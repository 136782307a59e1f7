/*
 * Maps the KoneGroup entity to its SQL Server table for EF Core, naming every column and store
 * type explicitly. EF calls Configure while it builds the model. Id is the key and is never
 * generated, several port columns carry a database default of 2005, and UniqueKey gets a GUID from
 * the database.
 */
#nullable disable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Flex.Database.CommandDefinition;
using Flex.Database.BaseClasses;
using Flex.Database.LiftEntities;
using Flex.Database.LogEntities;


namespace Flex.EntityFrameworkCore;
public class KoneGroupConfiguration : IEntityTypeConfiguration<KoneGroup>
{
    public void Configure(EntityTypeBuilder<KoneGroup> builder)
    {
        // The dotted text is a single table name inside schema dbo, so EF addresses it as
        // [dbo].[Kone.Groups], not as a Groups table in a Kone schema.
        builder.ToTable("Kone.Groups", "dbo");
        
        // By convention EF would treat a single int key as an identity column. ValueGeneratedNever
        // overrides that, so the application must set Id itself, and an unset Id is inserted as 0.
        builder.Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Floors).HasColumnName("Floors").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Elevators).HasColumnName("Elevators").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
        builder.Property(x => x.IPPrimary).HasColumnName("IPPrimary").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
        builder.Property(x => x.IPBackup).HasColumnName("IPBackup").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
        // Generation is set to never, so EF always writes the entity's own port value, even 0. The
        // 2005 default only fills the column when an insert leaves it out, such as SQL run outside
        // EF.
        builder.Property(x => x.PortPrimary).HasColumnName("PortPrimary").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("2005");
        builder.Property(x => x.PortBackup).HasColumnName("PortBackup").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("2005");
        // IPBackup2 to IPBackup4 are varchar, a non-Unicode type, while IPPrimary and IPBackup
        // above are nvarchar.
        builder.Property(x => x.IPBackup2).HasColumnName("IPBackup2").HasColumnType("varchar(50)").ValueGeneratedNever().HasMaxLength(50);
        builder.Property(x => x.IPBackup3).HasColumnName("IPBackup3").HasColumnType("varchar(50)").ValueGeneratedNever().HasMaxLength(50);
        builder.Property(x => x.IPBackup4).HasColumnName("IPBackup4").HasColumnType("varchar(50)").ValueGeneratedNever().HasMaxLength(50);
        builder.Property(x => x.PortBackup2).HasColumnName("PortBackup2").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("2005");
        builder.Property(x => x.PortBackup3).HasColumnName("PortBackup3").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("2005");
        builder.Property(x => x.PortBackup4).HasColumnName("PortBackup4").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("2005");
        // UniqueKey is not the table key. If it is left at the empty Guid on insert, the database
        // fills it with newid().
        builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");
        
        builder.HasKey(x => new { x.Id });
    }
}
