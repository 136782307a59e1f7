/*
 * Holds the profile settings of one credential, a default floor, its floor side and several flags,
 * which OtisStore reads and writes by mapping.
 */
using Flex.Hardware.DataObjects.Enumerations;

namespace Flex.Hardware.Otis.DataObjects;

public class CredentialProfile
{
    public int DefaultFloor { get; set; }
    public FloorSide FloorSide { get; set; }
    public bool Vip { get; set; }
    public bool Vertigo { get; set; }
    public bool SplitGroupOperation { get; set; }
    public bool Vertigo2 { get; set; }
    public bool CartService { get; set; }
    public bool CimOverride { get; set; }
}
