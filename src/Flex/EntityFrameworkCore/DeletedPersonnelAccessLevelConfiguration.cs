/*
 * Maps DeletedPersonnelAccessLevel onto dbo.DeletedPersonnelAccessLevels in EF Core, giving each
 * property its SQL Server type and name, with a composite key of ID and DateDeleted. No column is
 * marked as database-generated, so the application supplies every value, ID included.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DeletedPersonnelAccessLevelConfiguration : IEntityTypeConfiguration<DeletedPersonnelAccessLevel>
    {

        public void Configure(EntityTypeBuilder<DeletedPersonnelAccessLevel> builder)
        {
            builder.ToTable("DeletedPersonnelAccessLevels","dbo");
            builder.Property(x => x.ID).HasColumnType("int").HasColumnName("ID").IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DateDeleted).HasColumnType("smalldatetime").HasColumnName("DateDeleted").IsRequired(true).ValueGeneratedNever();
            builder.Property(x => x.TenantID).HasColumnType("int").HasColumnName("TenantID").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.KeycardID).HasColumnType("int").HasColumnName("KeycardID").IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0);
            // Site, SSP and PrecisionAccess carry SQL defaults, but ValueGeneratedNever overrides
            // the generation those defaults would otherwise imply. EF therefore writes the
            // entity's own value on insert, and the defaults fill only rows inserted without these
            // columns.
            builder.Property(x => x.Site).HasDefaultValueSql("1").HasColumnType("int").HasColumnName("Site").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.SSP).HasDefaultValueSql("0").HasColumnType("int").HasColumnName("SSP").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.AccessLevel).HasColumnType("int").HasColumnName("AccessLevel").IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.PrecisionAccess).HasDefaultValueSql("0").HasColumnType("bit").HasColumnName("PrecisionAccess").IsRequired(true).ValueGeneratedNever();
            // DateDeleted is smalldatetime, which keeps whole minutes, so this key separates rows
            // for one ID only when their deletion times differ after rounding to the minute.
            builder.HasKey(new string[] {"ID","DateDeleted"});
        }
    }
}
