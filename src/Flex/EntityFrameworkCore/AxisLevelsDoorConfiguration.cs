/*
 * Maps AxisLevelsDoor to the dbo table named Axis.Levels.Doors, whose rows attach a door, and a
 * TimeScheduleId value, to an access level. All key values, including UniqueKey, come from the
 * application because every column is marked ValueGeneratedNever.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class AxisLevelsDoorConfiguration : IEntityTypeConfiguration<AxisLevelsDoor>
    {
        public void Configure(EntityTypeBuilder<AxisLevelsDoor> builder)
        {
            builder.ToTable("Axis.Levels.Doors", "dbo");
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedNever();

            builder.Property(x => x.LevelKey).HasColumnName("LevelKey").HasColumnType("uniqueidentifier").ValueGeneratedNever();
            builder.Property(x => x.DoorKey).HasColumnName("DoorKey").HasColumnType("uniqueidentifier").ValueGeneratedNever();
            // Unlike DoorKey and LevelKey, TimeScheduleId gets no navigation or foreign key in
            // this configuration; it is stored as a plain int.
            builder.Property(x => x.TimeScheduleId).HasColumnName("TimeScheduleId").HasColumnType("int").HasPrecision(10, 0).ValueGeneratedNever();

            // PK
            builder.HasKey(nameof(AxisLevelsDoor.UniqueKey));

            // Both relationships are optional, so a row can lack a door or a level. The door lists
            // its rows in AccessLevels and the level lists them in Doors.
            builder.HasOne(x => x.Door)
                .WithMany(op => op.AccessLevels)
                .HasForeignKey($"{nameof(AxisLevelsDoor.DoorKey)}")
                .IsRequired(false);

            builder.HasOne(x => x.AxisLevel)
                .WithMany(op => op.Doors)
                .HasForeignKey($"{nameof(AxisLevelsDoor.LevelKey)}")
                .IsRequired(false);
        }
    }
}
