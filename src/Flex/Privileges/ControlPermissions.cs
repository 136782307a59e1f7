using System.Linq.Expressions;
using Flex.Privileges.Extensions;

namespace Flex.Privileges
{
    /// <summary>
    /// Holds the visible and enabled flags for one control. Both default to false until set.
    /// </summary>
    public class ControlPermissions
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        public bool IsEnabled { get; set; }
        
    }
}
