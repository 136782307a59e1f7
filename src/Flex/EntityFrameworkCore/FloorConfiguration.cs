/*
 * Maps Floor onto dbo.Floor, identifying each floor by site, SSP and floor number, and ties it to
 * a required Controller through the Site and SSP pair. Because that pair is both part of the key
 * and the foreign key, a floor cannot move to another controller without changing its identity.
 */
using Flex.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class FloorConfiguration : IEntityTypeConfiguration<Floor>
    {
        public void Configure(EntityTypeBuilder<Floor> builder)
        {
            builder.ToTable("Floor", "dbo");

            // The SQL defaults, 1 for Site and 0 for SSP, apply only to inserts made outside EF,
            // since ValueGeneratedNever makes EF always send the entity's own values.
            builder.Property(x => x.Site)
                .HasColumnName("Site")
                .HasColumnType("int")
                .IsRequired()
                .HasDefaultValueSql("1")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.SSP)
                .HasColumnName("SSP")
                .HasColumnType("int")
                .IsRequired()
                .HasDefaultValueSql("0")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            // C# does not allow a member to share its enclosing type's name, so the property is
            // Floor1 and is mapped back to the column Floor.
            builder.Property(x => x.Floor1)
                .HasColumnName("Floor")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.Name)
                .HasColumnName("Name")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.Description)
                .HasColumnName("Description")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.RightsMask)
                .HasColumnName("RightsMask")
                .HasColumnType("int")
                .HasDefaultValueSql("0")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.UniqueKey)
                .HasColumnName("UniqueKey")
                .HasColumnType("uniqueidentifier")
                .IsRequired()
                .ValueGeneratedOnAdd()
                .HasDefaultValueSql("newid()");

            // The composite key orders Site, SSP, Floor1, so a floor number must be unique only
            // within one site and SSP.
            builder.HasKey(x => new {
                x.Site
                ,x.SSP
                ,x.Floor1
            });

            // The foreign key (Site, SSP) must match the Controller's principal key in order and
            // types. No OnDelete is set, so EF Core's convention for a required relationship
            // applies, and deleting a controller cascades to its floors.
            builder.HasOne(x => x.Controller)
                .WithMany(op => op.Floors)
                .HasForeignKey(x => new {
                    x.Site
                    ,x.SSP
                })
                .IsRequired();
        }
    }
}
