/*
 * Maps DRARAVANSetting onto dbo.DRARAVANSettings, a row of generic value slots (four ints, one
 * date, four strings) keyed by a database-generated SettingID. Almost every column is NOT NULL, so
 * the application must fill them before saving. An optional OperatorKey links a setting to a
 * DRARAVANOperator. The text columns are varchar, so they store non-Unicode text.
 */
using System;
using Flex.Models;
using Flex.ServiceHost.Modules.System.Models.EF;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class DRARAVANSettingConfiguration : IEntityTypeConfiguration<DRARAVANSetting>
{
    public void Configure(EntityTypeBuilder<DRARAVANSetting> builder)
    {
        builder.ToTable("DRARAVANSettings", "dbo");

        // When SettingID is still 0 at insert, EF omits it and copies the key the database assigns
        // into the entity after SaveChanges.
        builder.Property<int>    (x => x.SettingID).        HasColumnName("SettingID").        HasColumnType("int").        IsRequired(true).ValueGeneratedOnAdd()  .HasPrecision(10, 0);
        // IsRequired makes these string columns NOT NULL, so a null KeyName, SettingName,
        // StationName or OperatorName fails on save, while an empty string is accepted.
        builder.Property<string> (x => x.KeyName).          HasColumnName("KeyName").          HasColumnType("varchar(100)").IsRequired(true).ValueGeneratedNever() .HasMaxLength(100);
        builder.Property<string> (x => x.SettingName).      HasColumnName("SettingName").      HasColumnType("varchar(100)").IsRequired(true).ValueGeneratedNever() .HasMaxLength(100);
        builder.Property<int>    (x => x.SettingType).      HasColumnName("SettingType").      HasColumnType("int").        IsRequired(true).ValueGeneratedNever() .HasPrecision(10, 0);
        builder.Property<int>    (x => x.SettingGroup).     HasColumnName("SettingGroup").     HasColumnType("int").        IsRequired(true).ValueGeneratedNever() .HasPrecision(10, 0);
        builder.Property<int>    (x => x.SettingRestriction).HasColumnName("SettingRestriction").HasColumnType("int").       IsRequired(true).ValueGeneratedNever() .HasPrecision(10, 0);
        builder.Property<string> (x => x.StationName).      HasColumnName("StationName").      HasColumnType("varchar(50)"). IsRequired(true).ValueGeneratedNever().HasMaxLength(50);
        builder.Property<string> (x => x.OperatorName).     HasColumnName("OperatorName").     HasColumnType("varchar(50)").IsRequired(true).ValueGeneratedNever() .HasMaxLength(50);
        builder.Property<int>    (x => x.StationLevel).     HasColumnName("StationLevel").     HasColumnType("int").        IsRequired(true).ValueGeneratedNever() .HasPrecision(10, 0);
        builder.Property<int>    (x => x.OperatorType).     HasColumnName("OperatorType").     HasColumnType("int").        IsRequired(true).ValueGeneratedNever() .HasPrecision(10, 0);
        builder.Property<int>    (x => x.OperatorProfile).  HasColumnName("OperatorProfile").  HasColumnType("int").        IsRequired(true).ValueGeneratedNever() .HasPrecision(10, 0);
        // The four value slots are required ints, so a slot the setting does not use is still
        // stored with whatever the entity holds, which is 0 if it was never set.
        builder.Property<int>    (x => x.ValueSetting1).    HasColumnName("ValueSetting1").    HasColumnType("int").        IsRequired(true).ValueGeneratedNever() .HasPrecision(10, 0);
        builder.Property<int>    (x => x.ValueSetting2).    HasColumnName("ValueSetting2").    HasColumnType("int").        IsRequired(true).ValueGeneratedNever() .HasPrecision(10, 0);
        builder.Property<int>    (x => x.ValueSetting3).    HasColumnName("ValueSetting3").    HasColumnType("int").        IsRequired(true).ValueGeneratedNever() .HasPrecision(10, 0);
        builder.Property<int>    (x => x.ValueSetting4).    HasColumnName("ValueSetting4").    HasColumnType("int").        IsRequired(true).ValueGeneratedNever() .HasPrecision(10, 0);
        // DateSetting is required and mapped to SQL datetime, which accepts dates from 1753
        // onward. An unassigned DateTime is in year 1, outside that range, so the insert is
        // rejected.
        builder.Property<DateTime>(x => x.DateSetting).     HasColumnName("DateSetting").      HasColumnType("datetime").   IsRequired(true).ValueGeneratedNever();
        // The string slots are nullable. StringSetting1 holds up to 1000 characters and the other
        // three up to 250.
        builder.Property<string> (x => x.StringSetting1).   HasColumnName("StringSetting1").   HasColumnType("varchar(1000)").ValueGeneratedNever().HasMaxLength(1000);
        builder.Property<string> (x => x.StringSetting2).   HasColumnName("StringSetting2").   HasColumnType("varchar(250)").ValueGeneratedNever() .HasMaxLength(250);
        builder.Property<string> (x => x.StringSetting3).   HasColumnName("StringSetting3").   HasColumnType("varchar(250)").ValueGeneratedNever() .HasMaxLength(250);
        builder.Property<string> (x => x.StringSetting4).   HasColumnName("StringSetting4").   HasColumnType("varchar(250)").ValueGeneratedNever() .HasMaxLength(250);
        // The column is nullable, so a setting need not belong to an operator.
        builder.Property<Guid?>  (x => x.OperatorKey).      HasColumnName("OperatorKey").      HasColumnType("uniqueidentifier").ValueGeneratedNever();

        builder.HasKey(x => new { x.SettingID });

        // In this optional relationship, OperatorKey is the foreign key to DRARAVANOperator, whose
        // Settings collection gathers the rows that point at it. A null key leaves the setting
        // unattached.
        builder.HasOne(x => x.DRARAVANOperator).WithMany(op => op.Settings).HasForeignKey(x => x.OperatorKey).IsRequired(false);
    }
}
