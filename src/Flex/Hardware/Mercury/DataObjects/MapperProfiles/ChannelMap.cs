/*
 * Registers AutoMapper mappings from the channel database record to a channel data object and to
 * hardware tree nodes. The data-object map fills null numeric settings with fixed defaults and
 * builds the address text from the channel number. The tree map sets address, description and key
 * once on the base tree item, and each sized channel node picks those up through IncludeBase, with
 * every sized variant but the plain channel also mapping its controller records.
 */
using AutoMapper;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Mercury.Services;
using ChannelRecord = Flex.EntityFrameworkCore.Channel;

namespace Flex.Hardware.Mercury.DataObjects.MapperProfiles;

public class ChannelMap : Profile
{
    public ChannelMap()
    {
        var treeBuilderFilteredLists = default(TreeBuilderFilteredService);

        // Example: a record with Channel1 = 3 and a null BaudRate maps to Address "Channel: 3" and
        // BaudRate 38400.
        CreateMap<ChannelRecord, DataObjects.Channel>()
            .ForMember(p => p.Address, m => m.MapFrom(p => $"Channel: {p.Channel1}"))
            .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
            .ForMember(p => p.BaudRate, m => m.MapFrom(p => p.BaudRate ?? 38400))
            .ForMember(p => p.ChannelType, m => m.MapFrom(p => p.ChannelType ?? 4))
            .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
            .ForMember(p => p.TimeOut, m => m.MapFrom(p => p.TimeOut ?? 700))
            .ForMember(p => p.IpRetry, m => m.MapFrom(p => p.TCPIPRetry ?? 15000))
            .ForMember(p => p.ModemName, m => m.MapFrom(p => p.ModemName))
            .ForMember(p => p.TlsEncryption, m => m.MapFrom(p => p.TLSEncryption ?? 0))
            .IgnoreNullValues();

        // IncludeAllDerived carries these member settings into mappings whose destination derives
        // from HardwareTreeItem.
        CreateMap<ChannelRecord, HardwareTreeItem>()
            .IncludeAllDerived()
            .ForMember(p => p.Address, m => m.MapFrom(p => $"Channel: {p.Channel1}"))
            .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
            .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey));

        CreateMap<ChannelRecord, TreeBuilder.Channel>()
            .IncludeBase<ChannelRecord, HardwareTreeItem>();

        // Only controllers whose UniqueKey is in the filter's Controllers collection are kept,
        // sorted ascending by Controller1 before mapping.
        CreateMap<ChannelRecord, TreeBuilder.ChannelExtraLarge>()
            .IncludeBase<ChannelRecord, HardwareTreeItem>()
            .ForMember(p => p.Controllers, m => m
                .MapFrom(p => p.ControllerRecords
                    .Where(c => treeBuilderFilteredLists.Controllers.Contains(c.UniqueKey))
                    .OrderBy(o => o.Controller1)));

        // Same controller filtering and ordering as the extra-large node.
        CreateMap<ChannelRecord, TreeBuilder.ChannelLarge>()
            .IncludeBase<ChannelRecord, HardwareTreeItem>()
            .ForMember(p => p.Controllers, m => m
                .MapFrom(p => p.ControllerRecords
                    .Where(c => treeBuilderFilteredLists.Controllers.Contains(c.UniqueKey))
                    .OrderBy(o => o.Controller1)));

        // Same controller filtering and ordering as the extra-large node.
        CreateMap<ChannelRecord, TreeBuilder.ChannelMedium>()
            .IncludeBase<ChannelRecord, HardwareTreeItem>()
            .ForMember(p => p.Controllers, m => m
                .MapFrom(p => p.ControllerRecords
                    .Where(c => treeBuilderFilteredLists.Controllers.Contains(c.UniqueKey))
                    .OrderBy(o => o.Controller1)));

        // Same controller filtering and ordering as the extra-large node.
        CreateMap<ChannelRecord, TreeBuilder.ChannelSmall>()
            .IncludeBase<ChannelRecord, HardwareTreeItem>()
            .ForMember(p => p.Controllers, m => m
                .MapFrom(p => p.ControllerRecords
                    .Where(c => treeBuilderFilteredLists.Controllers.Contains(c.UniqueKey))
                    .OrderBy(o => o.Controller1)));
    }
}
