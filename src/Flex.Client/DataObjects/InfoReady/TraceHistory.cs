/*
 * Flat record for one transaction event tied to a person and credential. It carries the event
 * time, card and facility values, hardware address and description, and the controller and
 * subcontroller keys. All members are plain auto-properties without change tracking.
 */
using Flex.ChangeTracking;
using Newtonsoft.Json;

namespace Flex.Client.DataObjects.InfoReady
{
    public class TraceHistory
    {
        #region Class Properties

        public Guid? PersonnelKey { get; set; }
        public string? AddressDescription { get; set; }
        public int CameraId { get; set; }
        public int CardFlags { get; set; }
        public DateTime? Event { get; set; }
        public int EventDescriptionId { get; set; }
        public string? FirstName { get; set; }
        public string? HardwareDescription { get; set; }
        public string? LastName { get; set; }
        public string? CardNumber { get; set; }
        public string? FacilityCode { get; set; }
        public virtual string? EmployeeId { get; set; }
        public virtual int? EmployeeNumber { get; set; }
        /// <summary>
        /// Unlike the nullable Event, Panel is a non-nullable DateTime and reads as
        /// DateTime.MinValue when never set.
        /// </summary>
        public DateTime Panel { get; set; }
        public int SourceSystem { get; set; }
        public int Tenant { get; set; }
        public string? TransactionData { get; set; }
        public string? TransactionDescription { get; set; }
        public int TransactionId { get; set; }
        public Guid? CredentialKey { get; set; }
        public int PointType { get; set; }
        public int Driver { get; set; }
        public Guid? ControllerKey { get; set; }
        public Guid? SubControllerKey { get; set; }
        public string? HardwareAddress { get; set; }

        #endregion
    }
}
