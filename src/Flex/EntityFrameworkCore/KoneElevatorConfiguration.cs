/*
 * Maps elevator rows keyed by group and Id, with an optional description of up to 50 characters;
 * both key parts are supplied by the application.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class KoneElevatorConfiguration : IEntityTypeConfiguration<KoneElevator>
    {
        public void Configure(EntityTypeBuilder<KoneElevator> builder)
        {
            builder.ToTable("Kone.Elevators", "dbo");
            builder.Property(x => x.GroupId).IsRequired(true).HasColumnType("int").HasColumnName("GroupId").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Id).IsRequired(true).HasColumnType("int").HasColumnName("Id").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Description).HasMaxLength(50).HasColumnType("nvarchar(50)").HasColumnName("Description").ValueGeneratedNever();

            // The same elevator Id may appear in several groups, but only once within each group.
            builder.HasKey(new string[]{"GroupId", "Id"});
        }
    }
}
