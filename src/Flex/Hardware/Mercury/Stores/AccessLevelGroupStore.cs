/*
 * Lists the personnel credentials assigned to an access level group, found by the group's unique
 * key. PersonnelGroupAccessLevels rows are matched to the group and projected to keycard and
 * cardholder fields in one database query. The result is always wrapped as Success. The
 * constructor stores the injected services and raises the logger to Debug level.
 */
using Flex.Common.Stores;
using Flex.Common;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Microsoft.EntityFrameworkCore;
using System.Linq.DynamicLinq;
using AutoMapper.QueryableExtensions;

using AutoMapper;
using Flex.Authorization;
using LinqKit;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Flex.Localization.Liquid;
using Microsoft.Data.SqlClient;
using Flex.Localization;
using Flex.Hardware.Services.Abstractions;
using Flex.API.Services;

namespace Flex.Hardware.Mercury.Stores
{
    /// <summary>
    /// Holds settings, operator rights and filtering services for access level groups; it lists the
    /// personnel credentials that a group is given to.
    /// </summary>
    public class AccessLevelGroupStore : IAccessLevelGroupStore
    {
        /// <summary>
        /// Session whose level the constructor raises to Debug; the lookup logs its key through it.
        /// </summary>
        private readonly Gurock.SmartInspect.ISession<AccessLevelGroupStore> _logger;
        /// <summary>
        /// EF Core model that the lookup reads PersonnelGroupAccessLevels and Groups from.
        /// </summary>
        private readonly DraravanFusionModel _context;
        private readonly IMapper _mapper;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly ISettingsService _settings;
        private readonly IOperatorRightsStore _operatorRights;
        private readonly IFiltering _filtering;

        public AccessLevelGroupStore(Gurock.SmartInspect.ISession<AccessLevelGroupStore> logger, DraravanFusionModel context, IMapper mapper,
            ILiquidStringLocalizer liquidLocalizer, ISettingsService settings, IOperatorRightsStore operatorRights, IFiltering filtering)
        {
            _logger = logger;
            // Debug level is forced on the injected session so every debug call here is logged.
            _logger.Level = Gurock.SmartInspect.Level.Debug;
            _context = context;
            _mapper = mapper;
            _liquidLocalizer = liquidLocalizer;
            _settings = settings;
            _operatorRights = operatorRights;
            _filtering = filtering;
        }

        /// <summary>
        /// The credentials given the group (PersonnelGroupAccessLevels) with their cardholders; an
        /// unknown group has none.
        /// </summary>
        public StoreResult<IEnumerable<AccessLevelPersonnelCredentialMember>> LookupPersonnelCredentialMembers(Guid groupKey)
        {
            // The key is logged before the query runs, so it is recorded even when the query
            // throws, because this method has no catch and exceptions reach the caller.
            _logger.LogGuid(Gurock.SmartInspect.Level.Debug, "groupKey", groupKey);

            // The Any over Groups becomes a correlated EXISTS, so an assignment row is kept when
            // its GroupID belongs to the group with this unique key. A null Cardtype becomes 0.
            // KeyNumber stays null when absent and otherwise becomes its string form, so 1234
            // gives "1234". ToList runs the query synchronously, without tracking.
            var members = _context.PersonnelGroupAccessLevels.AsNoTracking()
                .Where(p => _context.Groups.Any(g => g.UniqueKey == groupKey && g.GroupID == p.GroupID))
                .Select(p => new AccessLevelPersonnelCredentialMember
                {
                    Active = p.Keycard.Active,
                    CardType = p.Keycard.Cardtype ?? 0,
                    CredentialId = p.Keycard.KeycardID,
                    Department = p.Keycard.Personnel.Department,
                    FirstName = p.Keycard.Personnel.FirstName,
                    LastName = p.Keycard.Personnel.LastName,
                    LegacyCardNumber = p.Keycard.KeyNumber == null ? null : p.Keycard.KeyNumber.ToString(),
                    Location = p.Keycard.Personnel.Location,
                    CardholderType = p.Keycard.Personnel.PersonnelType,
                    PersonnelKey = p.Keycard.Personnel.UniqueKey,
                    CredentialKey = p.Keycard.UniqueKey
                })
                .ToList();

            // Success is returned for every completed query, including an empty list, so this
            // method never reports a not-found outcome.
            return new StoreResult<IEnumerable<AccessLevelPersonnelCredentialMember>>(StoreOperationResult.Success, members);
        }
    }
}
