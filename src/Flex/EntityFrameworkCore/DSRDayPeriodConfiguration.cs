/*
 * Maps DSRDayPeriod onto the dbo table "DSR.DayPeriod" in the same shape as the day-exception
 * mapping, with a WeekDays int where that mapping has Year, Month and Day. ID and UniqueKey come
 * from the database on insert; every other column is written from the entity.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DSRDayPeriodConfiguration : IEntityTypeConfiguration<DSRDayPeriod>
    {
        public void Configure(EntityTypeBuilder<DSRDayPeriod> builder)
        {
            builder.ToTable("DSR.DayPeriod", "dbo");

            builder.Property(x => x.ID)
                .HasColumnName("ID")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedOnAdd();

            builder.Property(x => x.Description)
                .HasColumnName("Description")
                .HasColumnType("varchar(255)")
                .HasMaxLength(255)
                .ValueGeneratedNever();

            builder.Property(x => x.DSRUniqueKey)
                .HasColumnName("DSRUniqueKey")
                .HasColumnType("varchar(255)")
                .HasMaxLength(255)
                .ValueGeneratedNever();

            // WeekDays is a required plain int. The mapping imposes no range or format on it, so
            // whatever the entity holds is stored unchanged.
            builder.Property(x => x.WeekDays)
                .HasColumnName("WeekDays")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.Status)
                .HasColumnName("Status")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            // CreateDate must be set on the entity before saving, because EF writes its value on
            // insert rather than letting getdate() fill it.
            builder.Property(x => x.CreateDate)
                .HasColumnName("CreateDate")
                .HasColumnType("datetime")
                .HasDefaultValueSql("getdate()")
                .IsRequired()
                .ValueGeneratedNever();

            // The varchar(30) limit is declared both as the column type and as the max length, so
            // any change to one must be matched in the other.
            builder.Property(x => x.CreateUser)
                .HasColumnName("CreateUser")
                .HasColumnType("varchar(30)")
                .HasMaxLength(30)
                .ValueGeneratedNever();

            builder.Property(x => x.LastChange)
                .HasColumnName("LastChange")
                .HasColumnType("datetime")
                .HasDefaultValueSql("getdate()")
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.LastChangeUser)
                .HasColumnName("LastChangeUser")
                .HasColumnType("varchar(30)")
                .HasMaxLength(30)
                .ValueGeneratedNever();

            builder.Property(x => x.UniqueKey)
                .HasColumnName("UniqueKey")
                .HasColumnType("uniqueidentifier")
                .HasDefaultValueSql("newid()")
                .IsRequired()
                .ValueGeneratedOnAdd();

            // ID is the only key and is generated on insert. Until SaveChanges runs, EF tells
            // unsaved periods with unset IDs apart by temporary key values.
            builder.HasKey("ID");
        }
    }
}
