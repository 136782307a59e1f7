/*
 * Tells EF Core how the authorization entity is stored: the dbo table DSR.DSRAuthorizations, its
 * SQL column types, and a two-part key. The column layout matches the access-point-mode table
 * column for column.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Flex.Model;

namespace Flex.EntityFrameworkCore
{
    public class DSRDSRAuthorizationConfiguration : IEntityTypeConfiguration<DSRDSRAuthorization>
    {
        public void Configure(EntityTypeBuilder<DSRDSRAuthorization> builder)
        {
            builder.ToTable("DSR.DSRAuthorizations", "dbo");

            builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.DSRID).HasColumnName("DSRID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.Status).HasColumnName("Status").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

            // With generation set to Never, getdate() only becomes the column default in the
            // schema. EF still writes whatever CreateDate holds on every insert, and LastChange
            // below works the same way.
            builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql("getdate()");

            builder.Property(x => x.LastChange).HasColumnName("LastChange").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql("getdate()");

            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");

            // The key is the pair (ID, DSRID). Inserting two rows with the same ID under the same
            // DSRID clashes, while the same ID under different DSRIDs does not.
            builder.HasKey(x => new { x.ID, x.DSRID });

        }
    }
}
