namespace Flex.Hardware.DataObjects.Enumerations
{
    /// <summary>
    /// Values have gaps, for example 1 then 5, so they must not be treated as a dense range or
    /// array index.
    /// </summary>
    public enum SourceSystem
    {
        Mercury = 0,
        Assa = 1,
        Axis = 5,
        Isonas = 9,
        Engage = 13,

        // The names Mercury's maps give the source system of its doors and elevators.
        FlexCore = Mercury,
        Undefined = -1,

        // The names the UI's recent access widget gives the sources of a door's events:
        // network readers (Isonas), OSDP devices (Engage), the others (the core system).
        Network = Isonas,
        OSDPDevice = Engage,
        Unknown = Mercury,
    }
}
