/*
 * Maps each profile-to-route assignment row, keyed by a database-generated int, to a required
 * profile and an optional route definition.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DRARAVANOperatorRouteConfiguration : IEntityTypeConfiguration<DRARAVANOperatorRoute>
    {
        public void Configure(EntityTypeBuilder<DRARAVANOperatorRoute> builder)
        {
            builder.ToTable("DRARAVANOperatorRoutes", "dbo");
            // Under the SQL Server provider's conventions, an int key generated on add becomes an
            // identity column, so the database assigns it.
            builder.Property(x => x.UniqueKey)
                .HasColumnName("UniqueKey")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedOnAdd()
                .HasPrecision(10, 0);
            builder.Property(x => x.OperatorProfileName)
                .HasColumnName("OperatorProfileName")
                .HasColumnType("varchar(50)")
                .IsRequired()
                .ValueGeneratedNever()
                .HasMaxLength(50);
            builder.Property(x => x.RouteID)
                .HasColumnName("RouteID")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.HasKey(x => x.UniqueKey);
            // Mirrors the required DRARAVANOperatorRoutes link in the profile configuration.
            builder.HasOne(x => x.DRARAVANOperatorProfile).WithMany(op => op.DRARAVANOperatorRoutes).HasForeignKey(x => x.OperatorProfileName).IsRequired();
            // This targets the route definition's RouteID alternate key rather than its primary
            // key. RouteID is not required, so an assignment may have no route.
            builder.HasOne(x => x.RouteDefinition).WithMany(op => op.DRARAVANOperatorRoutes).HasPrincipalKey(x => x.RouteID).HasForeignKey(x => x.RouteID).IsRequired(false);
        }
    }
}
