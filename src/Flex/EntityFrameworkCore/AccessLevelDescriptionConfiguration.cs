/*
 * Maps the AccessLevelDescription entity onto the dbo.AccessLevelDescriptions table for Entity
 * Framework Core, fixing column names, SQL types, the composite key and two relationships. Each
 * description hangs off a controller record through Site and SSP, and its AccessLevelID is the key
 * that group default access levels point at.
 */
using Flex.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;


namespace Flex.EntityFrameworkCore
{
    public class AccessLevelDescriptionConfiguration : IEntityTypeConfiguration<AccessLevelDescription>
    {
        public void Configure(EntityTypeBuilder<AccessLevelDescription> builder)
        {
            builder.ToTable("AccessLevelDescriptions", "dbo");

            // These int columns pair HasDefaultValueSql("0") with ValueGeneratedNever, so EF
            // always writes the entity's own value on insert; the zero default applies only to
            // rows inserted by other means.
            builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").IsRequired().HasDefaultValueSql("0")
                .ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.SSP).HasColumnName("SSP").HasColumnType("int").IsRequired().HasDefaultValueSql("0")
                .ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.SSPAccessLevel).HasColumnName("SSPAccessLevel").HasColumnType("int").IsRequired()
                .HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(255)")
                .ValueGeneratedNever().HasMaxLength(255);

            builder.Property(x => x.AccessLevelID).HasColumnName("AccessLevelID").HasColumnType("int").IsRequired().HasDefaultValueSql("0")
                .ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.AccessLevelType).HasColumnName("AccessLevelType").HasColumnType("int").IsRequired()
                .HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.RightsMask).HasColumnName("RightsMask").HasColumnType("int")
                .HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.Activation).HasColumnName("Activation").HasColumnType("datetime")
                .ValueGeneratedNever();

            builder.Property(x => x.Deactivation).HasColumnName("Deactivation")
                .HasColumnType("datetime").ValueGeneratedNever();

            builder.Property(x => x.PackedAddress).HasColumnName("PackedAddress")
                .HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.DNAUSN).HasColumnName("DNAUSN").HasColumnType("int").ValueGeneratedNever()
                .HasPrecision(10, 0);
            builder.Property(x => x.EscortCode).HasColumnName("EscortCode").HasColumnType("int").ValueGeneratedNever()
                .HasPrecision(10, 0);
            builder.Property(x => x.LevelStatus).HasColumnName("LevelStatus").HasColumnType("int").ValueGeneratedNever()
                .HasPrecision(10, 0);
            builder.Property(x => x.Escort).HasColumnName("Escort").HasColumnType("int").ValueGeneratedNever()
                .HasPrecision(10, 0);

            // UniqueKey is the column the database fills: with ValueGeneratedOnAdd, EF can leave
            // it out of the INSERT, let newid() supply it and read it back.
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier")
                .IsRequired().HasDefaultValueSql("newid()")
                .ValueGeneratedOnAdd();

            // Key and foreign-key properties are named by string, so renaming a property without
            // updating these strings fails when the model is built, not at compile time.
            builder.HasKey(new[] { "Site", "SSP", "SSPAccessLevel" });

            // Using AccessLevelID as the principal key makes it an alternate key, which must be
            // unique across the table: two rows with different Site values but AccessLevelID 5
            // would conflict.
            builder.HasMany(x => x.GroupDefaultAccessLevels)
                .WithOne(op => op.AccessLevelDescription)
                .HasPrincipalKey(new[] { "AccessLevelID" })
                .HasForeignKey(new[] { "AccessLevelID" })
                .IsRequired();

            // Site and SSP act both as leading primary-key columns and as the required foreign
            // key, so each description belongs to one controller record.
            builder.HasOne(x => x.ControllerRecord)
                .WithMany(op => op.AccessLevelDescriptions).HasForeignKey(new[] { "Site", "SSP" })
                .IsRequired();
        }
    }
}
