/*
 * Maps DSRDayExceptionGroupDayException onto the dbo table "DSR.DayExceptionGroupDayExceptions".
 * Each row holds a DayExceptionGroupID and a DayExceptionID, and the pair forms the primary key.
 * Neither ID is generated here, so the caller supplies both.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DSRDayExceptionGroupDayExceptionConfiguration : IEntityTypeConfiguration<DSRDayExceptionGroupDayException>
    {
        public void Configure(EntityTypeBuilder<DSRDayExceptionGroupDayException> builder)
        {
            builder.ToTable("DSR.DayExceptionGroupDayExceptions", "dbo");

            builder.Property(x => x.DayExceptionGroupID)
                .HasColumnName("DayExceptionGroupID")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.DayExceptionID)
                .HasColumnName("DayExceptionID")
                .HasColumnType("int")
                .HasPrecision(10, 0)
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.CreateDate)
                .HasColumnName("CreateDate")
                .HasColumnType("datetime")
                .HasDefaultValueSql("getdate()")
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.LastChange)
                .HasColumnName("LastChange")
                .HasColumnType("datetime")
                .HasDefaultValueSql("getdate()")
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.UniqueKey)
                .HasColumnName("UniqueKey")
                .HasColumnType("uniqueidentifier")
                .HasDefaultValueSql("newid()")
                .IsRequired()
                .ValueGeneratedOnAdd();

            // The composite key allows each (group ID, exception ID) pair at most once. Adding the
            // same pair twice is rejected as a duplicate key, either by EF's tracking or at
            // insert.
            builder.HasKey("DayExceptionGroupID", "DayExceptionID");
        }
    }
}
