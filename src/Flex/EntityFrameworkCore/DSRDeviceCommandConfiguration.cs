/*
 * Maps the device-command entity to the dbo table named DSR.DeviceCommands with a single-column
 * key.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Flex.Model;

namespace Flex.EntityFrameworkCore
{
    public class DSRDeviceCommandConfiguration : IEntityTypeConfiguration<DSRDeviceCommand>
    {
        public void Configure(EntityTypeBuilder<DSRDeviceCommand> builder)
        {
            builder.ToTable("DSR.DeviceCommands", "dbo");

            // ID is the whole key and is never generated, so each command's ID must be assigned by
            // the caller before the command is added.
            builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("varchar(50)").ValueGeneratedNever().HasMaxLength(50);

            // ParamType is required and capped at 20 characters to match varchar(20), while
            // Description may be null.
            builder.Property(x => x.ParamType).HasColumnName("ParamType").HasColumnType("varchar(20)").IsRequired().ValueGeneratedNever().HasMaxLength(20);

            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");

            builder.HasKey(x => new { x.ID });

        }
    }
}
