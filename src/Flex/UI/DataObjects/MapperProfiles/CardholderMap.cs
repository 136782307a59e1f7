/*
 * Configures AutoMapper to turn a Personnel entity into a Cardholder search object, renaming
 * fields such as EMailAddress to Email and TenantID to TenantId. Related data is flattened: the
 * company name comes from the linked CompanyInformation record, and group memberships become a
 * list of group names.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;
using Flex.UI.DataObjects.Search;
using System.Collections.Generic;
using System.Linq;

namespace Flex.UI.DataObjects.MapperProfiles
{
	public class CardholderMap : Profile
	{
		public CardholderMap() {
			// A null Company becomes 0. Credentials are mapped item by item from Keycards, so the
			// Keycard-to-Credential map in CredentialMap must be registered too.
			CreateMap<Personnel, Cardholder>()
				.ForSourceMember(p => p.Keycards, p => p.DoNotValidate())
				.ForSourceMember(p => p.Photos, p => p.DoNotValidate())
				.ForMember(p => p.Company, m => m.MapFrom(p => p.Company.GetValueOrDefault(0)))
				.ForMember(p => p.CompanyName, m => m.MapFrom(p => p.CompanyInformation.Company1))
				.ForMember(p => p.Department, m => m.MapFrom(p => p.Department))
				.ForMember(p => p.Email, m => m.MapFrom(p => p.EMailAddress))
				.ForMember(p => p.FirstName, m => m.MapFrom(p => p.FirstName))
				.ForMember(p => p.LastName, m => m.MapFrom(p => p.LastName))
				.ForMember(p => p.Location, m => m.MapFrom(p => p.Location))
				.ForMember(p => p.MiddleName, m => m.MapFrom(p => p.MiddleName))
				.ForMember(p => p.Title, m => m.MapFrom(p => p.Title))
				.ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
				.ForMember(p => p.WorkPhone, m => m.MapFrom(p => p.WorkPhone))
				.ForMember(p => p.TenantId, m => m.MapFrom(p => p.TenantID))
				.ForMember(p => p.Credentials, m => m.MapFrom(p => p.Keycards))
				.ForMember(p => p.Groups, m => m.MapFrom(p => p.UserGroups.Select(g => g.Group.GroupName)));
		}
	}
}
