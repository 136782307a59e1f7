/*
 * Maps the DSRTimeScheduleExceptionGroup entity onto a table that pairs a schedule with a day
 * exception group, giving EF Core its column types, defaults and composite key once this
 * configuration is applied to the model builder.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DSRTimeScheduleExceptionGroupConfiguration : IEntityTypeConfiguration<DSRTimeScheduleExceptionGroup>
    {
        public void Configure(EntityTypeBuilder<DSRTimeScheduleExceptionGroup> builder)
        {
            builder.ToTable("DSR.TimeScheduleExceptionGroups", "dbo");

            builder.Property(x => x.ScheduleID).HasColumnName("ScheduleID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DayExceptionGroupID).HasColumnName("DayExceptionGroupID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // With ValueGeneratedNever, EF always writes the entity's own CreateDate on insert, so
            // getdate() only fills rows inserted without this column; LastChange behaves the same.
            builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql("getdate()");
            builder.Property(x => x.CreateUser).HasColumnName("CreateUser").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
            builder.Property(x => x.LastChange).HasColumnName("LastChange").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql("getdate()");
            builder.Property(x => x.LastChangeUser).HasColumnName("LastChangeUser").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
            // UniqueKey is the only store-generated column here: left at its CLR default, EF omits
            // it from the INSERT and reads back the newid() value.
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");
            
            // The composite key makes each ScheduleID and DayExceptionGroupID pair unique, and
            // neither part is generated, so both must be set before saving.
            builder.HasKey(new[] {
                "ScheduleID",
                "DayExceptionGroupID"
            });
        }
    }
}
