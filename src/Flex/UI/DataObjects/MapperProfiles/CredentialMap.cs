/*
 * Configures AutoMapper to turn a Keycard entity into a Credential search object. The numeric
 * CardNumber is computed from a 32-character CardNumber string, or otherwise copied from
 * KeyNumber.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;
using Flex.UI.DataObjects.Search;
using System;

namespace Flex.UI.DataObjects.MapperProfiles
{
	public class CredentialMap : Profile
	{
		/// <summary>
		/// For a 32-character string, the first 14 characters are read as groups of 4, 4 and 6
		/// digits, and the multipliers place the groups side by side. For example, "0012", "0345"
		/// and "000678" give 12×10^10 + 345×10^6 + 678 = 120345000678. The other 18 characters are
		/// ignored, and non-digit text in the first 14 makes Convert.ToUInt64 throw.
		/// </summary>
		public CredentialMap() {
			// Personnel and the DRARAVANReserved fields are excluded from source-member validation. The
			// raw CardNumber string goes to GsaCredential.
			CreateMap<Keycard, Credential>()
				.ForSourceMember(p => p.Personnel, p => p.DoNotValidate())
				.ForSourceMember(p => p.DRARAVANReserved1, p => p.DoNotValidate())
				.ForSourceMember(p => p.DRARAVANReserved2, p => p.DoNotValidate())
				.ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
				.ForMember(p => p.Active, m => m.MapFrom(p => p.Active))
				.ForMember(p => p.HotStamp, m => m.MapFrom(p => p.HotStamp))
				.ForMember(p => p.GsaCredential, m => m.MapFrom(p => p.CardNumber))
				.ForMember(p => p.FacilityCode, m => m.MapFrom(p => p.FacilityCode))
				.ForMember(p => p.Activation, m => m.MapFrom(p => p.StartDate))
				.ForMember(p => p.Expiration, m => m.MapFrom(p => p.StopDate))
				.ForMember(p => p.Mode, m => m.MapFrom(p => p.FCMode))
				.ForMember(p => p.CardNumber, m => m.MapFrom(p => !string.IsNullOrEmpty(p.CardNumber) && p.CardNumber.Length == 32 ? 
					Convert.ToUInt64(p.CardNumber.Substring(0, 4)) * 10000000000 + Convert.ToUInt64(p.CardNumber.Substring(4, 4)) * 1000000 + Convert.ToUInt64(p.CardNumber.Substring(8, 6)) : p.KeyNumber))
				.ForMember(p => p.CardType, m => m.MapFrom(p => p.Cardtype));
		}
	}
}
