using Cake.Frosting;

namespace Flexible.Frosting.Tasks
{
    /// <summary>
    /// Runs every Flex product task, so --install, --uninstall, --start and --Stop act on all
    /// packages.
    /// </summary>
    [TaskName("Default")]
    [IsDependentOn(typeof(FlexApiTask))]
    [IsDependentOn(typeof(FlexCompanionTask))]
    [IsDependentOn(typeof(FlexIdentityTask))]
    [IsDependentOn(typeof(FlexReportsTask))]
    [IsDependentOn(typeof(FlexBuiltInReportsTask))]
    [IsDependentOn(typeof(FlexTacTask))]
    [IsDependentOn(typeof(FlexMqttTask))]
    [IsDependentOn(typeof(FlexRelayTask))]
    public sealed class DefaultTask : FrostingTask<BuildContext>
    {
    }
}
