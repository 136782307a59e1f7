/*
 * Configures storage for the day-exception entity in the dbo table DSR.DSRDayException. Unlike the
 * other tables here, its name is singular. The columns are typed to SQL Server types, and the key
 * is ID plus DSRID.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Flex.Model;

namespace Flex.EntityFrameworkCore
{
    public class DSRDSRDayExceptionConfiguration : IEntityTypeConfiguration<DSRDSRDayException>
    {
        public void Configure(EntityTypeBuilder<DSRDSRDayException> builder)
        {
            builder.ToTable("DSR.DSRDayException", "dbo");

            builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.DSRID).HasColumnName("DSRID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.Status).HasColumnName("Status").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

            // getdate() here only shapes the schema default. Because generation is Never, EF sends
            // the entity's own CreateDate and LastChange values on insert.
            builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql("getdate()");

            builder.Property(x => x.LastChange).HasColumnName("LastChange").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql("getdate()");

            // When UniqueKey is unset, EF skips it on insert so that newid() supplies it, and then
            // reads the result back.
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");

            // The exception ID is scoped to a DSRID, so both parts must be set before the row is
            // added.
            builder.HasKey(x => new { x.ID, x.DSRID });

        }
    }
}
