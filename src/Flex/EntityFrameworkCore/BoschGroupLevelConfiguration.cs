/*
 * Maps BoschGroupLevel to the dbo table Bosch.GroupLevel, a list of named groups keyed by a
 * database-assigned number.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class BoschGroupLevelConfiguration : IEntityTypeConfiguration<BoschGroupLevel>
    {
        public void Configure(EntityTypeBuilder<BoschGroupLevel> builder)
        {
            builder.ToTable("Bosch.GroupLevel", "dbo");
            // GroupID is generated by the database on insert, while GroupName is required and
            // limited to 255 characters.
            builder.Property(x => x.GroupID).HasColumnName("GroupID").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedOnAdd();
            builder.Property(x => x.GroupName).HasColumnName("GroupName").HasColumnType("nvarchar(255)").HasMaxLength(255).IsRequired().ValueGeneratedNever();

            // PK
            builder.HasKey(nameof(BoschGroupLevel.GroupID));
        }
    }
}
