/*
 * Maps DSRAlarmConfig onto its dbo table with EF Core, holding three required integer settings per
 * access point and alarm; the application supplies every integer column, while the database
 * supplies UniqueKey.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DSRAlarmConfigConfiguration : IEntityTypeConfiguration<DSRAlarmConfig>
    {
        public void Configure(EntityTypeBuilder<DSRAlarmConfig> builder)
        {
             builder.ToTable("DSR.AlarmConfig","dbo");

            // With ValueGeneratedNever, EF sends whatever the entity holds, so a key left at 0 is
            // inserted as 0 rather than generated.
            builder.Property(x => x.AccessPointID)
                   .HasColumnType("int")
                   .HasColumnName("AccessPointID")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            builder.Property(x => x.AlarmID)
                   .HasColumnType("int")
                   .HasColumnName("AlarmID")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            // Secured, Passage and RXHeld are required ints with no database default, so each
            // insert writes the entity's current value for all three.
            builder.Property(x => x.Secured)
                   .HasColumnType("int")
                   .HasColumnName("Secured")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            builder.Property(x => x.Passage)
                   .HasColumnType("int")
                   .HasColumnName("Passage")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            builder.Property(x => x.RXHeld)
                   .HasColumnType("int")
                   .HasColumnName("RXHeld")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            builder.Property(x => x.UniqueKey)
                   .HasDefaultValueSql("newid()")
                   .HasColumnType("uniqueidentifier")
                   .HasColumnName("UniqueKey")
                   .ValueGeneratedOnAdd()
                   .IsRequired();

            // Key of AccessPointID then AlarmID means each alarm has at most one configuration row
            // per access point.
            builder.HasKey(new string[] { "AccessPointID", "AlarmID" });
        }
    }
}
