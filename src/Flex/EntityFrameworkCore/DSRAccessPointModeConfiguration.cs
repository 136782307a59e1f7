/*
 * Maps the DSRAccessPointMode entity onto the dbo table DSR.AccessPointModes, with a
 * database-generated ID key and required DSRUniqueKey, ModeType, ScheduleID and Status columns;
 * this configuration declares no relationship, so ScheduleID and DSRUniqueKey are mapped as plain
 * columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

#nullable disable
namespace Flex.EntityFrameworkCore;

public class DSRAccessPointModeConfiguration : IEntityTypeConfiguration<DSRAccessPointMode>
{
    public void Configure(EntityTypeBuilder<DSRAccessPointMode> builder)
    {
        builder.ToTable("DSR.AccessPointModes", "dbo");
        builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").ValueGeneratedOnAdd().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.DSRUniqueKey).HasColumnName("DSRUniqueKey").HasColumnType("varchar(255)").ValueGeneratedNever().IsRequired().HasMaxLength(255);
        builder.Property(x => x.ModeType).HasColumnName("ModeType").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.ScheduleID).HasColumnName("ScheduleID").HasColumnType("int").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.Status).HasColumnName("Status").HasColumnType("int").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("varchar(255)").ValueGeneratedNever().HasMaxLength(255);
        // Unlike the dates in the other two configurations, CreateDate and LastChange are
        // ValueGeneratedOnAdd here: a property left at its CLR default is omitted from the INSERT
        // so getdate() fills it, and EF reads the value back; this setting does not refresh
        // LastChange on update.
        builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").HasDefaultValueSql("getdate()").ValueGeneratedOnAdd().IsRequired();
        builder.Property(x => x.CreateUser).HasColumnName("CreateUser").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
        builder.Property(x => x.LastChange).HasColumnName("LastChange").HasColumnType("datetime").HasDefaultValueSql("getdate()").ValueGeneratedOnAdd().IsRequired();
        builder.Property(x => x.LastChangeUser).HasColumnName("LastChangeUser").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
        builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").HasDefaultValueSql("newid()").ValueGeneratedOnAdd().IsRequired();
        builder.HasKey(new[] {"ID" });
    }
}
