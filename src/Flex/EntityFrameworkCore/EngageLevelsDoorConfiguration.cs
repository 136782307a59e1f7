/*
 * Maps EngageLevelsDoor onto the dbo table named Engage.Levels.Doors. Each row pairs a LevelKey
 * with a door's 37-character reference and a time zone number, keyed by a generated UniqueKey.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class EngageLevelsDoorConfiguration : IEntityTypeConfiguration<EngageLevelsDoor>
{
    public void Configure(EntityTypeBuilder<EngageLevelsDoor> builder)
    {
        builder.ToTable("Engage.Levels.Doors", schema: "dbo");

        builder.Property(x => x.UniqueKey)
            .HasColumnType("int")
            .HasColumnName("UniqueKey")
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasPrecision(10, 0);

        // LevelKey is a plain required int. No relationship is configured here, so EF checks no
        // match against any level row.
        builder.Property(x => x.LevelKey)
            .HasColumnType("int")
            .HasColumnName("LevelKey")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.DoorReference)
            .HasColumnType("varchar(37)")
            .HasColumnName("DoorReference")
            .IsRequired()
            .ValueGeneratedNever()
            .HasMaxLength(37);

        // This TimeZoneId is an int, unlike the varchar(50) TimeZoneId in the gateway mapping.
        builder.Property(x => x.TimeZoneId)
            .HasColumnType("int")
            .HasColumnName("TimeZoneId")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.HasKey("UniqueKey");
    }
}
