/*
 * Maps the DRARAVANCardType entity onto dbo.DRARAVANCardTypes in EF Core, setting each column's
 * SQL Server type and name, with the smallint ID as the primary key.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DRARAVANCardTypeConfiguration : IEntityTypeConfiguration<DRARAVANCardType>
    {

        public void Configure(EntityTypeBuilder<DRARAVANCardType> builder)
        {
            builder.ToTable("DRARAVANCardTypes","dbo");
            // With ValueGeneratedOnAdd, EF leaves an unset (zero) ID out of the INSERT and reads
            // back the value the database assigns. Precision 5 matches smallint, whose largest
            // value, 32767, has five digits.
            builder.Property(x => x.ID).HasColumnType("smallint").HasColumnName("ID").IsRequired(true).ValueGeneratedOnAdd().HasPrecision(5, 0);
            builder.Property(x => x.Description).HasColumnType("varchar(50)").HasColumnName("Description").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.SystemType).HasDefaultValueSql("0").HasColumnType("int").HasColumnName("SystemType").IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.CreateDate).HasDefaultValueSql("getdate()").HasColumnType("datetime").HasColumnName("CreateDate").IsRequired(true).ValueGeneratedNever();
            builder.Property(x => x.LastChangeDate).HasColumnType("datetime").HasColumnName("LastChangeDate").ValueGeneratedNever();
            builder.HasKey(new string[] {"ID"});
        }
    }
}
