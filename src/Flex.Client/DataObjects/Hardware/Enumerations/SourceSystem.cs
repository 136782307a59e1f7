namespace Flex.Client.DataObjects.Hardware.Enumerations;

/// <summary>
/// Enumeration of the source systems
/// </summary>
public enum SourceSystem
{
    /// <summary>
    /// Codes are not contiguous; casting a number such as 2 yields an unnamed value.
    /// </summary>
    /// <summary>No particular system: events of every system.</summary>
    None = -1,
    Mercury = 0x00,
    Assa = 0x01,
    Axis = 0x05,
    Isonas = 0x09,
    Engage = 0x0D
}
