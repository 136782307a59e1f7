/*
 * Looks up the doors and the credentials reached through one group's AXIS levels. Both lookups
 * walk the same chain: the group, its access level group rows for this source system, the AXIS
 * levels those rows point to, and then either the doors linked to a level or the level's
 * credentials. The door lookup shapes rows through the AutoMapper configuration and turns failures
 * into localized, logged messages. The credential lookup builds its rows by hand.
 */
using Flex.EntityFrameworkCore;
using Flex.Hardware.Axis.Stores.Abstraction;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using Flex.Common.Stores;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using System.Linq;
using Flex.Hardware.Axis.DataObjects;
using Door = Flex.Hardware.Axis.DataObjects.Door;
using Gurock.SmartInspect;
using Flex.Localization.Liquid;
using Flex.Localization;
using Flex.Authorization;
using static System.String;

namespace Flex.Hardware.Axis.Stores
{
    /// <summary>
    /// Only the door lookup uses the localizer and the logger; the credential lookup reads the
    /// context alone.
    /// </summary>
    public class AccessLevelStore : IAccessLevelStore
    {
        #region Private declarations
        /// <summary>
        /// Supplies the configuration that ProjectTo uses to shape door rows into Door objects.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly DraravanFusionModel _context;
        private readonly ISession<AccessLevelStore> _logger;
        private readonly IOperatorRightsStore _operatorRights;
        /// <summary>
        /// Builds the error messages from Localize keys, filling in the named values passed with
        /// each key.
        /// </summary>
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        #endregion | Private declarations |

        public AccessLevelStore(ISession<AccessLevelStore> logger, DraravanFusionModel context, IMapper mapper, ILiquidStringLocalizer liquidLocalizer, IOperatorRightsStore operatorRights)
        {
            _logger = logger;
            _context = context;
            _mapper = mapper;
            _operatorRights = operatorRights;
            _liquidLocalizer = liquidLocalizer;
        }
        /// <summary>
        /// Returns the doors with OK; database failures become DatabaseError and any other failure
        /// becomes Error, each logged first.
        /// </summary>
        public StoreResult<IEnumerable<Door>> LookupMembers(Guid groupKey)
        {
            try
            {
                // Follows group, then its access level groups for this source system, then levels,
                // then doors holding that level. A door reached through several levels can appear
                // more than once.
                var query = (from G in _context.Groups
                             where G.UniqueKey == groupKey
                             select G into groupResult
                             from ALG in _context.AccessLevelGroups
                             where ALG.GroupID == groupResult.GroupID && ALG.SrcSystem == Globals.SourceSystem
                             select ALG into algResult
                             from AL in _context.AxisLevels
                             where AL.ID == algResult.SSPAccessLevel
                             select AL into alResult
                             from AD in _context.AxisDoors
                             where AD.AccessLevels.Any(al => al.LevelKey == alResult.UniqueKey)
                             select AD).ProjectTo<Door>(_mapper.ConfigurationProvider);
                // The query is materialized here to test for emptiness; the OK branch runs it a
                // second time.
                var search = query.ToList();
                // An unknown group key and a group with no doors both give NotFound.
                if (search.Count == 0)
                {
                    // The message is built from its key with the record type and the group key
                    // that found nothing as its values.
                    var error = _liquidLocalizer[Localize.EAC,
                        recordType => Localize.SELF,
                        recordId => groupKey];
                    return new StoreResult<IEnumerable<Door>>(StoreOperationResult.NotFound, error);
                }
                else
                {
                    return new StoreResult<IEnumerable<Door>>(StoreOperationResult.OK, query.ToList());
                }
            }
            catch (SqlException ex)
            {
                // SqlException derives from DbException, so this catch must stay ahead of the
                // DbException one; the compiler rejects the reverse order.
                var message = _liquidLocalizer[Localize.EMV,
                    operation => Localize.EAC,
                    exception => ex,
                    param => new { groupKey }];
                // The exception is logged with the message, and the caller receives only the
                // message text.
                _logger.LogException(message, ex);
                return new StoreResult<IEnumerable<Door>>(StoreOperationResult.DatabaseError, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[Localize.EAI,
                    operation => Localize.EAC,
                    exception => ex,
                    param => new { groupKey }];
                _logger.LogException(message, ex);
                return new StoreResult<IEnumerable<Door>>(StoreOperationResult.DatabaseError, message);
            }
            catch (Exception ex)
            {
                // Any other exception lands here and yields Error rather than DatabaseError.
                var message = _liquidLocalizer[Localize.EJH,
                    operation => Localize.EAC,
                    exception => ex,
                    param => new { groupKey }];
                _logger.LogException(message, ex);
                return new StoreResult<IEnumerable<Door>>(StoreOperationResult.Error, message);
            }
        }

        /// <summary>
        /// The credentials of the group's AXIS levels, with their cardholders; an unknown group or
        /// one without credentials has none.
        /// </summary>
        public StoreResult<IEnumerable<AccessLevelGroupCredentialMember>> LookupPersonnelCredentialMembers(Guid groupKey)
        {
            // Uses the same join chain as LookupMembers, but follows each level's Credentials
            // instead of its doors and runs the query once. No exception is caught here, so a
            // database failure reaches the caller.
            var members = (from G in _context.Groups
                           where G.UniqueKey == groupKey
                           from ALG in _context.AccessLevelGroups
                           where ALG.GroupID == G.GroupID && ALG.SrcSystem == Globals.SourceSystem
                           from AL in _context.AxisLevels
                           where AL.ID == ALG.SSPAccessLevel
                           from LC in AL.Credentials
                           select new AccessLevelGroupCredentialMember
                           {
                               // Card fields come from the Keycard and person fields from its
                               // Personnel. A null Cardtype becomes 0, and a null KeyNumber stays
                               // null instead of becoming text, while KeyNumber 1234 gives "1234".
                               Active = LC.Keycard.Active,
                               CardType = LC.Keycard.Cardtype ?? 0,
                               Department = LC.Keycard.Personnel.Department,
                               FirstName = LC.Keycard.Personnel.FirstName,
                               LastName = LC.Keycard.Personnel.LastName,
                               LegacyCardNumber = LC.Keycard.KeyNumber == null ? null : LC.Keycard.KeyNumber.ToString(),
                               Location = LC.Keycard.Personnel.Location,
                               CardholderType = LC.Keycard.Personnel.PersonnelType,
                               PersonnelKey = LC.Keycard.Personnel.UniqueKey,
                               CredentialKey = LC.Keycard.UniqueKey
                           }).ToList();

            // Nothing removes duplicates, so a credential linked through two of the group's levels
            // appears twice.
            return new StoreResult<IEnumerable<AccessLevelGroupCredentialMember>>(StoreOperationResult.OK, members);
        }
    }
}
