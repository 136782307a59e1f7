/*
 * Maps the level entity onto the dotted dbo table for Entity Framework Core. The table has a
 * database-generated UniqueKey as its key and a separate ID that the application supplies.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class IsonasLevelConfiguration : IEntityTypeConfiguration<IsonasLevel>
    {
        public void Configure(EntityTypeBuilder<IsonasLevel> builder)
        {
            builder.ToTable("Isonas.Levels", "dbo");

            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
            builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // Without IsRequired the column may be null. HasMaxLength(50) keeps EF Core's
            // parameter sizes in step with nvarchar(50).
            builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.DefaultTimeZone).HasColumnName("DefaultTimeZone").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // These two datetime columns have no IsRequired call, so their nullability follows the
            // CLR type of each property.
            builder.Property(x => x.ValidFrom).HasColumnName("ValidFrom").HasColumnType("datetime").ValueGeneratedNever();
            builder.Property(x => x.ValidTo).HasColumnName("ValidTo").HasColumnType("datetime").ValueGeneratedNever();

            builder.HasKey(x => x.UniqueKey);
        }
    }
}
