/*
 * Maps three entity types onto SQL Server tables in the dbo schema through EF Core fluent
 * configuration classes, which a DbContext applies when it builds its model. The alarm
 * configuration is a flat table mapping with an application-assigned integer key. The audit
 * configuration ties each audit row to field rows and detail rows that share its UniqueKey, to an
 * optional parent audit through ParentAction, and to an optional operator through OperatorId. The
 * audit-detail configuration gives detail rows a composite key whose first part is also the
 * foreign key back to the audit, so both classes describe one relationship and must agree.
 */
using System;
using System.ComponentModel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
  public class FlexV2AlarmConfiguration : IEntityTypeConfiguration<FlexV2Alarm>
  {
    /// <summary>
    /// Each property is given an explicit column name and SQL type, so the C# property name and the
    /// column can be renamed independently, as with RDRPTNumber, which maps to RDR_PTNumber.
    /// </summary>
    public void Configure(EntityTypeBuilder<FlexV2Alarm> builder)
    {
      builder.ToTable("FlexV2_Alarms", "dbo");
      // The key is named by string instead of by lambda, so renaming the AlarmID property without
      // updating this string breaks model building.
      builder.HasKey("AlarmID");
      // ValueGeneratedNever on the key means EF sends the AlarmID held by the entity on insert, so
      // the caller must assign a unique id before saving.
      builder.Property(x => x.AlarmID)
        .HasColumnName("AlarmID")
        .HasColumnType("int")
        .IsRequired()
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.OriginalSite)
        .HasColumnName("OriginalSite")
        .HasColumnType("int")
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.Site)
        .HasColumnName("Site")
        .HasColumnType("int")
        .IsRequired()
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.Controller)
        .HasColumnName("Controller")
        .HasColumnType("int")
        .IsRequired()
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.Subcontroller)
        .HasColumnName("Subcontroller")
        .HasColumnType("int")
        .IsRequired()
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.RDRPTNumber)
        .HasColumnName("RDR_PTNumber")
        .HasColumnType("int")
        .IsRequired()
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.PointType)
        .HasColumnName("PointType")
        .HasColumnType("int")
        .IsRequired()
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.Description)
        .HasColumnName("Description")
        .HasColumnType("nvarchar(255)")
        .ValueGeneratedNever()
        .HasMaxLength(255);
      builder.Property(x => x.AlarmPriority)
        .HasColumnName("AlarmPriority")
        .HasColumnType("int")
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.DistributionMask)
        .HasColumnName("DistributionMask")
        .HasColumnType("int")
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.AcknowlegementIndex)
        .HasColumnName("AcknowlegementIndex")
        .HasColumnType("int")
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.SSPDateTime)
        .HasColumnName("SSPDateTime")
        .HasColumnType("datetime")
        .ValueGeneratedNever();
      builder.Property(x => x.DBDateTime)
        .HasColumnName("DBDateTime")
        .HasColumnType("datetime")
        .ValueGeneratedNever();
      builder.Property(x => x.AckDateTime)
        .HasColumnName("AckDateTime")
        .HasColumnType("datetime")
        .ValueGeneratedNever();
      // Source is the one smallint column here, so its precision is 5 digits instead of the 10
      // used for the int columns.
      builder.Property(x => x.Source)
        .HasColumnName("Source")
        .HasColumnType("smallint")
        .IsRequired()
        .ValueGeneratedNever()
        .HasPrecision(5, 0);
      builder.Property(x => x.EventTypeIndex)
        .HasColumnName("EventTypeIndex")
        .HasColumnType("int")
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.AlarmStatus)
        .HasColumnName("AlarmStatus")
        .HasColumnType("int")
        .IsRequired()
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      // numeric(18) with precision 18 and scale 0 holds whole numbers of up to 18 digits, wider
      // than the int columns around it.
      builder.Property(x => x.KeyNumber)
        .HasColumnName("KeyNumber")
        .HasColumnType("numeric(18)")
        .ValueGeneratedNever()
        .HasPrecision(18, 0);
      builder.Property(x => x.TenantID)
        .HasColumnName("TenantID")
        .HasColumnType("int")
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.AlarmData)
        .HasColumnName("AlarmData")
        .HasColumnType("nvarchar(255)")
        .ValueGeneratedNever()
        .HasMaxLength(255);
      builder.Property(x => x.AckBy)
        .HasColumnName("AckBy")
        .HasColumnType("nvarchar(255)")
        .ValueGeneratedNever()
        .HasMaxLength(255);
      builder.Property(x => x.DisplayCode)
        .HasColumnName("DisplayCode")
        .HasColumnType("int")
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.AlarmCount)
        .HasColumnName("AlarmCount")
        .HasColumnType("int")
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.Display)
        .HasColumnName("Display")
        .HasColumnType("int")
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.DoorID)
        .HasColumnName("DoorID")
        .HasColumnType("int")
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.DispatchText)
        .HasColumnName("DispatchText")
        .HasColumnType("nvarchar(500)")
        .ValueGeneratedNever()
        .HasMaxLength(500);
      builder.Property(x => x.PackedAddress)
        .HasColumnName("PackedAddress")
        .HasColumnType("int")
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.DNAUSN)
        .HasColumnName("DNAUSN")
        .HasColumnType("int")
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.SrcSystem)
        .HasColumnName("SrcSystem")
        .HasColumnType("int")
        .IsRequired()
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      builder.Property(x => x.RTNDate)
        .HasColumnName("RTNDate")
        .HasColumnType("datetime")
        .ValueGeneratedNever();
      builder.Property(x => x.HdwAddress)
        .HasColumnName("HdwAddress")
        .HasColumnType("nvarchar(20)")
        .ValueGeneratedNever()
        .HasMaxLength(20);
      builder.Property(x => x.HdwKey)
        .HasColumnName("HdwKey")
        .HasColumnType("nvarchar(40)")
        .ValueGeneratedNever()
        .HasMaxLength(40);
      builder.Property(x => x.UserID)
        .HasColumnName("UserID")
        .HasColumnType("int")
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      // The two uniqueidentifier columns in this table take their values from the entity, because
      // neither has a database default or generation configured.
      builder.Property(x => x.HdwUniqueKey)
        .HasColumnName("HdwUniqueKey")
        .HasColumnType("uniqueidentifier")
        .ValueGeneratedNever();
      builder.Property(x => x.Type)
        .HasColumnName("Type")
        .HasColumnType("nvarchar(50)")
        .ValueGeneratedNever()
        .HasMaxLength(50);
      builder.Property(x => x.PersonnelKey)
        .HasColumnName("PersonnelKey")
        .HasColumnType("uniqueidentifier")
        .ValueGeneratedNever();
    }
  }

  public class FlexV2AuditConfiguration : IEntityTypeConfiguration<FlexV2Audit>
  {
    public void Configure(EntityTypeBuilder<FlexV2Audit> builder)
    {
      // The schema is passed separately, so the dot in FlexV2.Audits is part of the table name
      // itself and SQL Server sees the table as [dbo].[FlexV2.Audits].
      builder.ToTable("FlexV2.Audits", "dbo");
      builder.HasKey("UniqueKey");
      // Because generation is marked Never, EF includes the entity's UniqueKey in every insert, so
      // newid() only fills the column for inserts made outside EF that omit it.
      builder.Property(x => x.UniqueKey)
        .HasColumnName("UniqueKey")
        .HasColumnType("uniqueidentifier")
        .IsRequired()
        .ValueGeneratedNever()
        .HasDefaultValueSql("newid()");
      // Field rows point back to an audit through their own UniqueKey column, and the relationship
      // is required, so a field cannot exist without its audit.
      builder.HasMany<FlexV2AuditField>(x => x.Fields)
        .WithOne(op => op.AuditRecord)
        .HasForeignKey("UniqueKey")
        .IsRequired();
      builder.Property(x => x.AuditDateTime)
        .HasColumnName("AuditDateTime")
        .HasColumnType("datetime")
        .ValueGeneratedNever();
      builder.Property(x => x.AuditAction)
        .HasColumnName("AuditAction")
        .HasColumnType("int")
        .IsRequired()
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      // As with UniqueKey, the getdate() default applies only when an insert omits the column,
      // since EF writes the entity's DateCreated value.
      builder.Property(x => x.DateCreated)
        .HasColumnName("DateCreated")
        .HasColumnType("datetime")
        .ValueGeneratedNever()
        .HasDefaultValueSql("getdate()");
      builder.Property(x => x.OperatorId)
        .HasColumnName("OperatorId")
        .HasColumnType("uniqueidentifier")
        .ValueGeneratedNever();
      builder.Property(x => x.OperatorName)
        .HasColumnName("OperatorName")
        .HasColumnType("nvarchar(50)")
        .ValueGeneratedNever()
        .HasMaxLength(50);
      builder.Property(x => x.Source)
        .HasColumnName("Source")
        .HasColumnType("nvarchar(50)")
        .IsRequired()
        .ValueGeneratedNever()
        .HasMaxLength(50)
        .HasPrecision(10, 0);
      builder.Property(x => x.AdminLevel)
        .HasColumnName("AdminLevel")
        .HasColumnType("int")
        .ValueGeneratedNever()
        .HasPrecision(10, 0)
        .HasDefaultValueSql("3");
      // Children and ParentAudit form one self-referencing relationship on ParentAction; it is
      // declared from both ends here, and the two declarations must name the same foreign key or
      // EF builds two relationships.
      builder.HasMany<FlexV2Audit>(x => x.Children)
        .WithOne(op => op.ParentAudit)
        .HasForeignKey("ParentAction").IsRequired(false);
      builder.Property(x => x.ParentAction)
        .HasColumnName("ParentAction")
        .HasColumnType("uniqueidentifier")
        .ValueGeneratedNever();
      // This is the parent-side view of the relationship set up just above, repeated with matching
      // navigations and key.
      builder.HasOne<FlexV2Audit>(x => x.ParentAudit)
        .WithMany(op => op.Children)
        .HasForeignKey("ParentAction")
        .IsRequired(false);
      // Detail rows join on UniqueKey, which is also the first part of their composite key, so all
      // details of one audit share that audit's key.
      builder.HasMany<FlexV2AuditDetail>(x => x.Details)
        .WithOne(op => op.AuditRecord)
        .HasForeignKey("UniqueKey")
        .IsRequired();
      // With no column type given, AuditArea's SQL type comes from its CLR type by EF convention.
      builder.Property(x => x.AuditArea)
        .HasColumnName("AuditArea")
        .HasDefaultValueSql("0")
        .IsRequired()
        .ValueGeneratedNever();
      // The operator link is optional, so audits may carry an OperatorId with no loaded operator
      // record, or none at all.
      builder.HasOne<DRARAVANOperator>(x => x.OperatorRecord)
        .WithMany(op => op.Audits)
        .HasForeignKey("OperatorId")
        .IsRequired(false);
      builder.Property(x => x.CorrelationId)
        .HasColumnName("CorrelationId")
        .HasColumnType("nvarchar(50)")
        .ValueGeneratedNever()
        .HasMaxLength(50);
    }
  }

  public class FlexV2AuditDetailConfiguration : IEntityTypeConfiguration<FlexV2AuditDetail>
  {
    public void Configure(EntityTypeBuilder<FlexV2AuditDetail> builder)
    {
      builder.ToTable("FlexV2.AuditDetails", "dbo");
      // The key is the pair (UniqueKey, Index): UniqueKey picks the owning audit and Index tells
      // the detail rows of that audit apart, so two details of one audit need different Index
      // values.
      builder.HasKey("UniqueKey", "Index");
      builder.Property(x => x.UniqueKey)
        .HasColumnName("UniqueKey")
        .HasColumnType("uniqueidentifier")
        .IsRequired()
        .ValueGeneratedNever()
        .HasDefaultValueSql("newid()");
      // ValueGeneratedOnAdd makes EF treat Index as produced on insert and read back after saving,
      // rather than requiring the caller to number the rows.
      builder.Property(x => x.Index)
        .HasColumnName("Index")
        .HasColumnType("int")
        .IsRequired()
        .ValueGeneratedOnAdd()
        .HasPrecision(10, 0);
      builder.Property(x => x.Name)
        .HasColumnName("Name")
        .HasColumnType("nvarchar(35)")
        .IsRequired()
        .ValueGeneratedNever()
        .HasMaxLength(35);
      // nvarchar(max) places no length limit on Value, unlike the 35-character limit on Name.
      builder.Property(x => x.Value)
        .HasColumnName("Value")
        .HasColumnType("nvarchar(max)")
        .IsRequired()
        .ValueGeneratedNever();
      builder.Property(x => x.PropertyType)
        .HasColumnName("PropertyType")
        .HasColumnType("int")
        .IsRequired()
        .ValueGeneratedNever()
        .HasPrecision(10, 0);
      // This repeats, from the detail side, the required audit-to-details relationship configured
      // in the audit configuration, so a foreign key change has to be made in both places.
      builder.HasOne<FlexV2Audit>(x => x.AuditRecord)
        .WithMany(op => op.Details)
        .HasForeignKey("UniqueKey")
        .IsRequired();
    }
  }
}
