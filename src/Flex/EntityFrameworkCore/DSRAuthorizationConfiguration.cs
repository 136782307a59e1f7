/*
 * Maps DSRAuthorization onto its dbo table with EF Core, with a single generated integer key,
 * required type, schedule and status integers, optional text fields, and audit dates and users.
 * The database supplies ID and UniqueKey on insert, and the entity supplies every other value,
 * dates included.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DSRAuthorizationConfiguration : IEntityTypeConfiguration<DSRAuthorization>
    {
        public void Configure(EntityTypeBuilder<DSRAuthorization> builder)
        {
             builder.ToTable("DSR.Authorizations","dbo");

            // ValueGeneratedOnAdd on this int key makes SQL Server generate it as an identity
            // value; a new entity keeps 0 until SaveChanges reads the generated ID back.
            builder.Property(x => x.ID)
                   .HasColumnType("int")
                   .HasColumnName("ID")
                   .HasPrecision(10,0)
                   .ValueGeneratedOnAdd()
                   .IsRequired();

            builder.Property(x => x.DSRUniqueKey)
                   .HasColumnType("varchar(255)")
                   .HasColumnName("DSRUniqueKey")
                   .HasMaxLength(255)
                   .ValueGeneratedNever()
                   .IsRequired();

            // The default of 0 exists only in the database, because with ValueGeneratedNever EF
            // always writes the entity's value, so the default applies just to rows inserted
            // without this column.
            builder.Property(x => x.AuthorizationType)
                   .HasDefaultValueSql("0")
                   .HasColumnType("int")
                   .HasColumnName("AuthorizationType")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            builder.Property(x => x.ScheduleID)
                   .HasColumnType("int")
                   .HasColumnName("ScheduleID")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            builder.Property(x => x.Status)
                   .HasColumnType("int")
                   .HasColumnName("Status")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            // Description is not marked required, so the column may hold NULL, up to 255
            // characters.
            builder.Property(x => x.Description)
                   .HasColumnType("varchar(255)")
                   .HasColumnName("Description")
                   .HasMaxLength(255)
                   .ValueGeneratedNever();

            // getdate() is likewise only a column default, so the entity must set CreateDate and
            // LastChange itself, since EF includes both in every INSERT.
            builder.Property(x => x.CreateDate)
                   .HasDefaultValueSql("getdate()")
                   .HasColumnType("datetime")
                   .HasColumnName("CreateDate")
                   .ValueGeneratedNever()
                   .IsRequired();

            builder.Property(x => x.CreateUser)
                   .HasColumnType("varchar(30)")
                   .HasColumnName("CreateUser")
                   .HasMaxLength(30)
                   .ValueGeneratedNever();

            builder.Property(x => x.LastChange)
                   .HasDefaultValueSql("getdate()")
                   .HasColumnType("datetime")
                   .HasColumnName("LastChange")
                   .ValueGeneratedNever()
                   .IsRequired();

            builder.Property(x => x.LastChangeUser)
                   .HasColumnType("varchar(30)")
                   .HasColumnName("LastChangeUser")
                   .HasMaxLength(30)
                   .ValueGeneratedNever();

            builder.Property(x => x.UniqueKey)
                   .HasDefaultValueSql("newid()")
                   .HasColumnType("uniqueidentifier")
                   .HasColumnName("UniqueKey")
                   .ValueGeneratedOnAdd()
                   .IsRequired();

            // Single-column key on ID, whereas the door and user tables pair AuthorizationID with
            // a second column.
            builder.HasKey(new string[] { "ID" });
        }
    }
}
