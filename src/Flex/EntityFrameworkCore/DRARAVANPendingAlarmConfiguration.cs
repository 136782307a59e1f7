/*
 * Maps DRARAVANPendingAlarm onto dbo.DRARAVANPendingAlarms, a table keyed by a database-generated
 * ID. Most columns are nullable and supplied by the application. A few carry SQL defaults, so rows
 * inserted without them still get a value. The text columns here are nvarchar, so they hold
 * Unicode.
 */
using System;
using Flex.ServiceHost.Modules.Dispatch.Models.EF;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class DRARAVANPendingAlarmConfiguration : IEntityTypeConfiguration<DRARAVANPendingAlarm>
{
    public void Configure(EntityTypeBuilder<DRARAVANPendingAlarm> builder)
    {
        builder.ToTable("DRARAVANPendingAlarms", "dbo");

        // Because of ValueGeneratedOnAdd, when ID still holds 0 at insert, EF omits it and reads
        // the value the database assigns back into the entity after SaveChanges.
        builder.Property<int>     (x => x.ID).           HasColumnName("ID").           HasColumnType("int").      IsRequired(true).ValueGeneratedOnAdd ().                            HasPrecision(10, 0);
        builder.Property<int?>    (x => x.AlarmID).      HasColumnName("AlarmID").      HasColumnType("int").                       ValueGeneratedNever ().                            HasPrecision(10, 0);
        // An AlarmFlag left at 0 is stored as 0 whether EF sends the entity's value or the SQL
        // default of 0 fills it, and the default also covers inserts made outside EF. The same
        // holds for Status, StationID and SrcSystem below.
        builder.Property<int>     (x => x.AlarmFlag).    HasColumnName("AlarmFlag").    HasColumnType("int").      IsRequired(true).ValueGeneratedNever ().                            HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property<int?>    (x => x.PackedAddress).HasColumnName("PackedAddress").HasColumnType("int").                       ValueGeneratedNever ().                            HasPrecision(10, 0);
        builder.Property<string>  (x => x.UserName).     HasColumnName("UserName").     HasColumnType("nvarchar(50)").             ValueGeneratedNever ().                            HasMaxLength(50);
        builder.Property<string>  (x => x.DispatchText). HasColumnName("DispatchText").HasColumnType("nvarchar(500)").            ValueGeneratedNever ().                            HasMaxLength(500);
        builder.Property<string>  (x => x.StationName).  HasColumnName("StationName").  HasColumnType("nvarchar(50)").             ValueGeneratedNever ().                            HasMaxLength(50);
        // AcknowledgeDate and Processed stay null until the application sets them, and the
        // database gives them no default.
        builder.Property<DateTime?>(x => x.AcknowledgeDate).HasColumnName("AcknowledgeDate").HasColumnType("datetime").            ValueGeneratedNever ();
        builder.Property<DateTime?>(x => x.Processed).       HasColumnName("Processed").       HasColumnType("datetime").            ValueGeneratedNever ();
        // If DateAdded is left null on insert, EF omits it and the database stamps it with
        // getdate(), the server's local time. A value set beforehand is written as given.
        builder.Property<DateTime?>(x => x.DateAdded).       HasColumnName("DateAdded").       HasColumnType("datetime").            ValueGeneratedOnAdd ()  .HasDefaultValueSql("getdate()");
        builder.Property<int>     (x => x.Status).           HasColumnName("Status").           HasColumnType("int").      IsRequired(true).ValueGeneratedNever ().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property<int>     (x => x.StationID).        HasColumnName("StationID").        HasColumnType("int").      IsRequired(true).ValueGeneratedNever ().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property<int>     (x => x.SrcSystem).        HasColumnName("SrcSystem").        HasColumnType("int").      IsRequired(true).ValueGeneratedNever ().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property<string>  (x => x.HdwAddress).       HasColumnName("HdwAddress").       HasColumnType("nvarchar(20)").             ValueGeneratedNever ().                            HasMaxLength(20);

        builder.HasKey(x => new { x.ID });
    }
}
