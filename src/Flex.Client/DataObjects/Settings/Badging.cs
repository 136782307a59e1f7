/*
 * Holds nullable integer badging settings together with a nested issue-code range.
 */
namespace Flex.Client.DataObjects.Settings
{
    public class Badging
    {
        public int? DeactivateCards { get; set; }
        public int? EnableUpdateOnProxCard { get; set; }
        public int? IdBadgingCamType { get; set; }
        public int? TwainSource { get; set; }
        public int? UsingLumenera { get; set; }

        /// <summary>
        /// The property is get-only and filled in when the object is built, so callers edit its
        /// members in place and it is not null on a new instance.
        /// </summary>
        public IssueCode IssueCode { get; } = new IssueCode();
    }
}
