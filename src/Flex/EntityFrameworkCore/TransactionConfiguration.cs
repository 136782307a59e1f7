/*
 * Maps the Transaction entity to the dbo.Transactions table for Entity Framework Core, fixing each
 * property's column name, SQL type, precision or length, requiredness, database default and value
 * generation. Configure sets TransID as the key and links each transaction to an optional
 * Personnel through UserID. It then hands the same builder to CustomizeConfiguration, which may
 * widen KeyNumber's column when a DraravanFusionModel was supplied. The final mapping therefore
 * depends on which constructor built the instance.
 */
using Flex.Entities.Draravan;
using Flex.Entities.Draravan.Flx;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class TransactionConfiguration : IEntityTypeConfiguration<Transaction>
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used. CustomizeConfiguration checks for
        /// that, and in that case the default numeric(18) KeyNumber mapping stays in place.
        /// </summary>
        private readonly DraravanFusionModel _model;

        public TransactionConfiguration()
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor, then keeps the model so Configure can later
        /// test its MaxCardSize.
        /// </summary>
        public TransactionConfiguration(DraravanFusionModel model) : this()
        {
            _model = model;
        }

        /// <summary>
        /// Calling builder.Property again on the same property returns the builder for that
        /// property, and later settings replace earlier ones. That is why CustomizeConfiguration
        /// must run after all the standard mappings, or its KeyNumber change would be overwritten.
        /// </summary>
        public void Configure(EntityTypeBuilder<Transaction> builder)
        {
            builder.ToTable("Transactions", "dbo");
            // ValueGeneratedOnAdd lets the database assign TransID on insert, so EF reads it back
            // after saving. Precision 10 matches the ten decimal digits an int can hold.
            builder.Property(x => x.TransID).HasColumnName("TransID").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
            // With ValueGeneratedNever, EF always sends the property's value. The "0" default
            // therefore shapes the generated schema and inserts made outside EF, not EF's own
            // inserts.
            builder.Property(x => x.SSPTransIndex).HasColumnName("SSPTransIndex").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property(x => x.EventDateTime).HasColumnName("EventDateTime").HasColumnType("datetime").ValueGeneratedNever();
            builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Controller).HasColumnName("Controller").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Subcontroller).HasColumnName("Subcontroller").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.RDRPTNumber).HasColumnName("RDR_PTNumber").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.PointType).HasColumnName("PointType").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            // Source maps to smallint, so its precision is 5 digits rather than the 10 used for
            // int columns.
            builder.Property(x => x.Source).HasColumnName("Source").HasColumnType("smallint").ValueGeneratedNever().HasPrecision(5, 0);
            builder.Property(x => x.SourceNumber).HasColumnName("SourceNumber").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property(x => x.TransType).HasColumnName("TransType").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property(x => x.EventTypeIndex).HasColumnName("EventTypeIndex").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.TenantID).HasColumnName("TenantID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

            builder.Property(x => x.AntipassbackZone).HasColumnName("AntipassbackZone").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.DistributionMask).HasColumnName("DistributionMask").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // numeric(18) with scale 0 stores whole numbers of up to eighteen digits, at most
            // 999999999999999999. CustomizeConfiguration may replace this with numeric(20).
            builder.Property(x => x.KeyNumber).HasColumnName("KeyNumber").HasColumnType("numeric(18)").ValueGeneratedNever().HasPrecision(18, 0);

            builder.Property(x => x.ElevatorID).HasColumnName("ElevatorID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.LastName).HasColumnName("LastName").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.FirstName).HasColumnName("FirstName").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.TransactionData).HasColumnName("TransactionData").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.CameraID).HasColumnName("CameraID").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property(x => x.Display).HasColumnName("Display").HasColumnType("bit").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.CardFlags).HasColumnName("CardFlags").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property(x => x.HardwareDescription).HasColumnName("HardwareDescription").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.FacilityCode).HasColumnName("FacilityCode").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property(x => x.PanelTime).HasColumnName("PanelTime").HasColumnType("datetime").ValueGeneratedNever();
            builder.Property(x => x.PackedAddress).HasColumnName("PackedAddress").HasColumnType("numeric(18)").ValueGeneratedNever().HasPrecision(18, 0);
            builder.Property(x => x.DNAUSN).HasColumnName("DNAUSN").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.AlarmID).HasColumnName("AlarmID").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.HdwAddr).HasColumnName("HdwAddr").HasColumnType("char(20)").ValueGeneratedNever().HasMaxLength(20);
            builder.Property(x => x.UserID).HasColumnName("UserID").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            // Unlike the other date columns, DateAdded is ValueGeneratedOnAdd with a getdate()
            // default. EF leaves it out of the insert when the property still holds its CLR
            // default, letting the server stamp the time and return it.
            builder.Property(x => x.DateAdded).HasColumnName("DateAdded").HasColumnType("datetime").ValueGeneratedOnAdd().HasDefaultValueSql("getdate()");
            builder.Property(x => x.SrcSystem).HasColumnName("SrcSystem").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property(x => x.LargeCard).HasColumnName("LargeCard").HasColumnType("nvarchar(40)").ValueGeneratedNever().HasMaxLength(40);
            builder.Property(x => x.HdwKey).HasColumnName("HdwKey").HasColumnType("nvarchar(40)").ValueGeneratedNever().HasMaxLength(40);
            builder.Property(x => x.HdwUniqueKey).HasColumnName("HdwUniqueKey").HasColumnType("uniqueidentifier").ValueGeneratedNever();
            
            // TransID is the single key column; it is declared explicitly rather than left to
            // naming conventions.
            builder.HasKey(x => x.TransID);

            // IsRequired(false) makes UserID an optional foreign key to Personnel, and WithMany
            // ties it to Personnel.Transactions as the inverse collection.
            builder.HasOne(x => x.Personnel).WithMany(op => op.Transactions).HasForeignKey(x => x.UserID).IsRequired(false);

            CustomizeConfiguration(builder);
        }

        /// <summary>
        /// An extensibility point to customize built configuration.
        /// </summary>
        /// <param name="builder">EntityTypeBuilder instance that was used for auto-generated
        /// configuration. Same builder should be used to do customizations to produce final
        /// configuration.
        /// <see cref="IEntityTypeConfiguration{TEntity}"/></param>
        private void CustomizeConfiguration(EntityTypeBuilder<Transaction> builder)
        {
            // The parsed value is 999999999999999999, the largest number numeric(18) holds. If
            // MaxCardSize returns 1000000000000000000, the test passes and KeyNumber widens. If it
            // returns 999999999999999999, numeric(18) stays. A null _model short-circuits, so
            // MaxCardSize is not called.
            if (_model != null && _model.MaxCardSize() > ulong.Parse("999999999999999999"))
            {
                // Overrides the type and precision set in Configure. numeric(20) fits any ulong,
                // whose maximum of 18446744073709551615 has twenty digits.
                builder.Property(x => x.KeyNumber)
                    .HasColumnName("KeyNumber")
                    .HasColumnType("numeric(20)")
                    .ValueGeneratedNever()
                    .HasPrecision(20, 0);
            }
        }
    }
}
