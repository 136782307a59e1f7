/*
 * Maps floor group rows: an int key supplied by the application, an optional name of up to 50
 * characters, a required DefaultTZ int and a GUID generated by newid().
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class KoneFloorGroupConfiguration : IEntityTypeConfiguration<KoneFloorGroup>
    {
        public void Configure(EntityTypeBuilder<KoneFloorGroup> builder)
        {
            builder.ToTable("Kone.FloorGroups", "dbo");
            builder.Property(x => x.Id).IsRequired(true).HasColumnType("int").HasColumnName("Id").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Name).HasMaxLength(50).HasColumnType("nvarchar(50)").HasColumnName("Name").ValueGeneratedNever();
            builder.Property(x => x.DefaultTZ).IsRequired(true).HasColumnType("int").HasColumnName("DefaultTZ").ValueGeneratedNever().HasPrecision(10, 0);
            // On insert, EF leaves UniqueKey out while it still holds its CLR default, so newid()
            // fills it, and EF then reads the generated value back into the entity.
            builder.Property(x => x.UniqueKey).IsRequired(true).HasColumnType("uniqueidentifier").HasColumnName("UniqueKey").ValueGeneratedOnAdd().HasDefaultValueSql("newid()");

            builder.HasKey(new string[]{"Id"});
        }
    }
}
