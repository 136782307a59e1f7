/*
 * AutoMapper profile that converts company entities to company data objects and back, renaming
 * fields such as Company1 to Name and Zip to Zipcode. Toward the data object it also derives a
 * member count from the company's personnel, using the segregation setting and the operator's
 * tenants. Toward the entity it leaves the key and the rights mask untouched.
 */
using System.Linq;
using AutoMapper;
using Flex.Authorization;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.MapperProfiles
{
    public class CompanyMap : Profile
    {
        public CompanyMap()
        {
            // These null locals are captured by the MemberCount expression, so values passed to
            // ProjectTo under the names context and operatorRights take their place in the query.
            DraravanFusionModel context = null;
            IOperatorRightsStore operatorRights = null;

            // RightsMask is excluded from source-member validation because the data object has no
            // field for it.
            CreateMap<Flex.EntityFrameworkCore.Company, DataObjects.Company>().ForSourceMember(p => p.RightsMask, m => m.DoNotValidate()).ForMember(
                p => p.Address1,
                m => m.MapFrom(p => p.Address1)).ForMember(p => p.Address2, m => m.MapFrom(p => p.Address2)).ForMember(
                p => p.City,
                m => m.MapFrom(p => p.City)).ForMember(p => p.Country, m => m.MapFrom(p => p.Country)).ForMember(
                p => p.State,
                m => m.MapFrom(p => p.State)).ForMember(p => p.Name, m => m.MapFrom(p => p.Company1)).ForMember(
                p => p.UniqueId,
                m => m.MapFrom(p => p.CompanyID)).ForMember(p => p.Zipcode, m => m.MapFrom(p => p.Zip)).ForMember(
                p => p.MemberCount,
                m => m.MapFrom(r => r.Personnels.Count(u =>
                    context.DRARAVANSettings.Any(p => p.StationName == "GLOBALDNA" && p.SettingName == "Uses Segregation" && p.ValueSetting1 == 0) ||
                    context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == operatorRights.ProfileName).Select(p => p.OperatorTenant).Contains(u.TenantID.Value))));

            // The reverse map ignores CompanyID and RightsMask, so the key and the rights cannot
            // be overwritten from the data object.
            CreateMap<DataObjects.Company, Flex.EntityFrameworkCore.Company>().ForMember(p => p.CompanyID, m => m.Ignore()).ForMember(
                p => p.RightsMask,
                m => m.Ignore()).ForMember(p => p.Address1, m => m.MapFrom(p => p.Address1)).ForMember(
                p => p.Address2,
                m => m.MapFrom(p => p.Address2)).ForMember(p => p.City, m => m.MapFrom(p => p.City)).ForMember(
                p => p.Company1,
                m => m.MapFrom(p => p.Name)).ForMember(p => p.Country, m => m.MapFrom(p => p.Country)).ForMember(
                p => p.State,
                m => m.MapFrom(p => p.State)).ForMember(p => p.Zip, m => m.MapFrom(p => p.Zipcode)).IgnoreNullValues();
        }
    }
}
