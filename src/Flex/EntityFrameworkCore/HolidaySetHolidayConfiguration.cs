/*
 * Maps the HolidaySetHoliday join entity, which links holiday sets to holidays, onto table
 * dbo.HolidaySetHolidays. Entity Framework Core calls Configure while building its model, and both
 * ID columns serve as key parts and foreign keys at once.
 */
using Flex.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class HolidaySetHolidayConfiguration : IEntityTypeConfiguration<HolidaySetHoliday>
{
    public void Configure(EntityTypeBuilder<HolidaySetHoliday> builder)
    {
        builder.ToTable("HolidaySetHolidays", "dbo");

        // The caller must supply this value, since it is part of the composite key.
        builder.Property(x => x.HolidaySet)
                .HasColumnName("HolidaySet")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0);
                
        builder.Property(x => x.HolidayID)
                .HasColumnName("HolidayID")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0);
                
        // The database fills this with newid() on insert, so new rows need no value here.
        builder.Property(x => x.UniqueKey)
                .HasColumnName("UniqueKey")
                .HasColumnType("uniqueidentifier")
                .IsRequired()
                .ValueGeneratedOnAdd()
                .HasDefaultValueSql("newid()");
    
        // Each holiday can appear only once per set.
        builder.HasKey(new string[]{"HolidaySet","HolidayID"});
        builder.HasOne(x => x.HolidayRecord)
                .WithMany(op => op.HolidaySet)
                .HasForeignKey( new string[]{"HolidayID"})
                .IsRequired();
        builder.HasOne(x => x.HolidaySetRecord)
                .WithMany(op => op.Holidays)
                .HasForeignKey( new string[]{"HolidaySet"})
                .IsRequired();
        
    }
}
