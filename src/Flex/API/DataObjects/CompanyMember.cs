/*
 * Summary of one company member: card count, photo flag, cardholder type and user id. FullName is
 * marked with an operator-permission attribute naming the personnel-view and system-reports
 * rights.
 */
using Flex.Authorization;
using Flex.Privileges;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Flex.API.DataObjects
{
    public class CompanyMember
    {
        public virtual int CardCount { get; set; }
        public virtual bool HasPhoto { get; set; } 
        [RequiresOperatorPermission(UserRights.PersonnelView, UserRights.ReportsViewEditSystem)]
        public virtual string FullName { get; set; }
        public virtual int CardholderType { get; set; }
        public virtual int UserId { get; set; }
    }
}
