/*
 * Holds one person's record: name, address, contact and employment details, sixteen DRARAVAN text
 * slots and three value slots, visitor and sponsor fields, create and change times, and a unique
 * key. It has navigations to keycards, photos, user groups, transactions, alarms, company
 * information and a Schindler card. The class is declared as an ILastChangeDate. There is no
 * Equals override, so two instances compare by reference, not by UserID.
 */
using System;
using System.Collections.Generic;
using Flex.EntityFrameworkCore.Filtering;

namespace Flex.EntityFrameworkCore
{
    public partial class Personnel: ILastChangeDate
    {
        /// <summary>
        /// Numeric defaults are zero; DRARAVANVal2 is left null. All navigation lists start empty so a
        /// new person can be given cards, photos and groups before saving.
        /// </summary>
        public Personnel()
        {
            // Company, Flags, EmpID, DRARAVANVal1 and DRARAVANVal3 are nullable, so these
            // assignments make a new person read 0 rather than null for them.
            Company = 0;
            Flags = 0;
            EmpID = 0;
            DRARAVANVal1 = 0;
            DRARAVANVal3 = 0;
            PersonnelType = 0;
            // Only the five collection navigations are created here. CompanyInformation and
            // SchindlerCard stay null until they are assigned or loaded.
            Keycards = new List<Keycard>();
            Photos = new List<Photo>();
            UserGroups = new List<UserGroup>();
            Transactions = new List<Transaction>();
            Alarms = new List<Alarm>();
        }

        /// <summary>
        /// UserID gets no value in the constructor, so it is 0 on a new instance until set.
        /// </summary>
        public virtual int UserID { get; set; }
        public virtual int? TenantID { get; set; }
        public virtual string LastName { get; set; }
        public virtual string FirstName { get; set; }
        /// <summary>
        /// Company holds a plain number, and CompanyInformation is the navigation to the related
        /// Company record. Nothing in this class keeps the two in step.
        /// </summary>
        public virtual int? Company { get; set; }
        public virtual string Address1 { get; set; }
        public virtual string Address2 { get; set; }
        public virtual string City { get; set; }
        public virtual string State { get; set; }
        public virtual string ZIP { get; set; }
        public virtual string Department { get; set; }
        public virtual string HomePhone { get; set; }
        public virtual string WorkPhone { get; set; }
        public virtual string Location { get; set; }
        public virtual string EMailAddress { get; set; }
        public virtual string Title { get; set; }
        public virtual string Site { get; set; }
        public virtual string Country { get; set; }
        public virtual string Other { get; set; }
        public virtual int? Flags { get; set; }
        public virtual string DLNumber { get; set; }
        public virtual string SSN { get; set; }
        public virtual int? EmpID { get; set; }
        public virtual DateTime? DOH { get; set; }
        /// <summary>
        /// None of the sixteen DRARAVANText fields gets a default, so each starts null.
        /// </summary>
        public virtual string DRARAVANText1 { get; set; }
        public virtual string DRARAVANText2 { get; set; }
        public virtual string DRARAVANText3 { get; set; }
        public virtual int? DRARAVANVal1 { get; set; }
        public virtual int? DRARAVANVal2 { get; set; }
        public virtual int? DRARAVANVal3 { get; set; }
        public virtual string MiddleName { get; set; }
        /// <summary>
        /// Unlike Company or EmpID, PersonnelType cannot be null. The constructor's 0 equals its
        /// default value anyway.
        /// </summary>
        public virtual int PersonnelType { get; set; }
        public virtual string DRARAVANText4 { get; set; }
        public virtual string DRARAVANText5 { get; set; }
        public virtual string DRARAVANText6 { get; set; }
        public virtual string DRARAVANText7 { get; set; }
        public virtual string DRARAVANText8 { get; set; }

        // inverse navigation property to User in Keycards records
        public virtual IList<Keycard> Keycards { get; set; }

        /// <summary>
        /// API:ICompanyNode + ICompanyNode.CompanyNode (Company is "invers" to Users -> Personnel usde by API to reference "Company" table)
        /// </summary>
        public virtual Company CompanyInformation { get; set; }

        public virtual IList<Photo> Photos { get; set; }
        public virtual IList<UserGroup> UserGroups { get; set; }
        public virtual IList<Transaction> Transactions { get; set; }
        public virtual IList<Alarm> Alarms { get; set; }
        /// <summary>
        /// API:ISchindlerStationCard
        /// </summary>
        public virtual SchindlerCard SchindlerCard { get; set; }

        /// <summary>
        /// API:INodeDRARAVAN.DNAUSN
        /// </summary>
        public virtual int? DNAUSN {get; set;}

        /// <summary>
        /// API:IBadgeTemplateID
        /// </summary>
        public virtual int? BadgeTemplateID {get; set;}

        /// <summary>
        /// API:IAssignedVisitor.AssignedVisitor
        /// </summary>
        public virtual int? AssignedVisitor {get; set;}

        public virtual string DRARAVANText9 {get; set;}
        public virtual string DRARAVANText10 {get; set;}
        public virtual string DRARAVANText11 {get; set;}
        public virtual string DRARAVANText12 {get; set;}
        public virtual string DRARAVANText13 {get; set;}
        public virtual string DRARAVANText14 {get; set;}
        public virtual string DRARAVANText15 {get; set;}
        public virtual string DRARAVANText16 {get; set;}

        /// <summary>
        /// API:ILastChangeDate
        /// </summary>
        public virtual DateTime? CreateDate {get; set;}
        /// <summary>
        /// This class never sets CreateDate or LastChangeDate. Both keep whatever the caller or the
        /// store assigns, and both start null.
        /// </summary>
        public virtual DateTime? LastChangeDate {get; set;}

        public virtual string LastBadgeTemplate { get; set; }

        /// <summary>
        /// API:IHostVisitStatus
        /// </summary>
        public virtual int? Sponsor {get; set;}
        public virtual string Token {get; set;}

        /// <summary>
        /// API:IHostVisitStatus
        /// </summary>
        public virtual string ReasonForVisit {get; set;}
        
        /// <summary>
        /// API:IHostVisitStatus
        /// </summary>
        public virtual int? Gender { get; set; }
        
        public virtual Guid UniqueKey { get; set; }

        /// <summary>
        /// LastOperator and LastBadgeTemplate are plain strings with no default, so they start
        /// null.
        /// </summary>
        public virtual string LastOperator { get; set; }
    }
}
