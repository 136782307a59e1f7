/*
 * Maps PersonnelAccessLevel onto the dbo.PersonnelAccessLevels table, giving each property its
 * column name, SQL type, nullability, default and generation rule. EF Core applies it through the
 * EntityTypeConfiguration attribute on the entity, and these fluent settings take precedence over
 * the attributes there, including the single-column key.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// PersonnelAccessLevel Entity Configuration
    /// </summary>
    public class PersonnelAccessLevelConfiguration : IEntityTypeConfiguration<PersonnelAccessLevel>
    {
        /// <summary>
        /// Configures the PersonnelAccessLevel Entity
        /// </summary>
        /// <param name="builder"> Entity Type Builder</param>
        public void Configure(EntityTypeBuilder<PersonnelAccessLevel> builder)
        {
            builder.ToTable("PersonnelAccessLevels", "dbo");
            // ID is filled by the database on insert, yet it is only one part of the key declared
            // below.
            builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
            builder.Property(x => x.KeycardID).HasColumnName("KeycardID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").IsRequired().ValueGeneratedNever().HasDefaultValueSql("1").HasPrecision(10, 0);
            builder.Property(x => x.SSP).HasColumnName("SSP").HasColumnType("int").IsRequired().ValueGeneratedNever().HasDefaultValueSql("0").HasPrecision(10, 0);
            builder.Property(x => x.AccessLevel).HasColumnName("AccessLevel").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.TenantID).HasColumnName("TenantID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.PrecisionAccess).HasColumnName("PrecisionAccess").HasColumnType("bit").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.TempUpgrade).HasColumnName("TempUpgrade").HasColumnType("bit").ValueGeneratedNever().HasDefaultValueSql("0");
            // smalldatetime keeps only whole minutes, so any seconds in UpgDate are lost when
            // saved.
            builder.Property(x => x.UpgDate).HasColumnName("UpgDate").HasColumnType("smalldatetime").ValueGeneratedNever();
            builder.Property(x => x.UpgDuration).HasColumnName("UpgDuration").HasColumnType("int").ValueGeneratedNever().HasDefaultValueSql("0").HasPrecision(10, 0);
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");
            // Five columns together identify a row, and EF will not change key values on a tracked
            // entity, so moving a keycard to another AccessLevel means removing the row and adding
            // a new one.
            builder.HasKey(x => new { x.ID, x.KeycardID, x.Site, x.SSP, x.AccessLevel });
            // Links each row to its Keycard through KeycardID, with Keycard.AccessLevels as the
            // inverse collection.
            builder.HasOne(x => x.Keycard).WithMany(op => op.AccessLevels).HasForeignKey(d => d.KeycardID).IsRequired();
        }
    }
}
