using Flex.Client.DataObjects.Hardware.Enumerations;

namespace Flex.Client.DataObjects.Hardware;

/// <summary>
/// One command that can be sent directly to hardware.
/// </summary>
public class DirectCommand
{
    public Guid UniqueKey { get; set; }

    public string? Name { get; set; }

    public string? Category { get; set; }

    /// <summary>
    /// An enum rather than a bool, so it can express more than two password modes.
    /// </summary>
    public PasswordMode RequirePassword { get; set; }

    /// <summary>
    /// Set by the UI when executing a command.
    /// </summary>
    public bool IsExecuting { get; set; }
}
