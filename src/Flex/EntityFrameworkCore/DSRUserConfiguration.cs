/*
 * Maps the DSRUser entity onto a table holding a key card's user link, two sets of credential
 * format, value and facility columns, activation dates and status, together with audit columns, a
 * database-generated GUID and a single-column key. EF Core reads these settings when the
 * configuration is applied to the model builder.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DSRUserConfiguration : IEntityTypeConfiguration<DSRUser>
    {
        public void Configure(EntityTypeBuilder<DSRUser> builder)
        {
            // The dot is part of the table name, so EF addresses it as [dbo].[DSR.Users] rather
            // than as a table in a DSR schema.
            builder.ToTable("DSR.Users", "dbo");

            // KeyCardID is the primary key and is never generated, so the caller must assign a
            // unique value before inserting.
            builder.Property(x => x.KeyCardID).HasColumnName("KeyCardID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.UserID).HasColumnName("UserID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DSRUniqueKey).HasColumnName("DSRUniqueKey").HasColumnType("varchar(255)").IsRequired().ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.CredentialFormat).HasColumnName("CredentialFormat").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.CredentialValue).HasColumnName("CredentialValue").HasColumnType("varchar(64)").IsRequired().ValueGeneratedNever().HasMaxLength(64);
            builder.Property(x => x.FacilityCode).HasColumnName("FacilityCode").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // A second credential set mirrors the first three columns; all six are required, so
            // both sets need values on every insert.
            builder.Property(x => x.CredFormat2).HasColumnName("CredFormat2").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.CredValue2).HasColumnName("CredValue2").HasColumnType("varchar(64)").IsRequired().ValueGeneratedNever().HasMaxLength(64);
            builder.Property(x => x.FacCode2).HasColumnName("FacCode2").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // Neither date is marked required, so whether these columns accept NULL follows the
            // nullability of the entity's property types.
            builder.Property(x => x.ActivateDate).HasColumnName("ActivateDate").HasColumnType("datetime").ValueGeneratedNever();
            builder.Property(x => x.DeActivateDate).HasColumnName("DeActivateDate").HasColumnType("datetime").ValueGeneratedNever();
            // The default of 0 lives only in the table definition: with ValueGeneratedNever, EF
            // sends the entity's Status value on every insert.
            builder.Property(x => x.Status).HasColumnName("Status").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql("getdate()");
            builder.Property(x => x.CreateUser).HasColumnName("CreateUser").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
            builder.Property(x => x.LastChange).HasColumnName("LastChange").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql("getdate()");
            builder.Property(x => x.LastChangeUser).HasColumnName("LastChangeUser").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
            // Left at its CLR default, UniqueKey is omitted from the INSERT and the newid() value
            // is read back into the entity.
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");
            
            // Only KeyCardID identifies a row; UserID is an ordinary column and is not declared
            // unique here.
            builder.HasKey(new[] {
                "KeyCardID"
            });
        }
    }
}
