/*
 * Maps interface settings to their dbo table and makes each setting the principal of three
 * one-to-many links: to card profiles, profiles and master groups, all through a dependent
 * property named InterfaceId. The key InterfaceID is never generated, so the caller chooses each
 * setting's id. The first two links repeat what the card-profile and profile configurations
 * declare from the dependent side.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;


namespace Flex.EntityFrameworkCore
{
    public class SchindlerSettingConfiguration : IEntityTypeConfiguration<SchindlerSetting>
    {
        public void Configure(EntityTypeBuilder<SchindlerSetting> builder)
        {
            builder.ToTable("Schindler.Settings", "dbo");

            builder.Property(x => x.InterfaceID).HasColumnType("int").HasColumnName("InterfaceID").IsRequired().ValueGeneratedNever().HasPrecision(10);
            builder.Property(x => x.IPAddress).HasColumnType("nvarchar(50)").HasColumnName("IPAddress").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.Port).HasColumnType("int").HasColumnName("Port").ValueGeneratedNever().HasPrecision(10);
            // ReportPort is required and has a database default of 6060, but EF always sends the
            // property's value, so that default only applies to rows inserted outside EF.
            builder.Property(x => x.ReportPort).HasDefaultValueSql("6060").HasColumnType("int").HasColumnName("ReportPort").IsRequired().ValueGeneratedNever().HasPrecision(10);
            builder.Property(x => x.DefaultMasterGroup).HasColumnType("int").HasColumnName("DefaultMasterGroup").ValueGeneratedNever().HasPrecision(10);
            builder.Property(x => x.RetrySeconds).HasColumnType("int").HasColumnName("RetrySeconds").ValueGeneratedNever().HasPrecision(10);
            builder.Property(x => x.MaxAckSeconds).HasColumnType("int").HasColumnName("MaxAckSeconds").ValueGeneratedNever().HasPrecision(10);
            builder.Property(x => x.ImAliveSeconds).HasColumnType("int").HasColumnName("ImAliveSeconds").ValueGeneratedNever().HasPrecision(10);

            builder.Property(x => x.Name).HasColumnType("nvarchar(100)").HasColumnName("Name").ValueGeneratedNever().HasMaxLength(100);


            builder.HasKey("InterfaceID");

            // The foreign key string names a property on the dependent type, spelled InterfaceId
            // there, unlike this key's InterfaceID; if no property has that name, EF creates a
            // shadow property. For required links like these, EF's default delete behavior is
            // cascade, so deleting a setting deletes its dependents in the model.
            builder.HasMany(x => x.SchindlerCardsProfiles)
                   .WithOne(op => op.SchindlerSetting)
                   .HasForeignKey("InterfaceId")
                   .IsRequired();

            builder.HasMany(x => x.SchindlerProfiles)
                   .WithOne(op => op.SchindlerSetting)
                   .HasForeignKey("InterfaceId")
                   .IsRequired();

            builder.HasMany(x => x.SchindlerMasterGroups)
                   .WithOne(op => op.SchindlerSetting)
                   .HasForeignKey("InterfaceId")
                   .IsRequired();
        }
    }
}
