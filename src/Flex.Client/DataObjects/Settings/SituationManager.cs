/*
 * Groups situation-manager settings: three nullable values, where null means unset, plus
 * description and text sub-objects created with each instance and never replaced.
 */
#region Using Directives


using Flex.Shared;



#endregion Using Directives

namespace Flex.Client.DataObjects.Settings
{
    public class SituationManager
    {
        public bool? UseSituationManager { get; set; }
        public int? UseHostMacro { get; set; }
        public int? ThreatLevel {get; set;}
        public ManagerDescription ManagerDescriptions { get; } = new ManagerDescription();
        public ManagerText ManagerText { get; } = new ManagerText();
    }
}
