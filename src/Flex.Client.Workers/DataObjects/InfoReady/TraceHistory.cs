namespace Flex.Client.Workers.DataObjects.InfoReady
{
    using System;


    /// <summary>
    /// A flat record of one history entry, pairing person and card fields with hardware, panel and
    /// transaction fields. Key fields are nullable Guids, so null means no key is present.
    /// </summary>
    public class TraceHistory
    {
        public Guid? PersonnelKey { get; set; }

        public string AddressDescription { get; set; }

        public int CameraId { get; set; }

        public int CardFlags { get; set; }

        /// <summary>
        /// Nullable, unlike Panel below, which always holds a DateTime value, defaulting to
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? Event { get; set; }

        public int EventDescriptionId { get; set; }

        public string FirstName { get; set; }

        public string HardwareDescription { get; set; }

        public string LastName { get; set; }

        public string CardNumber { get; set; }

        public string FacilityCode { get; set; }

        /// <summary>
        /// Virtual, as is EmployeeNumber, so a subclass can override how either is supplied.
        /// </summary>
        public virtual string EmployeeId { get; set; }

        /// <summary>
        /// Nullable int, so an entry can carry no number while EmployeeId stays a string.
        /// </summary>
        public virtual int? EmployeeNumber { get; set; }

        public DateTime Panel { get; set; }

        public int SourceSystem { get; set; }

        public int Tenant { get; set; }

        public string TransactionData { get; set; }

        public string TransactionDescription { get; set; }

        public int TransactionId { get; set; }

        public Guid? CredentialKey { get; set; }

        public int PointType { get; set; }

        public int Driver { get; set; }

        public Guid? ControllerKey { get; set; }

        public Guid? SubControllerKey { get; set; }

        public string HardwareAddress { get; set; }
    }
}
