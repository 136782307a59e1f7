/*
 * Assembly-internal holder for two nullable step numbers, both null by default.
 */
namespace Flex.Client.Components.IntroJs.Models;
internal class IntroJsStatus
{
    public int? GoToStep { get; set; }
    public int? GoToStepNumber { get; set; }
}
