/*
 * Maps a table whose rows are identified by five int columns together, with front and rear int
 * values kept outside the key. Every column is required and supplied by the application, and none
 * is generated by the database.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class KoneDopFloorConfiguration : IEntityTypeConfiguration<KoneDopFloor>
    {
        public void Configure(EntityTypeBuilder<KoneDopFloor> builder)
        {
            builder.ToTable("Kone.DopFloors", "dbo");
            builder.Property(x => x.GroupId).IsRequired(true).HasColumnType("int").HasColumnName("GroupId").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.FloorId).IsRequired(true).HasColumnType("int").HasColumnName("FloorId").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DopId).IsRequired(true).HasColumnType("int").HasColumnName("DopId").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DestFloorId).IsRequired(true).HasColumnType("int").HasColumnName("DestFloorId").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.State).IsRequired(true).HasColumnType("int").HasColumnName("State").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.FrontTz).IsRequired(true).HasColumnType("int").HasColumnName("FrontTz").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.RearTz).IsRequired(true).HasColumnType("int").HasColumnName("RearTz").ValueGeneratedNever().HasPrecision(10, 0);

            // Because State is in the key, (1, 2, 3, 4, 0) and (1, 2, 3, 4, 1) are separate rows,
            // each with its own FrontTz and RearTz. Changing any key part means deleting and
            // re-adding the row, since EF Core rejects changes to a tracked entity's key.
            builder.HasKey(new string[]{"GroupId", "FloorId", "DopId", "DestFloorId", "State"});
        }
    }
}
