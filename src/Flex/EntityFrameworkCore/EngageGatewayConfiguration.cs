/*
 * Maps EngageGateway onto the dbo table named Engage.Gateway, where each gateway is identified by
 * its Site and ID pair. Most identity and network columns are optional strings with fixed lengths.
 * Protocol, interface, addressing and keep-alive settings are required integers or bits. Besides
 * the primary key, the mapping links each gateway to a site through SiteReference, and to its
 * doors through SiteReference together with ID. Those values therefore act as join keys and not
 * only as data.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class EngageGatewayConfiguration : IEntityTypeConfiguration<EngageGateway>
{
    public void Configure(EntityTypeBuilder<EngageGateway> builder)
    {
        builder.ToTable("Engage.Gateway", schema: "dbo");
        builder.Property(x => x.Site)
            .HasColumnType("int")
            .HasColumnName("Site")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.ID)
            .HasColumnType("int")
            .HasColumnName("ID")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.Name)
            .HasColumnType("nvarchar(50)")
            .HasColumnName("Name")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.Description)
            .HasColumnType("nvarchar(255)")
            .HasColumnName("Description")
            .ValueGeneratedNever()
            .HasMaxLength(255);

        builder.Property(x => x.TimeZoneId)
            .HasColumnType("varchar(50)")
            .HasColumnName("TimeZoneId")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.DaylightSavings)
            .HasColumnType("bit")
            .HasColumnName("DaylightSavings")
            .IsRequired()
            .ValueGeneratedNever();

        // The property names are Pascal case, but these network settings map to snake_case
        // columns, so renaming a property leaves its column name unchanged.
        builder.Property(x => x.HostProtocol)
            .HasColumnType("int")
            .HasColumnName("host_protocol")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.SshEnable)
            .HasColumnType("bit")
            .HasColumnName("ssh_enable")
            .IsRequired()
            .ValueGeneratedNever();

        builder.Property(x => x.InterfaceId)
            .HasColumnType("int")
            .HasColumnName("interface_id")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.InterfaceEnable)
            .HasColumnType("bit")
            .HasColumnName("interface_enable")
            .IsRequired()
            .ValueGeneratedNever();

        builder.Property(x => x.AddressingMethod)
            .HasColumnType("int")
            .HasColumnName("addressing_method")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        // A dotted IPv4 address needs at most 15 characters, as in 255.255.255.255. This column
        // allows 20, while the gateway, mask and DNS columns below stop at 15.
        builder.Property(x => x.IpAddress)
            .HasColumnType("varchar(20)")
            .HasColumnName("ip_address")
            .ValueGeneratedNever()
            .HasMaxLength(20);

        builder.Property(x => x.GatewayAddress)
            .HasColumnType("varchar(15)")
            .HasColumnName("gateway_address")
            .ValueGeneratedNever()
            .HasMaxLength(15);

        builder.Property(x => x.SubnetMask)
            .HasColumnType("varchar(15)")
            .HasColumnName("subnet_mask")
            .ValueGeneratedNever()
            .HasMaxLength(15);

        builder.Property(x => x.DnsAddress)
            .HasColumnType("varchar(15)")
            .HasColumnName("dns_address")
            .ValueGeneratedNever()
            .HasMaxLength(15);

        builder.Property(x => x.DnsAddressAlt)
            .HasColumnType("varchar(15)")
            .HasColumnName("dns_address_alt")
            .ValueGeneratedNever()
            .HasMaxLength(15);

        builder.Property(x => x.ServerUrl)
            .HasColumnType("varchar(64)")
            .HasColumnName("server_url")
            .ValueGeneratedNever()
            .HasMaxLength(64);

        builder.Property(x => x.CaServerUrl)
            .HasColumnType("varchar(64)")
            .HasColumnName("ca_server_url")
            .ValueGeneratedNever()
            .HasMaxLength(64);

        builder.Property(x => x.KeepAliveTime)
            .HasColumnType("int")
            .HasColumnName("keep_alive_time")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        // SiteReference is also the column that both relationships below join on, so its
        // 37-character width must match the referenced site and door columns.
        builder.Property(x => x.SiteReference)
            .HasColumnType("varchar(37)")
            .HasColumnName("SiteReference")
            .ValueGeneratedNever()
            .HasMaxLength(37);

        builder.Property(x => x.DeviceReference)
            .HasColumnType("varchar(37)")
            .HasColumnName("DeviceReference")
            .ValueGeneratedNever()
            .HasMaxLength(37);

        builder.Property(x => x.FriendlyName)
            .HasColumnType("varchar(30)")
            .HasColumnName("FriendlyName")
            .ValueGeneratedNever()
            .HasMaxLength(30);

        builder.Property(x => x.DeviceType)
            .HasColumnType("varchar(5)")
            .HasColumnName("DeviceType")
            .ValueGeneratedNever()
            .HasMaxLength(5);

        builder.Property(x => x.SerialNumberShort)
            .HasColumnType("varchar(16)")
            .HasColumnName("SerialNumberShort")
            .ValueGeneratedNever()
            .HasMaxLength(16);

        builder.Property(x => x.SerialNumberLong)
            .HasColumnType("varchar(32)")
            .HasColumnName("SerialNumberLong")
            .ValueGeneratedNever()
            .HasMaxLength(32);

        builder.Property(x => x.UserName)
            .HasColumnType("varchar(128)")
            .HasColumnName("UserName")
            .ValueGeneratedNever()
            .HasMaxLength(128);

        builder.Property(x => x.Password)
            .HasColumnType("varchar(128)")
            .HasColumnName("Password")
            .ValueGeneratedNever()
            .HasMaxLength(128);

        // Seventeen characters fit a MAC address written as six hex pairs with five separators: 12
        // plus 5.
        builder.Property(x => x.EtherMacAddress)
            .HasColumnType("varchar(17)")
            .HasColumnName("EtherMacAddress")
            .ValueGeneratedNever()
            .HasMaxLength(17);

        builder.Property(x => x.MacAddress)
            .HasColumnType("varchar(17)")
            .HasColumnName("MacAddress")
            .ValueGeneratedNever()
            .HasMaxLength(17);

        // Generation is explicitly turned off, so EF always sends HostMacro on insert, including 0
        // when it is unset. The SQL default of 0 only fills rows inserted outside EF that leave
        // out this column.
        builder.Property(x => x.HostMacro)
            .HasColumnType("int")
            .HasColumnName("HostMacro")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0");

        // Unlike the other columns, UniqueKey is left to the database. When no value has been
        // assigned, newid() supplies the GUID on insert and EF reads the generated value back into
        // the entity.
        builder.Property(x => x.UniqueKey)
            .HasColumnType("uniqueidentifier")
            .HasColumnName("UniqueKey")
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasDefaultValueSql("newid()");

        builder.Property(x => x.FirmwareVersion)
            .HasColumnType("varchar(10)")
            .HasColumnName("FirmwareVersion")
            .ValueGeneratedNever()
            .HasMaxLength(10);

        // The primary key is Site plus ID. This differs from the SiteReference and ID pair that
        // the door relationship below uses as its principal key.
        builder.HasKey("Site", "ID");

        // This is an optional many-to-one link. A gateway's SiteReference matches the site's
        // SiteReference key rather than the site's primary key, and a null SiteReference leaves
        // the gateway without a site.
        builder.HasOne(x => x.EngageSite).WithMany(op => op.EngageGateways).HasForeignKey("SiteReference").HasPrincipalKey("SiteReference").IsRequired(false);
        // Doors point back through SiteReference and GatewayID, which must match this gateway's
        // SiteReference and ID. Using that pair as a principal key makes EF treat it as an
        // alternate key, so the pair has to be unique across gateways.
        builder.HasMany(x => x.EngageDoors).WithOne(op => op.EngageGateway).HasForeignKey("SiteReference", "GatewayID").HasPrincipalKey("SiteReference", "ID").IsRequired(false);
    }
}
