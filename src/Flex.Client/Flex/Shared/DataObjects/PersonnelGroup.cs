/*
 * Declares a personnel group record as an interface plus a plain implementation whose properties
 * only get and set, with no validation or logic.
 */
using System;

namespace Flex.Shared.DataObjects
{
    public interface IPersonnelGroup
    {
        Guid UniqueKey { get; set; }

        string Name { get; set; }

        string Description { get; set; }

        /// <summary>
        /// Nothing here ties this count to actual members.
        /// </summary>
        int MemberCount { get; set; }

        /// <summary>
        /// Nullable, so a group may carry no tenant.
        /// </summary>
        int? TenantId { get; set; }
    }

    /// <summary>
    /// A cardholder group, as the API sends it.
    /// </summary>
    public class PersonnelGroup : IPersonnelGroup
    {
        public Guid UniqueKey { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public int MemberCount { get; set; }

        public int? TenantId { get; set; }
    }
}
