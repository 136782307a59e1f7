/*
 * Maps the access-point-mode entity onto the dbo table named DSR.DSRAccessPointModes, so the dot
 * belongs to the table name and does not mark a DSR schema. Configure only records EF Core model
 * metadata, which covers column names, SQL types, requiredness, defaults and the key.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Flex.Model;

namespace Flex.EntityFrameworkCore
{
    public class DSRDSRAccessPointModeConfiguration : IEntityTypeConfiguration<DSRDSRAccessPointMode>
    {
        public void Configure(EntityTypeBuilder<DSRDSRAccessPointMode> builder)
        {
            builder.ToTable("DSR.DSRAccessPointModes", "dbo");

            builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.DSRID).HasColumnName("DSRID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.Status).HasColumnName("Status").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql("getdate()");

            builder.Property(x => x.LastChange).HasColumnName("LastChange").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql("getdate()");

            // Because it is generated on add, EF leaves an unset value out of the INSERT and reads
            // back the newid() value the database supplies.
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");

            // ID and DSRID together form the key, and neither is generated. The caller must set
            // both before inserting, and an ID only has to be unique within one DSRID.
            builder.HasKey(x => new { x.ID, x.DSRID });

        }
    }
}
