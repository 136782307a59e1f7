/*
 * Registers two AutoMapper type maps that convert between the stored Personnel entity and the
 * Cardholder object used by the API. Reading a row produces a Cardholder with each listed member
 * copied, including the ones whose names already match. The Keycards and Photos collections are
 * left out of that direction and exempted from source-member validation. Writing a Cardholder back
 * copies the renamed fields in reverse. That direction leaves the collections, UserID, Flags,
 * UniqueKey and the create and change dates unassigned, so values sent for them are never copied
 * onto the entity. Because the reverse map ignores null source values, a field the request leaves
 * null keeps whatever the target Personnel already holds.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;
using Flex.API.DataObjects;

namespace Flex.API.DataObjects.MapperProfiles {
    /// <summary>
    /// AutoMapper profile translating between stored Personnel rows and the Cardholder objects the
    /// API returns and accepts; each non-matching name (DLNumber, EMailAddress, SSN, EmpID, DOH,
    /// ZIP, DRARAVANVal*, DRARAVANText*) must be listed in both directions, or that field is silently dropped
    /// one way.
    /// </summary>
    public class CardholderMap : Profile {
        /// <summary>
        /// Both maps are built in the constructor so AutoMapper picks them up whenever this profile
        /// is added to its configuration. The reverse map's null handling only preserves stored
        /// data when the caller maps onto an existing Personnel. For example, mapping a Cardholder
        /// with City "X", Email null and CardholderType null onto a stored row sets City to "X" and
        /// leaves EMailAddress as stored. The PersonnelType resolver falls back to the row's
        /// current PersonnelType. Mapping onto a new Personnel leaves such members at their
        /// defaults. Any Personnel member added without a Cardholder counterpart must be ignored
        /// here, or configuration validation reports it as unmapped.
        /// </summary>
        public CardholderMap() {
            // map to DB _Personnel properties
            CreateMap<Personnel, Cardholder>()
                .ForSourceMember(p => p.Keycards, p => p.DoNotValidate())
                .ForSourceMember(p => p.Photos, p => p.DoNotValidate())
                .ForMember(p => p.Address1, m => m.MapFrom(p => p.Address1))
                .ForMember(p => p.Address2, m => m.MapFrom(p => p.Address2))
                .ForMember(p => p.City, m => m.MapFrom(p => p.City))
                .ForMember(p => p.Company, m => m.MapFrom(p => p.Company))
                .ForMember(p => p.Country, m => m.MapFrom(p => p.Country))
                .ForMember(p => p.Created, m => m.MapFrom(p => p.CreateDate))
                .ForMember(p => p.Department, m => m.MapFrom(p => p.Department))
                .ForMember(p => p.DriversLicenseNumber, m => m.MapFrom(p => p.DLNumber))
                .ForMember(p => p.Email, m => m.MapFrom(p => p.EMailAddress))
                .ForMember(p => p.EmployeeId, m => m.MapFrom(p => p.SSN))
                .ForMember(p => p.EmployeeNumber, m => m.MapFrom(p => p.EmpID))
                .ForMember(p => p.FirstName, m => m.MapFrom(p => p.FirstName))
                .ForMember(p => p.HireDate, m => m.MapFrom(p => p.DOH))
                .ForMember(p => p.HomePhone, m => m.MapFrom(p => p.HomePhone))
                .ForMember(p => p.LastName, m => m.MapFrom(p => p.LastName))
                .ForMember(p => p.Location, m => m.MapFrom(p => p.Location))
                .ForMember(p => p.MiddleName, m => m.MapFrom(p => p.MiddleName))
                .ForMember(p => p.Other, m => m.MapFrom(p => p.Other))
                .ForMember(p => p.CardholderType, m => m.MapFrom(p => p.PersonnelType))
                .ForMember(p => p.ReasonForVisit, m => m.MapFrom(p => p.ReasonForVisit))
                .ForMember(p => p.Site, m => m.MapFrom(p => p.Site))
                .ForMember(p => p.Sponsor, m => m.MapFrom(p => p.Sponsor))
                .ForMember(p => p.State, m => m.MapFrom(p => p.State))
                .ForMember(p => p.TenantId, m => m.MapFrom(p => p.TenantID))
                .ForMember(p => p.Title, m => m.MapFrom(p => p.Title))
                .ForMember(p => p.Token, m => m.MapFrom(p => p.Token))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.Updated, m => m.MapFrom(p => p.LastChangeDate))
                .ForMember(p => p.WorkPhone, m => m.MapFrom(p => p.WorkPhone))
                .ForMember(p => p.Zip, m => m.MapFrom(p => p.ZIP))
                .ForMember(p => p.UserId, m => m.MapFrom(p => p.UserID))
                .ForMember(p => p.CustomNumber1, m => m.MapFrom(p => p.DRARAVANVal1))
                .ForMember(p => p.CustomNumber2, m => m.MapFrom(p => p.DRARAVANVal2))
                .ForMember(p => p.CustomNumber3, m => m.MapFrom(p => p.DRARAVANVal3))
                .ForMember(p => p.CustomText1, m => m.MapFrom(p => p.DRARAVANText1))
                .ForMember(p => p.CustomText2, m => m.MapFrom(p => p.DRARAVANText2))
                .ForMember(p => p.CustomText3, m => m.MapFrom(p => p.DRARAVANText3))
                .ForMember(p => p.CustomText4, m => m.MapFrom(p => p.DRARAVANText4))
                .ForMember(p => p.CustomText5, m => m.MapFrom(p => p.DRARAVANText5))
                .ForMember(p => p.CustomText6, m => m.MapFrom(p => p.DRARAVANText6))
                .ForMember(p => p.CustomText7, m => m.MapFrom(p => p.DRARAVANText7))
                .ForMember(p => p.CustomText8, m => m.MapFrom(p => p.DRARAVANText8))
                .ForMember(p => p.CustomText9, m => m.MapFrom(p => p.DRARAVANText9))
                .ForMember(p => p.CustomText10, m => m.MapFrom(p => p.DRARAVANText10))
                .ForMember(p => p.CustomText11, m => m.MapFrom(p => p.DRARAVANText11))
                .ForMember(p => p.CustomText12, m => m.MapFrom(p => p.DRARAVANText12))
                .ForMember(p => p.CustomText13, m => m.MapFrom(p => p.DRARAVANText13))
                .ForMember(p => p.CustomText14, m => m.MapFrom(p => p.DRARAVANText14))
                .ForMember(p => p.CustomText15, m => m.MapFrom(p => p.DRARAVANText15))
                .ForMember(p => p.CustomText16, m => m.MapFrom(p => p.DRARAVANText16));

            // use custom mappings for the POST and PUT actions on the controller
            CreateMap<Cardholder, Personnel>()
                .ForMember(p => p.Keycards, p => p.Ignore())
                .ForMember(p => p.Photos, p => p.Ignore())
                .ForMember(p => p.UserID, p => p.Ignore())
                .ForMember(p => p.Flags, m => m.Ignore())
                .ForMember(p => p.DNAUSN, m => m.Ignore())      // missing from schema
                .ForMember(p => p.BadgeTemplateID, m => m.Ignore())     // missing from schema
                .ForMember(p => p.AssignedVisitor, m => m.Ignore())
                .ForMember(p => p.LastBadgeTemplate, m => m.Ignore())   // missing from schema
                .ForMember(p => p.Gender, m => m.Ignore())              // missing from schema
                .ForMember(p => p.UniqueKey, m => m.Ignore())
                .ForMember(p => p.CreateDate, m => m.Ignore())
                .ForMember(p => p.LastChangeDate, m => m.Ignore())
                .ForMember(p => p.DLNumber, m => m.MapFrom(p => p.DriversLicenseNumber))
                .ForMember(p => p.EMailAddress, m => m.MapFrom(p => p.Email))
                .ForMember(p => p.SSN, m => m.MapFrom(p => p.EmployeeId))
                .ForMember(p => p.EmpID, m => m.MapFrom(p => p.EmployeeNumber))
                .ForMember(p => p.DOH, m => m.MapFrom(p => p.HireDate))
                .ForMember(p => p.ZIP, m => m.MapFrom(p => p.Zip))
                .ForMember(p => p.PersonnelType, m => m.MapFrom((p, personnel) => p.CardholderType ?? personnel.PersonnelType))
                .ForMember(p => p.DRARAVANVal1, m => m.MapFrom(p => p.CustomNumber1))
                .ForMember(p => p.DRARAVANVal2, m => m.MapFrom(p => p.CustomNumber2))
                .ForMember(p => p.DRARAVANVal3, m => m.MapFrom(p => p.CustomNumber3))
                .ForMember(p => p.DRARAVANText1, m => m.MapFrom(p => p.CustomText1))
                .ForMember(p => p.DRARAVANText2, m => m.MapFrom(p => p.CustomText2))
                .ForMember(p => p.DRARAVANText3, m => m.MapFrom(p => p.CustomText3))
                .ForMember(p => p.DRARAVANText4, m => m.MapFrom(p => p.CustomText4))
                .ForMember(p => p.DRARAVANText5, m => m.MapFrom(p => p.CustomText5))
                .ForMember(p => p.DRARAVANText6, m => m.MapFrom(p => p.CustomText6))
                .ForMember(p => p.DRARAVANText7, m => m.MapFrom(p => p.CustomText7))
                .ForMember(p => p.DRARAVANText8, m => m.MapFrom(p => p.CustomText8))
                .ForMember(p => p.DRARAVANText9, m => m.MapFrom(p => p.CustomText9))
                .ForMember(p => p.DRARAVANText10, m => m.MapFrom(p => p.CustomText10))
                .ForMember(p => p.DRARAVANText11, m => m.MapFrom(p => p.CustomText11))
                .ForMember(p => p.DRARAVANText12, m => m.MapFrom(p => p.CustomText12))
                .ForMember(p => p.DRARAVANText13, m => m.MapFrom(p => p.CustomText13))
                .ForMember(p => p.DRARAVANText14, m => m.MapFrom(p => p.CustomText14))
                .ForMember(p => p.DRARAVANText15, m => m.MapFrom(p => p.CustomText15))
                .ForMember(p => p.DRARAVANText16, m => m.MapFrom(p => p.CustomText16))
                .IgnoreNullValues();
        }
    }
}
