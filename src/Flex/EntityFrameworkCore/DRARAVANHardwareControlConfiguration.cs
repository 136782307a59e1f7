/*
 * Maps the DRARAVANHardwareControl entity onto dbo.DRARAVANHardwareControl with explicit column
 * names, SQL types, nullability and generation rules, keyed on a database-generated
 * HardwareControlID. An optional DraravanFusionModel given to the constructor is kept in a field
 * and read only at the end of Configure. There, CustomizeConfiguration may widen the KeyNumber
 * column from numeric(18) to numeric(20), depending on the model's MaxCardSize. With the
 * parameterless constructor the model is null and the 18-digit mapping stands.
 */
using Flex.LogLib;
using Flex.DatabaseTools;
using HidCheckTool.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
	/// <summary>
	/// Maps DRARAVANHardwareControl to dbo.DRARAVANHardwareControl; KeyNumber may be widened depending on the
	/// model passed in.
	/// </summary>
	public class DRARAVANHardwareControlConfiguration : IEntityTypeConfiguration<DRARAVANHardwareControl>
	{
		/// <summary>
		/// Null when built through the parameterless constructor; CustomizeConfiguration checks for
		/// that before calling into it.
		/// </summary>
		private readonly DraravanFusionModel? _model;

		public DRARAVANHardwareControlConfiguration() : this(null) { }

		public DRARAVANHardwareControlConfiguration(DraravanFusionModel? model)
		{
			_model = model;
		}

		public void Configure(EntityTypeBuilder<DRARAVANHardwareControl> builder)
		{
			builder.ToTable("DRARAVANHardwareControl", "dbo");

			// Generated on add, so the database assigns the key on insert and EF reads it back
			// after saving; entities being added should leave it at its default.
			builder.Property(x => x.HardwareControlID)
				.HasColumnName("HardwareControlID")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedOnAdd()
				.HasPrecision(10,0);

			builder.Property(x => x.DRARAVANSite)
				.HasColumnName("DRARAVANSite")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.DNASSP)
				.HasColumnName("DNASSP")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.CommandOrder)
				.HasColumnName("CommandOrder")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.DRARAVANCommand)
				.HasColumnName("DRARAVANCommand")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.DRARAVANStation)
				.HasColumnName("DRARAVANStation")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.VariableQty)
				.HasColumnName("VariableQty")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			// The nine variable columns are required ints with no default, so each insert writes
			// the entity's values, zeros included.
			builder.Property(x => x.DRARAVANVariable1)
				.HasColumnName("DRARAVANVariable1")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.DRARAVANVariable2)
				.HasColumnName("DRARAVANVariable2")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.DRARAVANVariable3)
				.HasColumnName("DRARAVANVariable3")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.DRARAVANVariable4)
				.HasColumnName("DRARAVANVariable4")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.DRARAVANVariable5)
				.HasColumnName("DRARAVANVariable5")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.DRARAVANVariable6)
				.HasColumnName("DRARAVANVariable6")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.DRARAVANVariable7)
				.HasColumnName("DRARAVANVariable7")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.DRARAVANVariable8)
				.HasColumnName("DRARAVANVariable8")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.DRARAVANVariable9)
				.HasColumnName("DRARAVANVariable9")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			// Required varchar(1000): non-Unicode text of up to 1000 characters, and the NOT NULL
			// column rejects a null string on save.
			builder.Property(x => x.DRARAVANStringData)
				.HasColumnName("DRARAVANStringData")
				.HasColumnType("varchar(1000)")
				.IsRequired()
				.ValueGeneratedNever()
				.HasMaxLength(1000);

			// Both dates are required datetime columns with no default, so the caller must set
			// them before saving.
			builder.Property(x => x.DateSent)
				.HasColumnName("DateSent")
				.HasColumnType("datetime")
				.IsRequired()
				.ValueGeneratedNever();

			builder.Property(x => x.DateRequested)
				.HasColumnName("DateRequested")
				.HasColumnType("datetime")
				.IsRequired()
				.ValueGeneratedNever();

			builder.Property(x => x.RequestedBy)
				.HasColumnName("RequestedBy")
				.HasColumnType("varchar(255)")
				.IsRequired()
				.ValueGeneratedNever()
				.HasMaxLength(255);

			builder.Property(x => x.DRARAVANStatus)
				.HasColumnName("DRARAVANStatus")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			// AuditText, DataSent and KeyNumber are the only properties here not marked required,
			// so their columns accept null.
			builder.Property(x => x.AuditText)
				.HasColumnName("AuditText")
				.HasColumnType("varchar(500)")
				.ValueGeneratedNever()
				.HasMaxLength(500);

			builder.Property(x => x.DataSent)
				.HasColumnName("DataSent")
				.HasColumnType("int")
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			// numeric(18) holds whole numbers up to 999999999999999999, eighteen nines; this
			// mapping is the one used unless CustomizeConfiguration replaces it.
			builder.Property(x => x.KeyNumber)
				.HasColumnName("KeyNumber")
				.HasColumnType("numeric(18)")
				.ValueGeneratedNever()
				.HasPrecision(18,0)
				.HasDefaultValueSql("0");

		builder.HasKey("HardwareControlID");
		// Must stay after the KeyNumber mapping above: configuring the same property again
		// overrides its type and precision, so the later call wins.
		CustomizeConfiguration(builder);
		}

		private void CustomizeConfiguration(EntityTypeBuilder<DRARAVANHardwareControl> builder)
		{
			// The literal is the largest 18-digit value, so a MaxCardSize of 1000000000000000000
			// (nineteen digits) would not fit numeric(18) and triggers the widening, while exactly
			// 999999999999999999 keeps the original mapping.
			if (_model != null && _model.MaxCardSize() > 999999999999999999)
			{
				// numeric(20) holds up to twenty nines; only the type and precision change here,
				// and the default of 0 set earlier on this same property is left in place.
				builder.Property(x => x.KeyNumber)
						.HasColumnName("KeyNumber")
						.HasColumnType("numeric(20)")
						.ValueGeneratedNever()
						.HasPrecision(20, 0);
			}
		}
	}
}
