/*
 * Maps DeletedPersonnel onto dbo.DeletedPersonnel in EF Core, setting the SQL Server type, column
 * name and length or precision for each property. The key is USERID together with DateDeleted, so
 * one USERID may appear in several rows as long as their DateDeleted values differ. Only USERID is
 * marked as database-generated; every other column is written from the entity as is, and no column
 * here has a SQL default.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DeletedPersonnelConfiguration : IEntityTypeConfiguration<DeletedPersonnel>
    {

        public void Configure(EntityTypeBuilder<DeletedPersonnel> builder)
        {
            builder.ToTable("DeletedPersonnel","dbo");
            // smalldatetime is stored to the minute, so two rows for one USERID whose deletion
            // times round to the same minute would share a key.
            builder.Property(x => x.DateDeleted).HasColumnType("smalldatetime").HasColumnName("DateDeleted").IsRequired(true).ValueGeneratedNever();
            // ValueGeneratedOnAdd tells EF the database supplies USERID on insert when the
            // entity's value is unset (zero), and EF reads the assigned value back. A nonzero
            // value set on the entity is sent in the INSERT instead.
            builder.Property(x => x.USERID).HasColumnType("int").HasColumnName("USERID").IsRequired(true).ValueGeneratedOnAdd().HasPrecision(10, 0);
            // Apart from DateDeleted and USERID, no column here is marked IsRequired, so whether
            // each may be null follows from its CLR property type.
            builder.Property(x => x.TenantID).HasColumnType("int").HasColumnName("TenantID").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.LastName).HasColumnType("nvarchar(100)").HasColumnName("LastName").ValueGeneratedNever().HasMaxLength(100);
            builder.Property(x => x.FirstName).HasColumnType("nvarchar(100)").HasColumnName("FirstName").ValueGeneratedNever().HasMaxLength(100);
            builder.Property(x => x.Company).HasColumnType("int").HasColumnName("Company").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Address1).HasColumnType("nvarchar(100)").HasColumnName("Address1").ValueGeneratedNever().HasMaxLength(100);
            builder.Property(x => x.Address2).HasColumnType("nvarchar(100)").HasColumnName("Address2").ValueGeneratedNever().HasMaxLength(100);
            builder.Property(x => x.City).HasColumnType("nvarchar(100)").HasColumnName("City").ValueGeneratedNever().HasMaxLength(100);
            builder.Property(x => x.State).HasColumnType("nvarchar(100)").HasColumnName("State").ValueGeneratedNever().HasMaxLength(100);
            // Sizes differ by column: 20 here, 40 for WorkPhone, 15 for SSN, 25 for DLNumber and
            // 512 for ReasonForVisit. Each HasMaxLength matches its nvarchar size, so EF sizes
            // string parameters to fit the column.
            builder.Property(x => x.ZIP).HasColumnType("nvarchar(20)").HasColumnName("ZIP").ValueGeneratedNever().HasMaxLength(20);
            builder.Property(x => x.Department).HasColumnType("nvarchar(100)").HasColumnName("Department").ValueGeneratedNever().HasMaxLength(100);
            builder.Property(x => x.HomePhone).HasColumnType("nvarchar(20)").HasColumnName("HomePhone").ValueGeneratedNever().HasMaxLength(20);
            builder.Property(x => x.WorkPhone).HasColumnType("nvarchar(40)").HasColumnName("WorkPhone").ValueGeneratedNever().HasMaxLength(40);
            builder.Property(x => x.Location).HasColumnType("nvarchar(100)").HasColumnName("Location").ValueGeneratedNever().HasMaxLength(100);
            builder.Property(x => x.EMailAddress).HasColumnType("nvarchar(100)").HasColumnName("EMailAddress").ValueGeneratedNever().HasMaxLength(100);
            builder.Property(x => x.Title).HasColumnType("nvarchar(100)").HasColumnName("Title").ValueGeneratedNever().HasMaxLength(100);
            builder.Property(x => x.Site).HasColumnType("nvarchar(100)").HasColumnName("Site").ValueGeneratedNever().HasMaxLength(100);
            builder.Property(x => x.Country).HasColumnType("nvarchar(100)").HasColumnName("Country").ValueGeneratedNever().HasMaxLength(100);
            // ntext declares no length. 1073741823 is 2^30 - 1, the most characters an ntext value
            // can hold, so EF treats the column as bounded by that limit.
            builder.Property(x => x.Other).HasColumnType("ntext").HasColumnName("Other").ValueGeneratedNever().HasMaxLength(1073741823);
            builder.Property(x => x.Flags).HasColumnType("int").HasColumnName("Flags").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DLNumber).HasColumnType("nvarchar(25)").HasColumnName("DLNumber").ValueGeneratedNever().HasMaxLength(25);
            builder.Property(x => x.SSN).HasColumnType("nvarchar(15)").HasColumnName("SSN").ValueGeneratedNever().HasMaxLength(15);
            builder.Property(x => x.EmpID).HasColumnType("int").HasColumnName("EmpID").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.MiddleName).HasColumnType("nvarchar(100)").HasColumnName("MiddleName").ValueGeneratedNever().HasMaxLength(100);
            // DOH is datetime, unlike the smalldatetime DateDeleted, so it keeps fractions of a
            // second.
            builder.Property(x => x.DOH).HasColumnType("datetime").HasColumnName("DOH").ValueGeneratedNever();
            builder.Property(x => x.DRARAVANText1).HasColumnType("nvarchar(255)").HasColumnName("DRARAVANText1").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.DRARAVANText2).HasColumnType("nvarchar(255)").HasColumnName("DRARAVANText2").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.DRARAVANText3).HasColumnType("nvarchar(255)").HasColumnName("DRARAVANText3").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.DRARAVANVal1).HasColumnType("int").HasColumnName("DRARAVANVal1").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DRARAVANVal2).HasColumnType("int").HasColumnName("DRARAVANVal2").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DRARAVANVal3).HasColumnType("int").HasColumnName("DRARAVANVal3").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Sponsor).HasColumnType("int").HasColumnName("Sponsor").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Token).HasColumnType("nvarchar(255)").HasColumnName("Token").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.ReasonForVisit).HasColumnType("nvarchar(512)").HasColumnName("ReasonForVisit").ValueGeneratedNever().HasMaxLength(512);
            // The key names its properties by string, so renaming USERID or DateDeleted on the
            // entity means updating these strings as well.
            builder.HasKey(new string[] {"USERID","DateDeleted"});
        }
    }
}
