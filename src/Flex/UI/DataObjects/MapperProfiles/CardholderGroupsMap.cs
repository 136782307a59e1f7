/*
 * Registers an AutoMapper profile that turns the data-layer Group entity into the UI
 * CardholderGroup, renaming the description and name fields along the way.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;

namespace Flex.UI.DataObjects.MapperProfiles
{
	public class CardholderGroupsMap : Profile
	{
		public CardholderGroupsMap()
		{
			// The source members marked DoNotValidate have no counterpart on CardholderGroup, so
			// configuration validation does not report them as unmapped. GroupRestrictions is what
			// fills TenantId, and UniqueKey is mapped explicitly even though the names already
			// match.
			CreateMap<Group, CardholderGroup>()
				  .ForSourceMember(p => p.Activation, p => { p.DoNotValidate(); })
				  .ForSourceMember(p => p.Deactivation, p => { p.DoNotValidate(); })
				  .ForSourceMember(p => p.EscortCode, p => { p.DoNotValidate(); })
				  .ForSourceMember(p => p.GroupIcon, p => { p.DoNotValidate(); })
				  .ForSourceMember(p => p.GroupOwnerMask, p => { p.DoNotValidate(); })
				  .ForSourceMember(p => p.GroupType, p => { p.DoNotValidate(); })
				  .ForSourceMember(p => p.RightsMask, p => { p.DoNotValidate(); })
				  .ForSourceMember(p => p.SubGroupType, p => { p.DoNotValidate(); })
				  .ForSourceMember(p => p.TSDefault, p => { p.DoNotValidate(); })
				  .ForMember(p => p.Description, m => m.MapFrom(p => p.GroupDescription))
				  .ForMember(p => p.Name, m => m.MapFrom(p => p.GroupName))
				  .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
				  .ForMember(p => p.TenantId, m => m.MapFrom(p => p.GroupRestrictions));
		}
	}
}
