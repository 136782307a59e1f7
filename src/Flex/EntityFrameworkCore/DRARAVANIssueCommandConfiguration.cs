/*
 * Maps the DRARAVANIssueCommand entity onto the dbo.DRARAVANIssueCommands table. The database
 * assigns IssueCommandID, while the application sets every other column. With the parameterless
 * constructor the mapping is fixed. With the constructor that takes a DraravanFusionModel,
 * Configure ends by calling CustomizeConfiguration, which can widen ObjectID from numeric(18) to
 * numeric(20) when the model's MaxCardSize needs more than 18 digits. The widening works only
 * because it runs after the base ObjectID mapping, so its settings replace the earlier ones.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Maps the DRARAVANIssueCommands queue; an instance built with a model can widen ObjectID for long
    /// card numbers.
    /// </summary>
    public class DRARAVANIssueCommandConfiguration : IEntityTypeConfiguration<DRARAVANIssueCommand>
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used. It is read only in
        /// CustomizeConfiguration.
        /// </summary>
        private readonly DraravanFusionModel _model;

        public void Configure(EntityTypeBuilder<DRARAVANIssueCommand> builder)
        {
            builder.ToTable("DRARAVANIssueCommands", "dbo");

            // ValueGeneratedOnAdd means the database fills in this key on insert and EF Core reads
            // it back, so new entities leave it at its default.
            builder.Property(x => x.IssueCommandID)
                .HasColumnName("IssueCommandID")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedOnAdd()
                .HasPrecision(10,0);

            builder.Property(x => x.DRARAVANStation)
                .HasColumnName("DRARAVANStation")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10,0);

            builder.Property(x => x.DownloadOrder)
                .HasColumnName("DownloadOrder")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10,0);

            builder.Property(x => x.DRARAVANSite)
                .HasColumnName("DRARAVANSite")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10,0);

            builder.Property(x => x.CommandID)
                .HasColumnName("CommandID")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10,0);

            // Parameters, AuditText and RequestedBy are varchar, not nvarchar, so they store
            // non-Unicode text. HasMaxLength records the same limit as the column type.
            builder.Property(x => x.Parameters)
                .HasColumnName("Parameters")
                .HasColumnType("varchar(1024)")
                .ValueGeneratedNever()
                .HasMaxLength(1024);

            // numeric(18) holds values up to 999,999,999,999,999,999. CustomizeConfiguration may
            // later replace this mapping.
            builder.Property(x => x.ObjectID)
                .HasColumnName("ObjectID")
                .HasColumnType("numeric(18)")
                .ValueGeneratedNever()
                .HasPrecision(18,0);

            builder.Property(x => x.DNASSP)
                .HasColumnName("DNASSP")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10,0);

            builder.Property(x => x.DNASIO)
                .HasColumnName("DNASIO")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10,0);

            builder.Property(x => x.DRARAVANPoint)
                .HasColumnName("DRARAVANPoint")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10,0);

            // Downloaded and DateDownloaded have no database default or generation, so the
            // application must write both.
            builder.Property(x => x.Downloaded)
                .HasColumnName("Downloaded")
                .HasColumnType("bit")
                .ValueGeneratedNever();

            builder.Property(x => x.DateDownloaded)
                .HasColumnName("DateDownloaded")
                .HasColumnType("datetime")
                .ValueGeneratedNever();

            builder.Property(x => x.Spare1)
                .HasColumnName("Spare1")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10,0);

            builder.Property(x => x.AuditText)
                .HasColumnName("AuditText")
                .HasColumnType("varchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.DateRequested)
                .HasColumnName("DateRequested")
                .HasColumnType("datetime")
                .ValueGeneratedNever();

            builder.Property(x => x.RequestedBy)
                .HasColumnName("RequestedBy")
                .HasColumnType("varchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            // IssueCommandID alone forms the key.
            builder.HasKey(x => new { x.IssueCommandID });

            // Must stay after the ObjectID mapping above. Configuring the same property a second
            // time overrides the earlier settings, so moving this call earlier would let the
            // numeric(18) mapping win.
            CustomizeConfiguration(builder);
        }

        /// <summary>
        /// Re-maps ObjectID when the model needs wider card numbers. If MaxCardSize returns
        /// 999,999,999,999,999,999, the test fails and the column stays numeric(18). If it returns
        /// 1,000,000,000,000,000,000 (19 digits), the column becomes numeric(20), which is wide
        /// enough for UInt64.MaxValue, 18,446,744,073,709,551,615 (20 digits).
        /// </summary>
        private void CustomizeConfiguration(EntityTypeBuilder<DRARAVANIssueCommand> builder)
        {

			// The null check comes first, so MaxCardSize is never called when no model was
			// supplied.
			if (_model != null && _model.MaxCardSize() > UInt64.Parse("999999999999999999"))
			{
				builder.Property(x => x.ObjectID)
					.HasColumnName("ObjectID")
					.HasColumnType("numeric(20)")
					.ValueGeneratedNever()
					.HasPrecision(20, 0);
			}
		}

		/// <summary>
		/// Leaves _model null, so ObjectID is always mapped as numeric(18).
		/// </summary>
		public DRARAVANIssueCommandConfiguration()
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor, then stores the model that
        /// CustomizeConfiguration consults.
        /// </summary>
        public DRARAVANIssueCommandConfiguration(DraravanFusionModel model) : this()
        {
            _model = model;
        }
    }
}
