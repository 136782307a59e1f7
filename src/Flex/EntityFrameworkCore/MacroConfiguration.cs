/*
 * Maps the Macro entity to the Macros table for EF Core. Rows are keyed by the pair MacroLink and
 * CommandNumber, and nothing is generated by EF or the database. The ten ActionParm columns
 * default to -1 in the database, and ActionData holds a string of up to 255 characters.
 */
#nullable disable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Flex.Database.CommandDefinition;
using Flex.Database.BaseClasses;
using Flex.Database.LiftEntities;
using Flex.Database.LogEntities;


namespace Flex.EntityFrameworkCore;
public class MacroConfiguration : IEntityTypeConfiguration<Macro>
{
    public void Configure(EntityTypeBuilder<Macro> builder)
    {
        // Unlike the Kone tables, this name has no dot and sits directly in dbo.
        builder.ToTable("Macros", "dbo");
        
        // Both key columns are required and never generated, so the application chooses every
        // MacroLink and CommandNumber itself.
        builder.Property(x => x.MacroLink).HasColumnName("MacroLink").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.CommandNumber).HasColumnName("CommandNumber").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        // ProcedureNo, ActionType and the ActionParm columns omit IsRequired, so their nullability
        // follows the CLR property types.
        builder.Property(x => x.ProcedureNo).HasColumnName("ProcedureNo").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.ActionType).HasColumnName("ActionType").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        // Generation is set to never, so EF writes each ActionParm value it holds, including 0 or
        // null. The -1 default applies only to inserts that leave the column out, such as SQL run
        // outside EF.
        builder.Property(x => x.ActionParm1).HasColumnName("ActionParm1").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("-1");
        builder.Property(x => x.ActionParm2).HasColumnName("ActionParm2").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("-1");
        builder.Property(x => x.ActionParm3).HasColumnName("ActionParm3").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("-1");
        builder.Property(x => x.ActionParm4).HasColumnName("ActionParm4").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("-1");
        builder.Property(x => x.ActionParm5).HasColumnName("ActionParm5").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("-1");
        builder.Property(x => x.ActionParm6).HasColumnName("ActionParm6").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("-1");
        builder.Property(x => x.ActionParm7).HasColumnName("ActionParm7").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("-1");
        builder.Property(x => x.ActionParm8).HasColumnName("ActionParm8").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("-1");
        builder.Property(x => x.ActionParm9).HasColumnName("ActionParm9").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("-1");
        builder.Property(x => x.ActionParm10).HasColumnName("ActionParm10").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("-1");
        // The max length matches nvarchar(255), so a string of 300 characters does not fit the
        // column.
        builder.Property(x => x.ActionData).HasColumnName("ActionData").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        
        // The pair must be unique, so one MacroLink can have many rows as long as each has a
        // different CommandNumber.
        builder.HasKey(x => new { x.MacroLink,x.CommandNumber });
    }
}
