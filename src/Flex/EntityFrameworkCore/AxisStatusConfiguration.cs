/*
 * Maps AxisStatus to the dbo table Axis.Status. Each row holds a required token of up to 50
 * characters, an optional controller GUID and unbounded Data text.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class AxisStatusConfiguration : IEntityTypeConfiguration<AxisStatus>
    {
        public void Configure(EntityTypeBuilder<AxisStatus> builder)
        {
            builder.ToTable("Axis.Status", "dbo");
            // The database assigns this key on insert. EF leaves it out of the INSERT and reads
            // the generated number back, so a new AxisStatus needs no key set.
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedOnAdd();

            builder.Property(x => x.Token).HasColumnName("Token").HasColumnType("nvarchar(50)").IsRequired().HasMaxLength(50).ValueGeneratedNever();
            builder.Property(x => x.Controller).HasColumnName("Controller").HasColumnType("uniqueidentifier").ValueGeneratedNever();
            builder.Property(x => x.Data).HasColumnName("Data").HasColumnType("nvarchar(max)").ValueGeneratedNever();

        
            // PK
            builder.HasKey(nameof(AxisStatus.UniqueKey));
        }
    }
}
