/*
 * Maps DSRAPDeviceCommand onto a SQL Server table with EF Core's fluent API, fixing each column's
 * type and name and the composite key that identifies a row.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DSRAPDeviceCommandConfiguration : IEntityTypeConfiguration<DSRAPDeviceCommand>
    {
        public void Configure(EntityTypeBuilder<DSRAPDeviceCommand> builder)
        {
             builder.ToTable("DSR.APDeviceCommands","dbo");

            builder.Property(x => x.AccessPointID)
                   .HasColumnType("int")
                   .HasColumnName("AccessPointID")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            builder.Property(x => x.Cmd)
                   .HasColumnType("int")
                   .HasColumnName("Cmd")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            builder.Property(x => x.Value)
                   .HasColumnType("varchar(255)")
                   .HasColumnName("Value")
                   .HasMaxLength(255)
                   .ValueGeneratedNever()
                   .IsRequired();

            // With ValueGeneratedOnAdd and the newid() default, EF leaves UniqueKey out of the
            // INSERT while it holds its CLR default and reads the server-made GUID back after
            // saving.
            builder.Property(x => x.UniqueKey)
                   .HasDefaultValueSql("newid()")
                   .HasColumnType("uniqueidentifier")
                   .HasColumnName("UniqueKey")
                   .ValueGeneratedOnAdd()
                   .IsRequired();

            // Composite key of AccessPointID then Cmd means one row per command per access point,
            // and tracking a second entity with the same pair in one context throws.
            builder.HasKey(new string[] { "AccessPointID", "Cmd" });
        }
    }
}
