/*
 * An AutoMapper profile that converts each Axis command object into its matching message type, so
 * a message can be built from a command with one Map call. Every map copies Expires. A few also
 * copy Reset, SkipVersionCheck or Purge, and one renames the credential identifier.
 */
using AutoMapper;

using Flex.Hardware.Axis.Commands;

namespace Flex.Hardware.Axis.DataObjects.MapperProfiles
{
    #region Mappers

    public class CommandToMessageMap : Profile
    {
		public CommandToMessageMap()
		{
			CreateMap<ConnectCommand, Connect>()
				.ForMember(p => p.Expires, m => m.MapFrom(p => p.Expires))
				.ForMember(p => p.Reset, m => m.MapFrom(p => p.Reset));

			CreateMap<DisconnectCommand, Disconnect>()
				.ForMember(p => p.Expires, m => m.MapFrom(p => p.Expires));

			CreateMap<DownloadCommand, Download>()
				.ForMember(p => p.Expires, m => m.MapFrom(p => p.Expires));

			// SkipVersionCheck is copied for access levels, actions and rules, and doors, but not
			// for credentials, card formats or time schedules.
			CreateMap<DownloadAccessLevelsCommand, DownloadAccessLevels>()
				.ForMember(p => p.SkipVersionCheck, m => m.MapFrom(p => p.SkipVersionCheck))
				.ForMember(p => p.Expires, m => m.MapFrom(p => p.Expires));

			CreateMap<DownloadActionsAndRulesCommand, DownloadActionsAndRules>()
				.ForMember(p => p.SkipVersionCheck, m => m.MapFrom(p => p.SkipVersionCheck))
				.ForMember(p => p.Expires, m => m.MapFrom(p => p.Expires));

			CreateMap<DownloadCardFormatsCommand, DownloadCardFormats>()
				.ForMember(p => p.Expires, m => m.MapFrom(p => p.Expires))
				.ForMember(p => p.Purge, m => m.MapFrom(p => p.Purge));

			// KeycardId takes its value from CredentialId. Because the names differ, AutoMapper's
			// name convention alone would leave it unset.
			CreateMap<DownloadCredentialCommand, DownloadCredential>()
				.ForMember(p => p.Expires, m => m.MapFrom(p => p.Expires))
				.ForMember(p => p.KeycardId, m => m.MapFrom(p => p.CredentialId));

			CreateMap<DownloadCredentialsCommand, DownloadCredentials>()
				.ForMember(p => p.Expires, m => m.MapFrom(p => p.Expires));

			CreateMap<DownloadDoorsCommand, DownloadDoors>()
				.ForMember(p => p.SkipVersionCheck, m => m.MapFrom(p => p.SkipVersionCheck))
				.ForMember(p => p.Expires, m => m.MapFrom(p => p.Expires));

			CreateMap<DownloadTimeSchedulesCommand, DownloadTimeSchedules>()
				.ForMember(p => p.Expires, m => m.MapFrom(p => p.Expires));
		}
	}

    #endregion Mappers
}
