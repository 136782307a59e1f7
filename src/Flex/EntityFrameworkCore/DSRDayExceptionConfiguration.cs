/*
 * Maps DSRDayException onto the table named "DSR.DayException" in schema dbo, giving each property
 * its column name, SQL type and required flag, with ID as the primary key. The database fills ID
 * and UniqueKey on insert. Every other column, including the dated ones with SQL defaults, is
 * written from the entity's own values.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DSRDayExceptionConfiguration : IEntityTypeConfiguration<DSRDayException>
    {
        public void Configure(EntityTypeBuilder<DSRDayException> builder)
        {
            // The dot is part of the table name, not a schema separator. The schema comes from the
            // second argument, so SQL addresses the table as dbo.[DSR.DayException].
            builder.ToTable("DSR.DayException", "dbo");

            // ValueGeneratedOnAdd lets the database assign ID on insert when the entity leaves it
            // unset, and EF then reads the new value back into the entity.
            builder.Property(x => x.ID)
                .HasColumnName("ID")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedOnAdd();

            // HasMaxLength repeats the length already in the column type, so the two numbers must
            // change together.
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

            builder.Property(x => x.Status)
                .HasColumnName("Status")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.Year)
                .HasColumnName("Year")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.Month)
                .HasColumnName("Month")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.Day)
                .HasColumnName("Day")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            // ValueGeneratedNever overrides what EF would infer from HasDefaultValueSql. EF
            // therefore always writes the entity's CreateDate on insert, and getdate() applies
            // only to inserts that omit the column.
            builder.Property(x => x.CreateDate)
                .HasColumnName("CreateDate")
                .HasColumnType("datetime")
                .HasDefaultValueSql("getdate()")
                .IsRequired()
                .ValueGeneratedNever();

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

            // The key is named by a string, so renaming the ID property means editing this string
            // too, or model building fails.
            builder.HasKey("ID");
        }
    }
}
