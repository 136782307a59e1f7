/*
 * Maps the profile entity to its table, with the profile name itself as the primary key, and links
 * each profile to its operators, tenants, routes, route assignments and a report-sharing record.
 * Several of these links are also mapped from the other entity's side, and both sides must name
 * the same foreign key and the same requiredness.
 */
using Flex.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DRARAVANOperatorProfileConfiguration : IEntityTypeConfiguration<DRARAVANOperatorProfile>
    {
        public void Configure(EntityTypeBuilder<DRARAVANOperatorProfile> builder)
        {
            builder.ToTable("DRARAVANOperatorProfiles", "dbo");
            builder.Property(x => x.OperatorProfileName)
                .HasColumnName("OperatorProfileName")
                .HasColumnType("varchar(50)")
                .IsRequired()
                .ValueGeneratedNever()
                .HasMaxLength(50);
            // A required binary column of up to 1000 bytes, stored as given.
            builder.Property(x => x.OperatorRights)
                .HasColumnName("OperatorRights")
                .HasColumnType("varbinary(1000)")
                .IsRequired()
                .ValueGeneratedNever()
                .HasMaxLength(1000);
            builder.Property(x => x.OperatorAdminLevel)
                .HasColumnName("OperatorAdminLevel")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);
            builder.Property(x => x.OperatorSpare1)
                .HasColumnName("OperatorSpare1")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);
            builder.Property(x => x.OperatorSpare2)
                .HasColumnName("OperatorSpare2")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);
            builder.Property(x => x.OperatorLevel)
                .HasColumnName("OperatorLevel")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);
            builder.Property(x => x.OperatorHomePage)
                .HasColumnName("OperatorHomePage")
                .HasColumnType("varchar(1024)")
                .ValueGeneratedNever()
                .HasMaxLength(1024);
            builder.Property(x => x.OperatorHTMLView)
                .HasColumnName("OperatorHTMLView")
                .HasColumnType("varchar(1024)")
                .ValueGeneratedNever()
                .HasMaxLength(1024);
            builder.Property(x => x.ADPath)
                .HasColumnName("ADPath")
                .HasColumnType("varchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);
            builder.Property(x => x.LastChangedBy)
                .HasColumnName("LastChangedBy")
                .HasColumnType("varchar(50)")
                .ValueGeneratedNever()
                .HasMaxLength(50);

            // A string primary key means every referencing varchar(50) column must hold the exact
            // name. EF Core does not let a tracked entity's key change, so a renamed profile needs
            // a new row, with its operators, tenants and routes repointed to it.
            builder.HasKey(x => x.OperatorProfileName);
            builder.HasMany(x => x.Operators).WithOne(op => op.Profile).HasForeignKey(x => x.OperatorProfileName).IsRequired(false);
            // Tenants must reference a profile. As a required link with no OnDelete, this
            // cascades, so deleting a profile deletes its tenants, and the same holds for
            // DRARAVANOperatorRoutes below.
            builder.HasMany(x => x.Tenants).WithOne(op => op.Profiles).HasForeignKey(x => x.OperatorProfileName).IsRequired();
            // Here the profile is the dependent side. Its own key column doubles as a required
            // foreign key to the ReportsSharing alternate key OperatorProfile, so a profile saves
            // only when a report-sharing row with the same name exists.
            builder.HasOne(x => x.ReportsSharing).WithMany(op => op.OperatorProfiles).HasPrincipalKey(x => x.OperatorProfile).HasForeignKey(x => x.OperatorProfileName).IsRequired();
            // Routes and DRARAVANOperatorRoutes both key on OperatorProfileName. The first is optional
            // and the second required, and the route side maps the second relationship to match.
            builder.HasMany(x => x.Routes).WithOne(op => op.OperatorProfile).HasForeignKey(x => x.OperatorProfileName).IsRequired(false);
            builder.HasMany(x => x.DRARAVANOperatorRoutes).WithOne(op => op.DRARAVANOperatorProfile).HasForeignKey(x => x.OperatorProfileName).IsRequired();
        }
    }
}
