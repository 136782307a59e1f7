/*
 * Maps rows that attach floors to an Id, each row with front and rear int values; both key parts
 * and both values are required and come from the application.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class KoneFloorGroupFloorConfiguration : IEntityTypeConfiguration<KoneFloorGroupFloor>
    {
        public void Configure(EntityTypeBuilder<KoneFloorGroupFloor> builder)
        {
            builder.ToTable("Kone.FloorGroupFloors", "dbo");
            builder.Property(x => x.Id).IsRequired(true).HasColumnType("int").HasColumnName("Id").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.FloorId).IsRequired(true).HasColumnType("int").HasColumnName("FloorId").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.FrontTZ).IsRequired(true).HasColumnType("int").HasColumnName("FrontTZ").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.RearTZ).IsRequired(true).HasColumnType("int").HasColumnName("RearTZ").ValueGeneratedNever().HasPrecision(10, 0);

            // A FloorId may repeat under different Id values but only once per Id: (7, 3) and (8,
            // 3) can coexist, while a second (7, 3) fails on save.
            builder.HasKey(new string[]{"Id", "FloorId"});
        }
    }
}
