/*
 * Maps the Channel entity onto the dbo.Channels table for EF Core, giving each property its column
 * name and SQL type, an identity key, and two optional relationships: one to a site driver through
 * Site, one to controller records through a composite key.
 */
using Microsoft.EntityFrameworkCore;

namespace Flex.EntityFrameworkCore
{
    
    public class ChannelConfiguration :  Microsoft.EntityFrameworkCore.IEntityTypeConfiguration<Channel>
    {
        public void Configure(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder<Channel> builder)
        {
            builder.ToTable("Channels", "dbo");
            // ChannelID is filled by the database on insert, so a new Channel is saved without it
            // and EF Core reads the generated value back.
            builder.Property(x => x.ChannelID).HasColumnName(@"ChannelID").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10,0);
            // Because of ValueGeneratedNever, EF Core always sends the property's own value on
            // insert, so the SQL default of 0 only fills rows inserted outside EF Core.
            builder.Property(x => x.Site).HasColumnName(@"Site").HasColumnType("int").ValueGeneratedNever().HasDefaultValueSql("0").HasPrecision(10,0);
            builder.Property(x => x.Channel1).HasColumnName(@"Channel").HasColumnType("tinyint").ValueGeneratedNever().HasDefaultValueSql("0").HasPrecision(3,0);
            builder.Property(x => x.ChannelType).HasColumnName(@"ChannelType").HasColumnType("int").ValueGeneratedNever().HasDefaultValueSql("0").HasPrecision(10,0);
            builder.Property(x => x.COMPort).HasColumnName(@"COMPort").HasColumnType("int").ValueGeneratedNever().HasDefaultValueSql("0").HasPrecision(10,0);
            builder.Property(x => x.BaudRate).HasColumnName(@"BaudRate").HasColumnType("int").ValueGeneratedNever().HasDefaultValueSql("0").HasPrecision(10,0);
            builder.Property(x => x.TimeOut).HasColumnName(@"TimeOut").HasColumnType("int").ValueGeneratedNever().HasDefaultValueSql("0").HasPrecision(10,0);
            builder.Property(x => x.TCPIPRetry).HasColumnName(@"TCP_IPRetry").HasColumnType("int").ValueGeneratedNever().HasDefaultValueSql("0").HasPrecision(10,0);
            builder.Property(x => x.ModemName).HasColumnName(@"ModemName").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.RTSControl).HasColumnName(@"RTSControl").HasColumnType("smallint").ValueGeneratedNever().HasDefaultValueSql("0").HasPrecision(5,0);
            builder.Property(x => x.Description).HasColumnName(@"Description").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.RightsMask).HasColumnName(@"RightsMask").HasColumnType("int").ValueGeneratedNever().HasDefaultValueSql("0").HasPrecision(10,0);
            builder.Property(x => x.DNAUSN).HasColumnName(@"DNAUSN").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.TLSEncryption).HasColumnName(@"TLSEncryption").HasColumnType("int").ValueGeneratedNever().HasDefaultValueSql("0").HasPrecision(10,0);
            // UniqueKey is generated by newid() in the database on insert, separately from the
            // integer key.
            builder.Property(x => x.UniqueKey).HasColumnName(@"UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");

            builder.HasKey("ChannelID");






            // The Site column holds the site driver's key; IsRequired(false) lets a channel exist
            // without a site driver.
            builder.HasOne(x => x.SiteDriver).WithMany(op => op.Channels).HasForeignKey("Site").IsRequired(false);


            // This join pairs the channel's Channel column and Site with the controller's
            // ChannelID and Site, not with this table's ChannelID key. EF Core makes (Channel1,
            // Site) an alternate key, so each pair must be unique.
            builder.HasMany(x => x.ControllerRecords).WithOne(op => op.ChannelRecord).HasPrincipalKey("Channel1","Site").HasForeignKey("ChannelID", "Site").IsRequired(false);




        }
    }

}
