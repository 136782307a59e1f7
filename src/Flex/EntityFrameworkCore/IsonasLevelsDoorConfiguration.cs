/*
 * Maps the rows that link levels to doors onto a dotted dbo table for Entity Framework Core. Each
 * row holds a generated UniqueKey key and four required int values that the application supplies.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class IsonasLevelsDoorConfiguration : IEntityTypeConfiguration<IsonasLevelsDoor>
    {
        public void Configure(EntityTypeBuilder<IsonasLevelsDoor> builder)
        {
            builder.ToTable("Isonas.Levels.Doors", "dbo");

            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
            // LevelKey is mapped only as a plain int. No relationship or foreign key is declared
            // here, so EF Core does not tie it to a level row.
            builder.Property(x => x.LevelKey).HasColumnName("LevelKey").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DoorSite).HasColumnName("DoorSite").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DoorId).HasColumnName("DoorId").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.TimeZoneId).HasColumnName("TimeZoneId").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

            builder.HasKey(x => x.UniqueKey);
        }
    }
}
