/*
 * Maps AxisActionRule onto dbo's Axis.ActionRules table. Each row is a named rule with an enabled
 * flag, event and filter text, and an optional primary action referenced through PrimaryAction.
 */
using Flex.Model.DependencyInjection.Entities.Actions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;

namespace Flex.EntityFrameworkCore
{
    public class AxisActionRuleConfiguration : IEntityTypeConfiguration<AxisActionRule>
    {
        public void Configure(EntityTypeBuilder<AxisActionRule> builder)
        {
            builder.ToTable("Axis.ActionRules", "dbo");

            // The application must set UniqueKey: ValueGeneratedNever keeps EF Core from leaving
            // it to the newid() default.
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").HasDefaultValueSql("newid()").IsRequired().ValueGeneratedNever();
            // Controller is mapped as a plain uniqueidentifier column with no relationship
            // configured here, so EF Core enforces no link for it.
            builder.Property(x => x.Controller).HasColumnName("Controller").HasColumnType("uniqueidentifier").ValueGeneratedNever();
            builder.Property(x => x.RuleID).HasColumnName("RuleID").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.Name).HasColumnName("Name").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.PrimaryAction).HasColumnName("PrimaryAction").HasColumnType("uniqueidentifier").ValueGeneratedNever();
            builder.Property(x => x.Enabled).HasColumnName("Enabled").HasColumnType("bit").ValueGeneratedNever();
            builder.Property(x => x.StartEvent).HasColumnName("StartEvent").HasColumnType("nvarchar(100)").ValueGeneratedNever().HasMaxLength(100);
            builder.Property(x => x.TopicFilter).HasColumnName("TopicFilter").HasColumnType("nvarchar(100)").ValueGeneratedNever().HasMaxLength(100);
            builder.Property(x => x.MessageFilter).HasColumnName("MessageFilter").HasColumnType("nvarchar(max)").ValueGeneratedNever();

            builder.HasKey(k => new { k.UniqueKey});

            // PrimaryAction is an optional foreign key to AxisAction.UniqueKey. WithMany() gives
            // AxisAction no collection of rules, so rules can only be reached from the rule side.
            builder.HasOne(x => x.Action).WithMany().HasForeignKey(k => k.PrimaryAction).IsRequired(false);
        }
    }
}
