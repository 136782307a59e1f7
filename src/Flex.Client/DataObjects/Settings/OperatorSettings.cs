/*
 * Holds per-operator display preferences; a null DarkMode leaves the choice unset.
 */
namespace Flex.Client.DataObjects.Settings
{
    public class OperatorSettings
    {
        public bool? DarkMode { get; set; }
        /// <summary>
        /// Defaults to a template that pipes personnel through FullName, so a newly built instance
        /// starts with a usable format.
        /// </summary>
        public string NameFormatting { get; set; } = "{{ personnel | FullName }}";
    }
}
