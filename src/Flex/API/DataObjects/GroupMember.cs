/*
 * One member of a group, with card count, photo flag, full name, cardholder type and user id.
 */
using Flex.Authorization;
using Flex.Privileges;

namespace Flex.API.DataObjects
{
    public class GroupMember
    {
        public virtual int CardCount { get; set; }
        public virtual bool HasPhoto { get; set; }

        /// <summary>
        /// FullName carries an operator-permission attribute naming both the first-name and
        /// last-name access rights.
        /// </summary>
        [RequiresOperatorPermission(UserRights.AccessByFirstName, UserRights.AccessByLastName)]
        public virtual string FullName { get; set; }
        public virtual int CardholderType { get; set; }

        public virtual int UserId { get; set; }

    }
}
