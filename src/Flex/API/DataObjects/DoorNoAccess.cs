/*
 * One person lacking door access, with name, optional employee id, cardholder type and key card
 * id, plus optional card number, start date and card type.
 */
using System;

namespace Flex.API.DataObjects
{
    public class DoorNoAccess
    {
        public Guid PersonnelKey { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public int? EmployeeId { get; set; }
        public int CardholderType { get; set; }
        public int KeyCard { get; set; }
        public decimal? CardNumber { get; set; }
        public DateTime? Start { get; set; }
        public int? CardType { get; set; }
    }
}
