/*
 * Maps DSRDayExceptionGroup onto the dbo table "DSR.DayExceptionGroup" with the same column
 * conventions as the day-exception mapping, minus Year, Month and Day. Only ID and UniqueKey come
 * from the database.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DSRDayExceptionGroupConfiguration : IEntityTypeConfiguration<DSRDayExceptionGroup>
    {
        public void Configure(EntityTypeBuilder<DSRDayExceptionGroup> builder)
        {
            builder.ToTable("DSR.DayExceptionGroup", "dbo");

            // The group's ID exists only after the row is saved. Any row that stores it as an int,
            // such as DayExceptionGroupID in the link mapping, must copy it after SaveChanges.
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

            builder.Property(x => x.Status)
                .HasColumnName("Status")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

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

            // LastChange is written as the entity holds it on every insert and update. SQL
            // defaults act only on insert, so getdate() never refreshes it on update.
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

            // When UniqueKey is left unset, the INSERT omits it so that newid() supplies the
            // value, and EF copies the result back after saving.
            builder.Property(x => x.UniqueKey)
                .HasColumnName("UniqueKey")
                .HasColumnType("uniqueidentifier")
                .HasDefaultValueSql("newid()")
                .IsRequired()
                .ValueGeneratedOnAdd();

            builder.HasKey("ID");
        }
    }
}
