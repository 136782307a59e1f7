/*
 * Maps DSRAuthorizationUser onto its dbo table with EF Core, with one row per authorization and
 * key card that carries a status, audit dates and a server-generated GUID.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DSRAuthorizationUserConfiguration : IEntityTypeConfiguration<DSRAuthorizationUser>
    {
        public void Configure(EntityTypeBuilder<DSRAuthorizationUser> builder)
        {
             builder.ToTable("DSR.AuthorizationUsers","dbo");

            builder.Property(x => x.AuthorizationID)
                   .HasColumnType("int")
                   .HasColumnName("AuthorizationID")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            builder.Property(x => x.KeyCardID)
                   .HasColumnType("int")
                   .HasColumnName("KeyCardID")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            // Status has a database default of 0, but EF still sends the entity's value because
            // generation is turned off, so the default covers only inserts that omit the column.
            builder.Property(x => x.Status)
                   .HasDefaultValueSql("0")
                   .HasColumnType("int")
                   .HasColumnName("Status")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            builder.Property(x => x.CreateDate)
                   .HasDefaultValueSql("getdate()")
                   .HasColumnType("datetime")
                   .HasColumnName("CreateDate")
                   .ValueGeneratedNever()
                   .IsRequired();

            builder.Property(x => x.LastChange)
                   .HasDefaultValueSql("getdate()")
                   .HasColumnType("datetime")
                   .HasColumnName("LastChange")
                   .ValueGeneratedNever()
                   .IsRequired();

            // UniqueKey is not part of the key; EF omits it from inserts while it holds its CLR
            // default, so newid() supplies it, and EF then reads it back.
            builder.Property(x => x.UniqueKey)
                   .HasDefaultValueSql("newid()")
                   .HasColumnType("uniqueidentifier")
                   .HasColumnName("UniqueKey")
                   .ValueGeneratedOnAdd()
                   .IsRequired();

            // Key of AuthorizationID then KeyCardID means a key card appears at most once under an
            // authorization, and EF locates rows by this pair for updates and deletes.
            builder.HasKey(new string[] { "AuthorizationID", "KeyCardID" });
        }
    }
}
