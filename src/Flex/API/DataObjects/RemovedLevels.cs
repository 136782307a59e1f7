namespace Flex.API.DataObjects;

/// <summary>
/// Represents an access level that was removed or ignored by the put access levels endpoint
/// </summary>
public struct RemovedLevels
{
    public int Site { get; set; }
    public int Controller { get; set; }
    public int Key { get; set; }
    public bool IsPrecision { get; set; }
    public bool IsGroup { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// Being a struct, copies of this value are independent; changing one never changes another.
    /// </summary>
    public long Packed { get; set; }
}
