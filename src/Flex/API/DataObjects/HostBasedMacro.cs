using Flex.API.DataObjects.Enumerations;

namespace Flex.API.DataObjects;

/// <summary>
/// Describes macros that operate on the host
/// </summary>
public class HostBasedMacro
{
    /// <summary>
    /// The macro description
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Macro parameter identifier
    /// </summary>
    public HostBasedMacroType Type { get; set; }

    /// <summary>
    /// Macro parameter description identifier
    /// </summary>
    public int Id { get; set; }
}
