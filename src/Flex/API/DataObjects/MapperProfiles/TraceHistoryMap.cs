/*
 * Defines an AutoMapper profile that converts trace history records in both directions between the
 * Entity Framework composite type and the API data object. AutoMapper reads the profile and
 * applies these member rules whenever either type is mapped to the other. The two maps are mirror
 * images except that the data-object-to-database direction ignores UserID, TenantID and
 * TransactionsId, so those columns are not set from the API object. Most members keep their names,
 * but several are renamed, so a field added to one type must be wired into both maps.
 */
using AutoMapper;
using Flex.EntityFrameworkCore.Composites;
using System.Collections.Generic;
using System.Linq;

namespace Flex.API.DataObjects.MapperProfiles
{
    /// <summary>
    /// The profile holds no state; all of its behaviour comes from the two map registrations in the
    /// constructor.
    /// </summary>
    public class TraceHistoryMap : Profile
    {
        /// <summary>
        /// The first map goes from database to API. The nullable PersonnelKey and CredentialKey are
        /// unwrapped with GetValueOrDefault, so a null key reaches the API as its type's default
        /// value instead of null. The second map goes from API to database and copies those keys
        /// back unchanged. Renamed pairs are EventDateTime and Event, EventTypeIndex and
        /// EventDescriptionId, KeyNumber and CardNumber, PanelTime and Panel, SrcSystem and
        /// SourceSystem, Site and Driver, SSN and EmployeeId, and EmpID and EmployeeNumber.
        /// TenantID and TransactionsId are copied out to Tenant and TransactionId, but they are
        /// ignored on the way back, so the tenant and transaction identifiers of a database entity
        /// cannot be changed through this map.
        /// </summary>
        public TraceHistoryMap()
        {
            //to go from DB to DataObjects
            CreateMap<Flex.EntityFrameworkCore.Composites.TraceHistory, DataObjects.TraceHistory>().IgnoreNullValues()
                .ForMember(p => p.PersonnelKey, m => m.MapFrom(p => p.PersonnelKey.GetValueOrDefault()))
                .ForMember(p => p.Tenant, m => m.MapFrom(p => p.TenantID))
                .ForMember(p => p.TransactionId, m => m.MapFrom(p => p.TransactionsId))
                .ForMember(p => p.Event, m => m.MapFrom(p => p.EventDateTime)) 
                .ForMember(p => p.EventDescriptionId, m => m.MapFrom(p => p.EventTypeIndex))
                .ForMember(p => p.CardNumber, m => m.MapFrom(p => p.KeyNumber))
                .ForMember(p => p.FacilityCode, m => m.MapFrom(p => p.FacilityCode))
                .ForMember(p => p.Panel, m => m.MapFrom(p => p.PanelTime))
                .ForMember(p => p.LastName, m => m.MapFrom(p => p.LastName))
                .ForMember(p => p.FirstName, m => m.MapFrom(p => p.FirstName))
                .ForMember(p => p.TransactionData, m => m.MapFrom(p => p.TransactionData))
                .ForMember(p => p.CameraId, m => m.MapFrom(p => p.CameraID))
                .ForMember(p => p.HardwareDescription, m => m.MapFrom(p => p.HardwareDescription))
                .ForMember(p => p.AddressDescription, m => m.MapFrom(p => p.AddressDescription))
                .ForMember(p => p.TransactionDescription, m => m.MapFrom(p => p.TransactionDescription))
                .ForMember(p => p.CardFlags, m => m.MapFrom(p => p.CardFlags))
                .ForMember(p => p.SourceSystem, m => m.MapFrom(p => p.SrcSystem))
                .ForMember(p => p.CredentialKey, m => m.MapFrom(p => p.CredentialKey.GetValueOrDefault()))
                .ForMember(p => p.PointType, m => m.MapFrom(p => p.PointType))
                .ForMember(p => p.Driver, m => m.MapFrom(p => p.Site))
                .ForMember(p => p.ControllerKey, m => m.MapFrom(p => p.ControllerKey))
                .ForMember(p => p.SubControllerKey, m => m.MapFrom(p => p.SubcontrollerKey))
                .ForMember(p => p.EmployeeId, m => m.MapFrom(p => p.SSN))
                .ForMember(p => p.EmployeeNumber, m => m.MapFrom(p => p.EmpID))
                .ForMember(p => p.HardwareUniqueKey, m => m.MapFrom(p => p.HardwareUniqueKey));
            //to go from DataObjects to DB
            CreateMap<DataObjects.TraceHistory, Flex.EntityFrameworkCore.Composites.TraceHistory>().IgnoreNullValues()
                .ForMember(p => p.PersonnelKey, m => m.MapFrom(p => p.PersonnelKey))
                .ForMember(p => p.UserID, m => m.Ignore())
                .ForMember(p => p.TenantID, m => m.Ignore())
                .ForMember(p => p.TransactionsId, m => m.Ignore())
                .ForMember(p => p.EventDateTime, m => m.MapFrom(p => p.Event))
                .ForMember(p => p.EventTypeIndex, m => m.MapFrom(p => p.EventDescriptionId))
                .ForMember(p => p.KeyNumber, m => m.MapFrom(p => p.CardNumber))
                .ForMember(p => p.FacilityCode, m => m.MapFrom(p => p.FacilityCode))
                .ForMember(p => p.PanelTime, m => m.MapFrom(p => p.Panel))
                .ForMember(p => p.LastName, m => m.MapFrom(p => p.LastName))
                .ForMember(p => p.FirstName, m => m.MapFrom(p => p.FirstName))
                .ForMember(p => p.TransactionData, m => m.MapFrom(p => p.TransactionData))
                .ForMember(p => p.CameraID, m => m.MapFrom(p => p.CameraId))
                .ForMember(p => p.HardwareDescription, m => m.MapFrom(p => p.HardwareDescription))
                .ForMember(p => p.AddressDescription, m => m.MapFrom(p => p.AddressDescription))
                .ForMember(p => p.TransactionDescription, m => m.MapFrom(p => p.TransactionDescription))
                .ForMember(p => p.CardFlags, m => m.MapFrom(p => p.CardFlags))
                .ForMember(p => p.SrcSystem, m => m.MapFrom(p => p.SourceSystem))
                .ForMember(p => p.CredentialKey, m => m.MapFrom(p => p.CredentialKey))
                .ForMember(p => p.PointType, m => m.MapFrom(p => p.PointType))
                .ForMember(p => p.Site, m => m.MapFrom(p => p.Driver))
                .ForMember(p => p.ControllerKey, m => m.MapFrom(p => p.ControllerKey))
                .ForMember(p => p.SubcontrollerKey, m => m.MapFrom(p => p.SubControllerKey))
                .ForMember(p => p.SSN, m => m.MapFrom(p => p.EmployeeId))
                .ForMember(p => p.EmpID, m => m.MapFrom(p => p.EmployeeNumber))
                .ForMember(p => p.HardwareUniqueKey, m => m.MapFrom(p => p.HardwareUniqueKey));
        }
    }
}
