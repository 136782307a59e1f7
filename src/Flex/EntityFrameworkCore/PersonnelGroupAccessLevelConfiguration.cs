/*
 * Maps PersonnelGroupAccessLevel onto dbo.PersonnelGroupAccessLevels, one row for each pairing of
 * a group with a keycard.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// PersonnelGroupAccessLevel Entity Configuration
    /// </summary>
    public class PersonnelGroupAccessLevelConfiguration : IEntityTypeConfiguration<PersonnelGroupAccessLevel>
    {
        /// <summary>
        /// Configures the PersonnelGroupAccessLevel Entity
        /// </summary>
        /// <param name="builder"> Entity Type Builder</param>
        public void Configure(EntityTypeBuilder<PersonnelGroupAccessLevel> builder)
        {
            builder.ToTable("PersonnelGroupAccessLevels", "dbo");
            // This fluent setting overrides the identity attribute on the entity, so callers must
            // supply GroupID themselves.
            builder.Property(x => x.GroupID).HasColumnName("GroupID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.KeyCardID).HasColumnName("KeyCardID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.LastDownload).HasColumnName("LastDownload").HasColumnType("datetime").ValueGeneratedNever();
            // DateAdded is store-generated on insert, so when it is left unset the database stamps
            // it with getdate() and EF reads the value back.
            builder.Property(x => x.DateAdded).HasColumnName("DateAdded").HasColumnType("datetime").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("getdate()");
            // GroupID and KeyCardID together form the key, so the same group cannot be added twice
            // for one keycard.
            builder.HasKey(x => new { x.GroupID, x.KeyCardID });
            builder.HasOne(x => x.Keycard).WithMany(op => op.GroupAccessLevels).HasForeignKey(d => d.KeyCardID).IsRequired();
        }
    }
}
