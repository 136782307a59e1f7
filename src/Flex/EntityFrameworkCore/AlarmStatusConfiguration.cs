/*
 * Maps the AlarmStatus lookup onto dbo.AlarmStatus, keyed by the AlarmStatus column, which the
 * entity exposes as AlarmStatus1.
 */
using Flex.Model.DependencyInjection.Entities.Actions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class AlarmStatusConfiguration : IEntityTypeConfiguration<AlarmStatus>
    {
        public void Configure(EntityTypeBuilder<AlarmStatus> builder)
        {
            builder.ToTable("AlarmStatus", "dbo");

            // ValueGeneratedNever makes EF Core always send AlarmStatus1 on insert, so the SQL
            // default of 1 only applies to rows inserted outside it and callers assign each key.
            builder.Property(x => x.AlarmStatus1).HasColumnName("AlarmStatus").HasColumnType("int").HasDefaultValueSql("1").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);

            builder.HasKey(k => new { k.AlarmStatus1 });

        }
    }
}
