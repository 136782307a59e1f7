using System;

namespace Flex.EntityFrameworkCore
{
    public class FlexV2Transaction
    {
        public FlexV2Transaction()
        {
        }


        /// <summary>
        /// Identity sierra key
        /// </summary>
        public virtual int TransID { get; set; }



        /// <summary>
        /// SSP TX id (from arxlink/dnadriver)
        /// </summary>
        public virtual int? SSPTransIndex { get; set; }



        /// <summary>
        /// Local panel timestamp
        /// </summary>
        public virtual DateTime? EventDateTime { get; set; }



        /// <summary>
        /// site archive
        /// </summary>
        public virtual int Site { get; set; }



        /// <summary>
        /// Controller TblControllers.ControllerIndex
        /// </summary>
        public virtual int Controller { get; set; }



        /// <summary>
        /// Board 
        /// </summary>
        public virtual int Subcontroller { get; set; }



        /// <summary>
        /// The device connected to that board
        /// </summary>
        public virtual int RDRPTNumber { get; set; }



        /// <summary>
        /// The type of device connected to that board 
        /// </summary>
        public virtual int? PointType { get; set; }



        /// <summary>
        /// Nullable, like most event detail fields here, because not every event reports a source.
        /// </summary>
        public virtual short? Source { get; set; }



        public virtual int? SourceNumber { get; set; }



        public virtual int? TransType { get; set; }



        /// <summary>
        /// Event type identifier
        /// </summary>
        public virtual int? EventTypeIndex { get; set; }



        /// <summary>
        /// Non-nullable columns such as this one default to 0 when a row is built in code without
        /// setting them.
        /// </summary>
        public virtual int TenantID { get; set; }



        public virtual int AntipassbackZone { get; set; }



        public virtual int DistributionMask { get; set; }



        /// <summary>
        /// Stored as decimal, so card numbers wider than an int fit.
        /// </summary>
        public virtual decimal? KeyNumber { get; set; }



        public virtual int ElevatorID { get; set; }



        /// <summary>
        /// Credential (card) last name
        /// </summary>
        public virtual string LastName { get; set; }



        /// <summary>
        /// Credential (card) first name
        /// </summary>
        public virtual string FirstName { get; set; }



        /// <summary>
        /// Keypad entries or other text that the transaction might show
        /// </summary>
        public virtual string TransactionData { get; set; }



        /// <summary>
        /// Camera ID
        /// </summary>
        public virtual int? CameraID { get; set; }



        public virtual bool Display { get; set; }



        public virtual int? CardFlags { get; set; }



        /// <summary>
        /// Reader description
        /// </summary>
        public virtual string HardwareDescription { get; set; }



        /// <summary>
        /// The card facility code
        /// </summary>
        public virtual int? FacilityCode { get; set; }



        /// <summary>
        /// Panelside timestamp
        /// </summary>
        public virtual DateTime? PanelTime { get; set; }



        /// <summary>
        /// Decimal here, whereas HostBasedMacro.PackedAddress is an int, so converting between them
        /// can lose range.
        /// </summary>
        public virtual decimal? PackedAddress { get; set; }



        public virtual int? DNAUSN { get; set; }



        public virtual int? AlarmID { get; set; }



        public virtual string HdwAddr { get; set; }



        public virtual int? UserID { get; set; }



        /// <summary>
        /// DateTime added in SiteServer
        /// </summary>
        public virtual DateTime? DateAdded { get; set; }



        /// <summary>
        /// Source system
        /// </summary>
        public virtual int SrcSystem { get; set; }



        /// <summary>
        /// Card number kept as a string, for values too wide even for KeyNumber.
        /// </summary>
        public virtual string LargeCard { get; set; }



        /// <summary>
        /// very important. this is the connection to the life safety alarms model
        /// </summary>
        public virtual string HdwKey { get; set; }



        /// <summary>
        /// The system supports devices that were referenced with a 32 bit number, and that number was called a key, so EventNumber is a key, since changing to 64 bit we should have changed it to something else like PointKey, but we didn't, so be careful.
        /// </summary>
        public virtual Guid? HdwUniqueKey { get; set; }



        /// <summary>
        /// Driven from a TX code but are persisted so that foxhound can view non-hardware dependent (file loaded) transactions
        /// </summary>
        public virtual string Type { get; set; }



        /// <summary>
        /// Nullable because events that involve no cardholder carry no personnel key.
        /// </summary>
        public virtual Guid? PersonnelKey { get; set; }

    }

}
