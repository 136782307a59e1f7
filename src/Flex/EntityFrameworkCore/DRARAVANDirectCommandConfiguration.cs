/*
 * Tells EF Core how the DRARAVANDirectCommand entity maps onto the dbo.DRARAVANDirectCommands
 * table. Each property gets an explicit column name, SQL type, nullability and generation rule,
 * and a single-column key is set last. Configure only records metadata on the builder and does no
 * database work itself.
 */
using Flex.LogLib;
using Flex.DatabaseTools;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
	/// <summary>
	/// Maps DRARAVANDirectCommand to dbo.DRARAVANDirectCommands; column names and types here must match the
	/// existing table, since none are derived by convention.
	/// </summary>
	public class DRARAVANDirectCommandConfiguration : IEntityTypeConfiguration<DRARAVANDirectCommand>
	{
		public void Configure(EntityTypeBuilder<DRARAVANDirectCommand> builder)
		{
			builder.ToTable("DRARAVANDirectCommands", "dbo");

			// The key is never generated, so each new row must carry a DirectCommandID set by the
			// caller; precision 10 matches the ten digits of int's largest value, 2147483647.
			builder.Property(x => x.DirectCommandID)
				.HasColumnName("DirectCommandID")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			// Generated on add with a SQL default of 0: while the entity still holds false, the
			// CLR default, EF leaves the column out of the INSERT and the database writes 0,
			// whereas true is sent as given.
			builder.Property(x => x.PasswordProtected)
				.HasColumnName("PasswordProtected")
				.HasColumnType("bit")
				.IsRequired()
				.ValueGeneratedOnAdd()
				.HasDefaultValueSql("0");

			// varchar stores non-Unicode text, unlike Category below; the 50-character limit
			// appears in both the column type and HasMaxLength so the model agrees with the table.
			builder.Property(x => x.ProfileName)
				.HasColumnName("ProfileName")
				.HasColumnType("varchar(50)")
				.IsRequired()
				.ValueGeneratedNever()
				.HasMaxLength(50);

			builder.Property(x => x.ValidStation)
				.HasColumnName("ValidStation")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.DirectCommandSize)
				.HasColumnName("DirectCommandSize")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.RightsMask)
				.HasColumnName("RightsMask")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			// The six UsesParameter and four UsesLine flags are required bits with no default, so
			// each insert writes whatever value the entity holds.
			builder.Property(x => x.UsesParameter1)
				.HasColumnName("UsesParameter1")
				.HasColumnType("bit")
				.IsRequired()
				.ValueGeneratedNever();

			builder.Property(x => x.UsesParameter2)
				.HasColumnName("UsesParameter2")
				.HasColumnType("bit")
				.IsRequired()
				.ValueGeneratedNever();

			builder.Property(x => x.UsesParameter3)
				.HasColumnName("UsesParameter3")
				.HasColumnType("bit")
				.IsRequired()
				.ValueGeneratedNever();

			builder.Property(x => x.UsesParameter4)
				.HasColumnName("UsesParameter4")
				.HasColumnType("bit")
				.IsRequired()
				.ValueGeneratedNever();

			builder.Property(x => x.UsesParameter5)
				.HasColumnName("UsesParameter5")
				.HasColumnType("bit")
				.IsRequired()
				.ValueGeneratedNever();

			builder.Property(x => x.UsesParameter6)
				.HasColumnName("UsesParameter6")
				.HasColumnType("bit")
				.IsRequired()
				.ValueGeneratedNever();

			builder.Property(x => x.UsesLine1)
				.HasColumnName("UsesLine1")
				.HasColumnType("bit")
				.IsRequired()
				.ValueGeneratedNever();

			builder.Property(x => x.UsesLine2)
				.HasColumnName("UsesLine2")
				.HasColumnType("bit")
				.IsRequired()
				.ValueGeneratedNever();

			builder.Property(x => x.UsesLine3)
				.HasColumnName("UsesLine3")
				.HasColumnType("bit")
				.IsRequired()
				.ValueGeneratedNever();

			builder.Property(x => x.UsesLine4)
				.HasColumnName("UsesLine4")
				.HasColumnType("bit")
				.IsRequired()
				.ValueGeneratedNever();

			// The title and both spare text columns are required, so the NOT NULL table column
			// rejects a null string when the entity is saved.
			builder.Property(x => x.DirectComandTitle)
				.HasColumnName("DirectComandTitle")
				.HasColumnType("varchar(250)")
				.IsRequired()
				.ValueGeneratedNever()
				.HasMaxLength(250);

			builder.Property(x => x.DirCmdSpareTxt1)
				.HasColumnName("DirCmdSpareTxt1")
				.HasColumnType("varchar(250)")
				.IsRequired()
				.ValueGeneratedNever()
				.HasMaxLength(250);

			builder.Property(x => x.DirCmdSpareTxt2)
				.HasColumnName("DirCmdSpareTxt2")
				.HasColumnType("varchar(250)")
				.IsRequired()
				.ValueGeneratedNever()
				.HasMaxLength(250);

			builder.Property(x => x.DirCmdSpareVal1)
				.HasColumnName("DirCmdSpareVal1")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.DirCmdSpareVal2)
				.HasColumnName("DirCmdSpareVal2")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.DirCmdSpareVal3)
				.HasColumnName("DirCmdSpareVal3")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			builder.Property(x => x.DirCmdSpareVal4)
				.HasColumnName("DirCmdSpareVal4")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0);

			// newid() fills this column when EF leaves it out of the INSERT, as it does for a
			// generated-on-add property that still holds its CLR default; a Guid set on the entity
			// beforehand is written as is.
			builder.Property(x => x.UniqueKey)
				.HasColumnName("UniqueKey")
				.HasColumnType("uniqueidentifier")
				.IsRequired()
				.ValueGeneratedOnAdd()
				.HasDefaultValueSql("newid()");

			// Generation is set to never before the default is added, so EF writes the entity's
			// value on insert, and the SQL default of 0 only matters to inserts that skip this
			// column.
			builder.Property(x => x.PasswordMode)
				.HasColumnName("PasswordMode")
				.HasColumnType("int")
				.IsRequired()
				.ValueGeneratedNever()
				.HasPrecision(10,0)
				.HasDefaultValueSql("0");

			// CmdPassword and Category are not marked required, so their columns accept null.
			builder.Property(x => x.CmdPassword)
				.HasColumnName("CmdPassword")
				.HasColumnType("varchar(255)")
				.ValueGeneratedNever()
				.HasMaxLength(255);

			builder.Property(x => x.Category)
				.HasColumnName("Category")
				.HasColumnType("nvarchar(255)")
				.ValueGeneratedNever()
				.HasMaxLength(255);

		// The key is named by string, so renaming DirectCommandID on the entity also means
		// changing this string, or model building fails.
		builder.HasKey("DirectCommandID");
		}
	}
}
