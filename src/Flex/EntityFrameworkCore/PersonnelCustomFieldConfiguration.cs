/*
 * Maps PersonnelCustomField onto dbo.PersonnelCustomFields: free-text columns keyed by a
 * database-generated UniqueID and tied to a user only through the plain UserID column, since no
 * relationship is configured here.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// PersonnelCustomField Entity Configuration
    /// </summary>
    public class PersonnelCustomFieldConfiguration : IEntityTypeConfiguration<PersonnelCustomField>
    {
        /// <summary>
        /// Configures the PersonnelCustomField Entity
        /// </summary>
        /// <param name="builder"> Entity Type Builder</param>
        public void Configure(EntityTypeBuilder<PersonnelCustomField> builder)
        {
            builder.ToTable("PersonnelCustomFields", "dbo");
            builder.Property(x => x.UniqueID).HasColumnName("UniqueID").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
            builder.Property(x => x.UserID).HasColumnName("UserID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // All five text columns are non-Unicode varchar limited to 50 characters. Year is text
            // like the rest, so it compares and sorts as a string: for example, "998" sorts after
            // "2019".
            builder.Property(x => x.Decal).HasColumnName("Decal").HasColumnType("varchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.Make).HasColumnName("Make").HasColumnType("varchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.Model).HasColumnName("Model").HasColumnType("varchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.Year).HasColumnName("Year").HasColumnType("varchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.Plate).HasColumnName("Plate").HasColumnType("varchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.HasKey(x => new { x.UniqueID });
        }
    }
}
