/*
 * An AutoMapper profile that turns SiteDriver records into two shapes: the DataObjects Driver and
 * the TreeBuilder Driver. The TreeBuilder shape is extended by four sized variants that reuse its
 * rules and add channels ordered by ChannelID.
 */
namespace Flex.Hardware.Mercury.DataObjects.MapperProfiles;

using AutoMapper;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Mercury.TreeBuilder;
using System.Linq;

public class DriverMap : Profile
{
    public DriverMap()
    {
        // Disabled is the inverse of SiteEnabled, and Address prefixes Site with "Driver: ".
        CreateMap<SiteDriver, DataObjects.Driver>().IgnoreNullValues()
            .ForMember(p => p.Address, m => m.MapFrom(p => $"Driver: {p.Site}"))
            .ForMember(p => p.Name, m => m.MapFrom(p => p.SiteName))
            .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
            .ForMember(p => p.Description, m => m.MapFrom(p => p.SiteDescription))
            .ForMember(p => p.Disabled, m => m.MapFrom(p => !p.SiteEnabled));

        // Description uses the first non-blank value of SiteDescription and SiteName, then
        // SiteLocation. For example, a description of "  " with the name "Pump" gives "Pump".
        CreateMap<SiteDriver, TreeBuilder.Driver>().IgnoreNullValues()
            .ForMember(p => p.Address, m => m.MapFrom(p => $"Driver: {p.Site}"))
            .ForMember(p => p.Description, m => m.MapFrom(p => string.IsNullOrWhiteSpace(p.SiteDescription) ? (string.IsNullOrWhiteSpace(p.SiteName) ? p.SiteLocation : p.SiteName) : p.SiteDescription))
            .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey));

        // IncludeBase inherits the Address, Description and UniqueKey rules above, and channels
        // are sorted by ascending ChannelID.
        CreateMap<SiteDriver, DriverSmall>().IncludeBase<SiteDriver, TreeBuilder.Driver>()
                        .ForMember(p => p.Channels, m => m.MapFrom(p => p.Channels.OrderBy(o => o.ChannelID)));

        CreateMap<SiteDriver, DriverMedium>().IncludeBase<SiteDriver, TreeBuilder.Driver>()
                        .ForMember(p => p.Channels, m => m.MapFrom(p => p.Channels.OrderBy(o => o.ChannelID)));

        CreateMap<SiteDriver, DriverLarge>().IncludeBase<SiteDriver, TreeBuilder.Driver>()
                        .ForMember(p => p.Channels, m => m.MapFrom(p => p.Channels.OrderBy(o => o.ChannelID)));

        // Same rules as the other sized variants; only the destination type differs.
        CreateMap<SiteDriver, DriverExtraLarge>().IncludeBase<SiteDriver, TreeBuilder.Driver>()
                        .ForMember(p => p.Channels, m => m.MapFrom(p => p.Channels.OrderBy(o => o.ChannelID)));
    }
}
