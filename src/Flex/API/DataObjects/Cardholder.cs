/*
 * Carries cardholder data as the body that the cardholder controller reads on insert and update
 * and returns from its lookup, list, delete and update actions. It holds no logic: every member is
 * a public virtual auto-property with no initializer, so a new instance starts with null in every
 * field.
 */
using System;

namespace Flex.API.DataObjects
{
    /// <summary>
    /// A person who can hold credentials: the API's view of a Personnel row (see CardholderMap).
    /// </summary>
    public class Cardholder
    {
        /// <summary>
        /// Every property is virtual, so a subclass can override any of them. The string properties
        /// have no initializer and stay null when a request body leaves them out.
        /// </summary>
        public virtual string Address1 { get; set; }
        public virtual string Address2 { get; set; }
        /// <summary>
        /// The numeric and date fields are nullable value types, so a value missing from the JSON
        /// body binds as null rather than as zero or DateTime.MinValue.
        /// </summary>
        public virtual int? CardholderType { get; set; }
        public virtual string City { get; set; }
        public virtual int? Company { get; set; }
        public virtual string Country { get; set; }
        /// <summary>
        /// Created and Updated are plain settable values, and nothing in this class fills them.
        /// </summary>
        public virtual DateTime? Created { get; set; }
        public virtual int? CustomNumber1 { get; set; }
        public virtual int? CustomNumber2 { get; set; }
        public virtual int? CustomNumber3 { get; set; }
        public virtual string CustomText1 { get; set; }
        public virtual string CustomText2 { get; set; }
        public virtual string CustomText3 { get; set; }
        public virtual string CustomText4 { get; set; }
        public virtual string CustomText5 { get; set; }
        public virtual string CustomText6 { get; set; }
        public virtual string CustomText7 { get; set; }
        public virtual string CustomText8 { get; set; }
        public virtual string CustomText9 { get; set; }
        public virtual string CustomText10 { get; set; }
        public virtual string CustomText11 { get; set; }
        public virtual string CustomText12 { get; set; }
        public virtual string CustomText13 { get; set; }
        public virtual string CustomText14 { get; set; }
        public virtual string CustomText15 { get; set; }
        public virtual string CustomText16 { get; set; }
        public virtual string Department { get; set; }
        public virtual string DriversLicenseNumber { get; set; }
        public virtual string Email { get; set; }
        public virtual string EmployeeId { get; set; }
        public virtual int? EmployeeNumber { get; set; }
        public virtual string FirstName { get; set; }
        public virtual DateTime? HireDate { get; set; }
        public virtual string HomePhone { get; set; }
        public virtual string LastName { get; set; }
        public virtual string Location { get; set; }
        public virtual string MiddleName { get; set; }
        public virtual string Other { get; set; }
        public virtual string ReasonForVisit { get; set; }
        public virtual string Site { get; set; }
        public virtual int? Sponsor { get; set; }
        public virtual string State { get; set; }
        public virtual int? TenantId { get; set; }
        public virtual string Title { get; set; }
        public virtual string Token { get; set; }
        /// <summary>
        /// UniqueKey is nullable, so a body sent to the insert action may leave it out. The update
        /// action takes its key from the route and passes the body alongside it.
        /// </summary>
        public virtual Guid? UniqueKey { get; set; }
        public virtual DateTime? Updated { get; set; }
        public virtual int? UserId { get; set; }
        public virtual string WorkPhone { get; set; }
        public virtual string Zip { get; set; }
    }
}
