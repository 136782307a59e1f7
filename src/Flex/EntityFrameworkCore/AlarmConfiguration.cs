/*
 * Maps the Alarm entity onto dbo.Alarms for Entity Framework Core. Configure first declares the
 * columns with their SQL types, the key and the optional link to Personnel. It then calls
 * CustomizeConfiguration last, so that its KeyNumber settings can replace the numeric(18) mapping
 * declared earlier. The only state is the optional model passed to the constructor. Without it the
 * schema is fixed; with one whose MaxCardSize exceeds eighteen nines, KeyNumber widens to
 * numeric(20).
 */
using Flex.Model.DependencyInjection.Entities.Actions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Maps Alarm onto dbo.Alarms. The KeyNumber column type depends on whether a DraravanFusionModel
    /// was supplied, so the two constructors can produce different schemas.
    /// </summary>
    public class AlarmConfiguration : IEntityTypeConfiguration<Alarm>
    {
        /// <summary>
        /// Null when the parameterless constructor is used, which keeps KeyNumber at numeric(18).
        /// It is set only by the other constructor and read only in CustomizeConfiguration.
        /// </summary>
        private readonly DraravanFusionModel? _model;

        public void Configure(EntityTypeBuilder<Alarm> builder)
        {
            builder.ToTable("Alarms", "dbo");

            // AlarmID is the database-generated key: ValueGeneratedOnAdd makes EF Core leave it
            // out of inserts and read the generated value back into the entity.
            builder.Property(x => x.AlarmID).HasColumnName("AlarmID").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
            builder.Property(x => x.OriginalSite).HasColumnName("OriginalSite").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Controller).HasColumnName("Controller").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Subcontroller).HasColumnName("Subcontroller").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.RDRPTNumber).HasColumnName("RDR_PTNumber").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.PointType).HasColumnName("PointType").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);

            builder.Property(x => x.AlarmPriority).HasColumnName("AlarmPriority").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DistributionMask).HasColumnName("DistributionMask").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.AcknowlegementIndex).HasColumnName("AcknowlegementIndex").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            // These three datetime columns have a SQL default and ValueGeneratedOnAdd. While the
            // property still holds its CLR default, EF Core omits it from the insert and reads
            // back the value the default produced; any other value is sent as set.
            builder.Property(x => x.SSPDateTime).HasColumnName("SSPDateTime").HasColumnType("datetime").HasDefaultValueSql("'1/1/2000 12:00:00'").ValueGeneratedOnAdd();
            builder.Property(x => x.DBDateTime).HasColumnName("DBDateTime").HasColumnType("datetime").HasDefaultValueSql("'1/1/2000 12:00:00'").ValueGeneratedOnAdd();
            builder.Property(x => x.AckDateTime).HasColumnName("AckDateTime").HasColumnType("datetime").HasDefaultValueSql("'1/1/2000 12:00:00'").ValueGeneratedOnAdd();
            // Source, EventTypeIndex and AlarmStatus have SQL defaults but ValueGeneratedNever, so
            // EF Core always sends the property value on insert. The default only applies to rows
            // written without naming the column.
            builder.Property(x => x.Source).HasColumnName("Source").HasColumnType("smallint").HasDefaultValueSql("1").IsRequired().ValueGeneratedNever().HasPrecision(5, 0);
            builder.Property(x => x.EventTypeIndex).HasColumnName("EventTypeIndex").HasColumnType("int").HasDefaultValueSql("1").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.AlarmStatus).HasColumnName("AlarmStatus").HasColumnType("int").HasDefaultValueSql("1").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // numeric(18) holds at most 999999999999999999. CustomizeConfiguration may replace
            // this type, so the final KeyNumber mapping depends on both places.
            builder.Property(x => x.KeyNumber).HasColumnName("KeyNumber").HasColumnType("numeric(18)").ValueGeneratedNever().HasPrecision(18, 0);
            builder.Property(x => x.TenantID).HasColumnName("TenantID").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.AlarmData).HasColumnName("AlarmData").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.AckBy).HasColumnName("AckBy").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.DisplayCode).HasColumnName("DisplayCode").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.AlarmCount).HasColumnName("AlarmCount").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.Display).HasColumnName("Display").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DoorID).HasColumnName("DoorID").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DispatchText).HasColumnName("DispatchText").HasColumnType("nvarchar(500)").ValueGeneratedNever().HasMaxLength(500);
            builder.Property(x => x.PackedAddress).HasColumnName("PackedAddress").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DNAUSN).HasColumnName("DNAUSN").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.SrcSystem).HasColumnName("SrcSystem").HasColumnType("int").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.RTNDate).HasColumnName("RTNDate").HasColumnType("datetime").ValueGeneratedNever();
            builder.Property(x => x.HdwAddress).HasColumnName("HdwAddress").HasColumnType("nvarchar(20)").ValueGeneratedNever().HasMaxLength(20);
            builder.Property(x => x.HdwKey).HasColumnName("HdwKey").HasColumnType("nvarchar(40)").ValueGeneratedNever().HasMaxLength(40);
            builder.Property(x => x.UserID).HasColumnName("UserID").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.HdwUniqueKey).HasColumnName("HdwUniqueKey").HasColumnType("uniqueidentifier").ValueGeneratedNever();

            builder.HasKey(k => new { k.AlarmID });

            // UserID is an optional foreign key to Personnel, with Personnel.Alarms as the inverse
            // collection. IsRequired(false) lets an alarm exist with no user.
            builder.HasOne(x => x.Personnel).WithMany(op => op.Alarms).HasForeignKey(k => k.UserID).IsRequired(false);

            // Must stay after the property mappings: calling Property on KeyNumber again returns
            // the same property builder, so the later column type and precision win.
            CustomizeConfiguration(builder);
        }

        private void CustomizeConfiguration(EntityTypeBuilder<Alarm> builder)
        {
            // The literal is eighteen nines, the largest value numeric(18) can store, so widening
            // happens only when MaxCardSize can exceed it. For example, 999999999999999999 keeps
            // numeric(18), while 1000000000000000000 switches to numeric(20).
            if (_model is not null && _model.MaxCardSize() > 999999999999999999)
            {
                builder.Property(x => x.KeyNumber).HasColumnName("KeyNumber").HasColumnType("numeric(20)").ValueGeneratedNever().HasPrecision(20, 0);
            }
        }

        public AlarmConfiguration() { }

        /// <summary>
        /// Chains to the parameterless constructor, then stores the model that
        /// CustomizeConfiguration consults when Configure runs.
        /// </summary>
        public AlarmConfiguration(DraravanFusionModel model)
            :this()
        {
            _model= model;
        }
    }
}
