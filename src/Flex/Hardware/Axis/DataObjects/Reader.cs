/*
 * Maps an AxisIoInfo onto a flat Reader with AutoMapper. Name and Description are copied directly,
 * and every other field is read from the Configurations list by entry name. Each lookup takes the
 * first entry whose Name equals the key under ordinary string equality. Keys are therefore
 * case-sensitive, and a later entry with the same name is ignored. Text-valued settings get a
 * default when the value is null. The six enum settings go through ToEnum and have no default.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Axis.DataObjects.Enumerations;

namespace Flex.Hardware.Axis.DataObjects;

public class ReaderMap : Profile
{
    public ReaderMap()
    {
        // The defaults are Action "Access", EndOfPin "#", MinPinSize and MaxPinSize "4", and
        // Timeout "PT10S" in ISO 8601 duration form. All are strings, so the int and TimeSpan
        // targets depend on AutoMapper's conversion. Keys do not always match property names:
        // "EndOfPIN", "MinPINSize" and "IdPoint.Hardware.Address" must be edited as literals if
        // renamed.
        CreateMap<AxisIoInfo, Reader>()
            .ForMember(p => p.Action, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "Action")
                                                               .Value ?? "Access"))
            .ForMember(p => p.Area, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "Area")
                                                         .Value))
            .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
            .ForMember(p => p.EndOfPin, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "EndOfPIN")
                                                              .Value
                                                          ?? "#"))
            .ForMember(p => p.HardwareAddress, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "IdPoint.Hardware.Address")
                                                                   .Value))
            .ForMember(p => p.HeartbeatInterval, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "HeartbeatInterval")
                                                                       .Value))
            .ForMember(p => p.Location, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "Location")
                                                             .Value))
            .ForMember(p => p.MaxPinSize, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "MaxPINSize")
                                                               .Value ?? "4"))
            .ForMember(p => p.MinPinSize, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "MinPINSize")
                                                               .Value ?? "4"))
            .ForMember(p => p.Name, m => m.MapFrom(p => p.Name))
            .ForMember(p => p.Timeout, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "Timeout")
                                                             .Value ?? "PT10S"))
            .ForMember(p => p.KeypressType, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "IdPoint.Keypress.Type")
                                                                .Value!.ToEnum<KeypressType>()))
            .ForMember(p => p.LedRelayState, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "IdPoint.Led.Relay.State")
                                                                  .Value!.ToEnum<RelayState>()))
            .ForMember(p => p.LedType, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "IdPoint.Led.Type")
                                                           .Value!.ToEnum<LedType>()))
            .ForMember(p => p.ReaderType, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "IdPoint.Reader.Type")
                                                              .Value!.ToEnum<ReaderType>()))
            .ForMember(p => p.Rs485FdProtocol, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "IdPoint.Rs485.FdProtocol")
                                                                  .Value!.ToEnum<Rs485FdProtocol>()))
            .ForMember(p => p.Rs485HdProtocol, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "IdPoint.Rs485.HdProtocol")
                                                                  .Value!.ToEnum<Rs485HdProtocol>()));
    }
}

/// <summary>
/// Destination of ReaderMap; every property is nullable, so a setting with no value and no default
/// can be left null.
/// </summary>
public class Reader
{
    public string? Action { get; set; }
    public string? Area { get; set; }
    public string? Description { get; set; }
    /// <summary>
    /// Has no default in ReaderMap, unlike Timeout.
    /// </summary>
    public TimeSpan? HeartbeatInterval { get; set; }
    public string? Location { get; set; }
    /// <summary>
    /// Both PIN sizes default to "4". With neither entry set, the minimum equals the maximum,
    /// fixing PIN length at four.
    /// </summary>
    public int? MaxPinSize { get; set; }
    public int? MinPinSize { get; set; }
    public string? Name { get; set; }
    public TimeSpan? Timeout { get; set; }
    /// <summary>
    /// Filled from the "EndOfPIN" key, spelled with capital PIN; falls back to "#".
    /// </summary>
    public string? EndOfPin { get; set; }
    /// <summary>
    /// Read from "IdPoint.Reader.Type" through ToEnum with no fallback, like the other enum-typed
    /// properties below.
    /// </summary>
    public ReaderType? ReaderType { get; set; }
    public Rs485HdProtocol? Rs485HdProtocol { get; set; }
    public Rs485FdProtocol? Rs485FdProtocol { get; set; }
    public LedType? LedType { get; set; }
    public RelayState? LedRelayState { get; set; }
    public KeypressType? KeypressType { get; set; }
    /// <summary>
    /// Filled from "IdPoint.Hardware.Address"; no default is applied.
    /// </summary>
    public string? HardwareAddress { get; set; }
}
