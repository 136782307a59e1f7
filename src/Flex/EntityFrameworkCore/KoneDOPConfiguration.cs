/*
 * Maps each DOP record, which is identified within a group and floor by a three-part key and
 * carries door references, timing and host values, an optional description and a database GUID. No
 * relationship is configured, so links to groups, floors or doors are not enforced by this model.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class KoneDOPConfiguration : IEntityTypeConfiguration<KoneDOP>
    {
        public void Configure(EntityTypeBuilder<KoneDOP> builder)
        {
            builder.ToTable("Kone.DOP", "dbo");
            builder.Property(x => x.GroupId).IsRequired(true).HasColumnType("int").HasColumnName("GroupId").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.FloorId).IsRequired(true).HasColumnType("int").HasColumnName("FloorId").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Id).IsRequired(true).HasColumnType("int").HasColumnName("Id").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Description).HasMaxLength(50).HasColumnType("nvarchar(50)").HasColumnName("Description").ValueGeneratedNever();
            builder.Property(x => x.DoorSrc).IsRequired(true).HasColumnType("int").HasColumnName("DoorSrc").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DoorId).IsRequired(true).HasColumnType("int").HasColumnName("DoorId").ValueGeneratedNever().HasPrecision(10, 0);
            // With no IsRequired call, DoorKey's nullability follows its CLR type, and unlike
            // UniqueKey it has no database default.
            builder.Property(x => x.DoorKey).HasColumnType("uniqueidentifier").HasColumnName("DoorKey").ValueGeneratedNever();
            builder.Property(x => x.OpenTime).IsRequired(true).HasColumnType("int").HasColumnName("OpenTime").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.HostMacro).IsRequired(true).HasColumnType("int").HasColumnName("HostMacro").ValueGeneratedNever().HasPrecision(10, 0);
            // ValueGeneratedNever is kept, so EF sends the property's own value on insert, which
            // is 0 when it is unset; the SQL default applies only to inserts that omit the column.
            builder.Property(x => x.Shared).IsRequired(true).HasColumnType("int").HasColumnName("Shared").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property(x => x.UniqueKey).IsRequired(true).HasColumnType("uniqueidentifier").HasColumnName("UniqueKey").ValueGeneratedOnAdd().HasDefaultValueSql("newid()");

            // Id alone need not be unique: (1, 2, 5) and (1, 3, 5) are separate rows.
            builder.HasKey(new string[]{"GroupId", "FloorId", "Id"});
        }
    }
}
