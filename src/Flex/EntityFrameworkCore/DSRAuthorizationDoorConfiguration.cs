/*
 * Maps DSRAuthorizationDoor, whose rows pair an authorization ID with an access point ID, onto its
 * dbo table with EF Core, adding create and change dates and a server-generated GUID.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DSRAuthorizationDoorConfiguration : IEntityTypeConfiguration<DSRAuthorizationDoor>
    {
        public void Configure(EntityTypeBuilder<DSRAuthorizationDoor> builder)
        {
             builder.ToTable("DSR.AuthorizationDoors","dbo");

            builder.Property(x => x.AuthorizationID)
                   .HasColumnType("int")
                   .HasColumnName("AuthorizationID")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            builder.Property(x => x.AccessPointID)
                   .HasColumnType("int")
                   .HasColumnName("AccessPointID")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            // CreateDate and LastChange are required and, with ValueGeneratedNever, written from
            // the entity on every insert and update; getdate() fills them only for inserts that
            // leave the column out.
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

            builder.Property(x => x.UniqueKey)
                   .HasDefaultValueSql("newid()")
                   .HasColumnType("uniqueidentifier")
                   .HasColumnName("UniqueKey")
                   .ValueGeneratedOnAdd()
                   .IsRequired();

            // Pair key means one row per authorization and access point, so authorization 7 may
            // list access points 3 and 4, but lists 3 only once.
            builder.HasKey(new string[] { "AuthorizationID", "AccessPointID" });
        }
    }
}
