/*
 * One row of door access for a person. It holds name, department, location and title, the access
 * level with its description and time schedule, and the key card's id, optional number and type,
 * active flag and optional start and stop dates. IsPrecision and IsTemporary are ints, not bools.
 */
using System;

namespace Flex.API.DataObjects
{
    public class DoorAccess
    {
        public int? Tenant { get; set; }
        public Guid PersonnelKey { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Department { get; set; }
        public string Location { get; set; }
        public string Title { get; set; }
        public int AccessLevel { get; set; }
        public string AccessLevelDescription { get; set; }
        public int TimeSchedule { get; set; }
        public int KeyCardId { get; set; }
        public decimal? CardNumber { get; set; }
        public bool CardActive { get; set; }
        public int? CardType { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? Stop { get; set; }
        public int GroupId { get; set; }
        public int IsPrecision { get; set; }
        public int IsTemporary { get; set; }
    }
}
