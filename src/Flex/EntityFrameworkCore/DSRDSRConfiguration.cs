/*
 * Maps the DSR entity to the dbo table named DSR.DSR and links it to its access points as a
 * one-to-many relationship. Unlike the child tables here, its ID is produced by the database. Some
 * columns are marked generated on add with SQL defaults, so the database fills them when the
 * entity leaves them at their CLR default.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Flex.Model;

namespace Flex.EntityFrameworkCore
{
    public class DSRDSRConfiguration : IEntityTypeConfiguration<DSRDSR>
    {
        public void Configure(EntityTypeBuilder<DSRDSR> builder)
        {
            builder.ToTable("DSR.DSR", "dbo");

            // Generated on add with no default SQL, so EF omits ID from the INSERT and copies the
            // database-assigned value back after SaveChanges. Dependent rows can then use that
            // value as their DSRID.
            builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);

            builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("varchar(60)").ValueGeneratedNever().HasMaxLength(60);

            builder.Property(x => x.URL).HasColumnName("URL").HasColumnType("varchar(255)").ValueGeneratedNever().HasMaxLength(255);

            builder.Property(x => x.Status).HasColumnName("Status").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.DSRStatus).HasColumnName("DSRStatus").HasColumnType("varchar(255)").ValueGeneratedNever().HasMaxLength(255);

            builder.Property(x => x.DSRConnectTime).HasColumnName("DSRConnectTime").HasColumnType("datetime").ValueGeneratedNever();

            builder.Property(x => x.DefFacCode).HasColumnName("DefFacCode").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql("getdate()");

            builder.Property(x => x.CreateUser).HasColumnName("CreateUser").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);

            builder.Property(x => x.LastChange).HasColumnName("LastChange").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql("getdate()");

            builder.Property(x => x.LastChangeUser).HasColumnName("LastChangeUser").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);

            // Version is required even though the other text columns may be null, and it is capped
            // at 50 characters to match varchar(50).
            builder.Property(x => x.Version).HasColumnName("Version").HasColumnType("varchar(50)").IsRequired().ValueGeneratedNever().HasMaxLength(50);

            builder.Property(x => x.UseSSL).HasColumnName("UseSSL").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0).HasDefaultValueSql("'0'");

            // Generated on add, so EF does not send the CLR default. A Port left at 0 is not
            // written and the row gets 8080 from the column default, while a value such as 443 is
            // sent as is. UseSSL above works the same way with a default of 0.
            builder.Property(x => x.Port).HasColumnName("Port").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0).HasDefaultValueSql("'8080'");

            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");

            builder.HasKey(x => new { x.ID });

            // Each access point must carry a DSRID that matches an existing DSR ID. Because the
            // link is required, EF Core's default delete behavior for it is cascade.
            builder.HasMany(x => x.DSRAccessPoints)
                .WithOne(op => op.DSRDSR)
                .HasForeignKey(x => new { x.DSRID })
                .IsRequired();

        }
    }
}
