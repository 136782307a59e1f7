/*
 * Maps MPGDetail to dbo.MPGDetail, keyed by (MPGID, PointType, PointNumber) and tied to one MPG.
 * Each row is also the principal for an optional Door, InputPoint and OutputPoint. These are
 * matched through its Site, Controller, SubController and DeviceID columns rather than through its
 * primary key.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class MPGDetailConfiguration :  IEntityTypeConfiguration<MPGDetail>
{
    public void Configure(EntityTypeBuilder<MPGDetail> builder)
    {
        builder.ToTable("MPGDetail", "dbo");

        builder.Property(x => x.MPGID).HasColumnName("MPGID").HasColumnType("int").IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.PointType).HasColumnName("PointType").HasColumnType("int").IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("1");
        builder.Property(x => x.PointNumber).HasColumnName("PointNumber").HasColumnType("int").IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.Controller).HasColumnName("Controller").HasColumnType("int").IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.MPGNo).HasColumnName("MPGNo").HasColumnType("int").IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.SubController).HasColumnName("SubController").HasColumnType("int").IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.DeviceID).HasColumnName("DeviceID").HasColumnType("int").IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.PackedAddress).HasColumnName("PackedAddress").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);

        // One MPG can list the same PointNumber under different PointTypes. For example, (7, 1, 3)
        // and (7, 2, 3) are distinct rows.
        builder.HasKey(new [] {"MPGID", "PointType", "PointNumber"});

        // Mirrors the MPGDetails relationship configured on MPG, so both sides must keep MPGID as
        // the foreign key.
        builder.HasOne(x => x.MPG).WithMany(op => op.MPGDetails).HasForeignKey(new [] {"MPGID"}).IsRequired(true);
        // HasPrincipalKey turns (Site, Controller, DeviceID) into an alternate key, so that triple
        // must be unique and non-null across MPGDetail and cannot change on a tracked entity.
        // Columns pair by position: Site to Site, Controller to SSP and DeviceID to DoorID.
        builder.HasOne(x => x.Door).WithOne(op => op.MPGDetail).HasPrincipalKey(typeof(MPGDetail), new [] {"Site", "Controller", "DeviceID"}).HasForeignKey(typeof(Door), new [] {"Site", "SSP", "DoorID"}).IsRequired(false);
        // Uses a separate four-column alternate key, pairing SubController with Subcontroller and
        // DeviceID with PointNumber. OutputPoint below reuses this same key.
        builder.HasOne(x => x.InputPoint).WithOne(op => op.MPGDetail).HasPrincipalKey(typeof(MPGDetail), new [] {"Site", "Controller", "SubController", "DeviceID"}).HasForeignKey(typeof(InputPoint), new [] {"Site", "Controller", "Subcontroller", "PointNumber"}).IsRequired(false);
        builder.HasOne(x => x.OutputPoint).WithOne(op => op.MPGDetail).HasPrincipalKey(typeof(MPGDetail), new [] {"Site", "Controller", "SubController", "DeviceID"}).HasForeignKey(typeof(OutputPoint), new [] {"Site", "Controller", "Subcontroller", "PointNumber"}).IsRequired(false);
    }

}
