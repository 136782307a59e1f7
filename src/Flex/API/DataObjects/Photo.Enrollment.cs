/*
 * Plain data object holding one photo's key, default flag, enrollment type, index and file path.
 */
using System.ComponentModel;

namespace Flex.API.DataObjects
{
    public class Photo
    {
        public Guid UniqueKey { get; set; }

        [DefaultValue(false)]
        public bool Default { get; set; }

        public int? EnrollmentType { get; set; }

        public int? Index { get; set; }

        public string? PhotoPath { get; set; }
        
    }
}
