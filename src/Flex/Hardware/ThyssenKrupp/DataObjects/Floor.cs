/*
 * Holds one floor's number, name, rear-exit flag and the keys of its front and rear unlock time
 * schedules.
 */
namespace Flex.Hardware.ThyssenKrupp.DataObjects;

public class Floor
{
    public int Number { get; set; }

    public string? Name { get; set; }

    public bool HasRearExit { get; set; }

    public Guid FrontUnlockTimeSchedule { get; set; }

    public Guid RearUnlockTimeSchedule { get; set; }

    public Guid UniqueKey { get; set; }
}
