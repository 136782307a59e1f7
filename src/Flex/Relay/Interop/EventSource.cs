namespace Flex.Relay.Interop;

/// <summary>
/// The source system of a driver event (Header.SourceSystem).
/// </summary>
public enum EventSource
{
    ONLINE = 0,
    ALARMDISPLAY = 1,
    DIRECT = 2,
    SYSTEM = 3,
    DATABASE = 4,
    MORPHO = 5,
    TIME = 6,
    SENSOR = 7,
    SMS = 8,
    IEXIMPORT = 9,
    BioVerification = 10,
    BioIdentification = 11,
    GenericInput = 12,
    HESPSPMonitor = 13,
    Integrator = 14,
    LRDMonitor = 15,
    Unknown = 16,
    EventReporter = 17,
}
