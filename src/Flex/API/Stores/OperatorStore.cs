/*
 * Exposes DRARAVANOperator rows as Operator DTOs through AutoMapper and applies insert, update and
 * delete against the shared DraravanFusionModel context. Count, list and lookup queries run
 * untracked and accept filter and ordering text written against DTO property names. Each write
 * works out the administration level of the profile it touches and compares it with the caller's
 * level from IOperatorRightsStore before calling SaveChangesAsync. Every result carries a
 * StoreOperationResult status: Success, Invalid for a missing record or profile, Exception for
 * database errors and for rights or duplicate refusals, and Failed for other exceptions.
 */
#nullable disable
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.API.Enumerations;
using Flex.API.Stores.Abstraction;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.FileSpecification;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Newtonsoft.Json;
using IdentityModel;
using Microsoft.Data.SqlClient;
using System.Data.Common;
using System.Linq.DynamicLinq;

namespace Flex.API.Stores
{
    /// <summary>
    /// Store for operator accounts. Read methods work on DTOs projected from DRARAVANOperator rows.
    /// Write methods check the caller's administration level and whether the record exists before
    /// saving. Database and other failures come back as a StoreResult with a localized message
    /// rather than as an exception.
    /// </summary>
    public class OperatorStore : IOperatorStore
    {
        /// <summary>
        /// Tracked context shared by all methods; DeleteAsync and UpdateAsync depend on its change
        /// tracking for the entity they load.
        /// </summary>
        private readonly DraravanFusionModel _context;

        /// <summary>
        /// Builds the user-facing error text from a resource key plus named values such as
        /// operation, exception and param.
        /// </summary>
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        private readonly ISession<OperatorStore> _logger;

        private readonly IMapper _mapper;

        private readonly IMediator _mediator;

        /// <summary>
        /// Supplies AdminLevel, the caller's level that every write compares against a profile's
        /// level.
        /// </summary>
        private readonly IOperatorRightsStore _operatorRights;

        public OperatorStore(ISession<OperatorStore> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator, IOperatorRightsStore operatorRights, ILiquidStringLocalizer liquidLocalizer)
        {
            _context = context;
            _liquidLocalizer = liquidLocalizer;
            _logger = logger;
            // Sets the session level to Message, the same level that every LogString call in this
            // class uses.
            _logger.Level = Level.Message;
            _mapper = mapper;
            _mediator = mediator;
            _operatorRights = operatorRights;
        }

        public async Task<StoreResult<int>> CountAsync(string where = null)
        {
            // A null filter is logged as well, since the only condition is the logging level.
            _logger.LogString(Level.Message, nameof(where), where);

            // The catch order matters: SqlException derives from DbException, so it must come
            // first to get the SQL-specific message.
            try
            {
                IQueryable<DRARAVANOperator> records = _context.DRARAVANOperators.AsNoTracking();

                // The filter text names Operator DTO properties. The mapper configuration
                // translates them to DRARAVANOperator columns.
                if (!string.IsNullOrEmpty(where))
                    records = records.Where<DRARAVANOperator, Operator>(_mapper.ConfigurationProvider, where);

                // The filter is translated into SQL, so this runs as a single COUNT query on the
                // server.
                var result = await records.CountAsync();

                return new StoreResult<int>(StoreOperationResult.Success, result);
            }
            catch (SqlException ex)
            {
                var error = _liquidLocalizer[Localize.Exception_Service_Sql, operation => Localize.Operator, exception => ex];

                _logger.LogException(error, ex);

                return new StoreResult<int>(StoreOperationResult.Exception, error);
            }
            catch (DbException ex)
            {
                var error = _liquidLocalizer[Localize.Exception_Service_Database, operation => Localize.Operator, exception => ex];

                _logger.LogException(error, ex);

                return new StoreResult<int>(StoreOperationResult.Exception, error);
            }
            catch (Exception ex)
            {
                var error = _liquidLocalizer[Localize.Exception_Service_Other, operation => Localize.Operator, exception => ex];

                _logger.LogException(error, ex);

                // Non-database exceptions, including a malformed filter string, are reported as
                // Failed rather than Exception.
                return new StoreResult<int>(StoreOperationResult.Failed, error);
            }
        }

        public async Task<StoreResult<Operator>> DeleteAsync(string username)
        {
            _logger.LogString(Level.Message, nameof(username), username);

            try
            {
                // Loaded with tracking so that Remove can delete it; SingleOrDefaultAsync throws
                // if more than one row matches, and the general catch turns that into Failed.
                var model = await _context.DRARAVANOperators.SingleOrDefaultAsync(p => p.OperatorUserName == username);

                if (model is null)
                {
                    var error = _liquidLocalizer[Localize.Exception_Store_RecordDoesntExist, recordType => Localize.Operator, param => new { uniqueKey = username }];

                    return new StoreResult<Operator>(StoreOperationResult.Invalid, error);
                }

                // Refuses to delete an operator whose current profile outranks the caller. For
                // example, a profile at level 5 with a caller at 3 is refused, while a profile
                // without a level passes.
                var existingLevel = await AdminLevelOfProfileAsync(model.OperatorProfileName);

                if (existingLevel.HasValue && existingLevel.Value > _operatorRights.AdminLevel)
                {
                    var error = _liquidLocalizer[Localize.Exception_Store_IncorrectAdministrationLevel, recordType => Localize.Operator, param => new { uniqueKey = username, target = existingLevel.Value, current = _operatorRights.AdminLevel }];

                    return new StoreResult<Operator>(StoreOperationResult.Exception, error);
                }

                // Nothing is sent to the database until SaveChangesAsync runs.
                _context.Remove(model);
                _ = await _context.SaveChangesAsync();

                // Maps the removed entity so the caller gets back the operator as it was before
                // the delete.
                var result = _mapper.Map<Operator>(model);

                return new StoreResult<Operator>(StoreOperationResult.Success, result);
            }
            catch (SqlException ex)
            {
                var error = _liquidLocalizer[Localize.Exception_Service_Sql, operation => Localize.Operation_Delete, exception => ex, param => new { uniqueKey = username }];

                _logger.LogException(error, ex);

                return new StoreResult<Operator>(StoreOperationResult.Exception, error);
            }
            catch (DbException ex)
            {
                var error = _liquidLocalizer[Localize.Exception_Service_Database, operation => Localize.Operation_Delete, exception => ex, param => new { uniqueKey = username }];

                _logger.LogException(error, ex);

                return new StoreResult<Operator>(StoreOperationResult.Exception, error);
            }
            catch (Exception ex)
            {
                var error = _liquidLocalizer[Localize.Exception_Service_Other, operation => Localize.Operation_Delete, exception => ex, param => new { uniqueKey = username }];

                _logger.LogException(error, ex);

                return new StoreResult<Operator>(StoreOperationResult.Failed, error);
            }
        }

        /// <summary>
        /// Returns a deferred query and does not execute it, so any database or filter errors
        /// surface when the caller enumerates it rather than through a StoreResult.
        /// </summary>
        public IQueryable<Operator> GetAll(string where = null, string ordering = null)
        {
            _logger.LogString(Level.Message, nameof(where), where);
            // An ordering string is translated through the mapper configuration in the same way as
            // the filter.
            _logger.LogString(Level.Message, nameof(ordering), ordering);

            IQueryable<DRARAVANOperator> records = _context.DRARAVANOperators.AsNoTracking();

            if (!string.IsNullOrEmpty(where))
                records = records.Where<DRARAVANOperator, Operator>(_mapper.ConfigurationProvider, where);

            // Defaults to ordering by username so that paging over the result stays stable when no
            // ordering is given.
            records = string.IsNullOrEmpty(ordering) ? records.OrderBy(p => p.OperatorUserName) : records.OrderBy<DRARAVANOperator, Operator>(_mapper.ConfigurationProvider, ordering);

            // ProjectTo turns the mapping into the SQL select, so only the columns the DTO needs
            // are read.
            return records.ProjectTo<Operator>(_mapper.ConfigurationProvider);
        }

        public async Task<StoreResult<Operator>> InsertAsync(Operator user)
        {
            if (user is null)
                throw new ArgumentNullException(nameof(user));

            // Email and Profile are required because the email claim and the profile level check
            // below both depend on them.
            if (string.IsNullOrEmpty(user.Email))
                throw new ArgumentNullException(nameof(user.Email));

            if (string.IsNullOrEmpty(user.Profile))
                throw new ArgumentNullException(nameof(user.Profile));

            // A missing profile yields a null entity, which is mapped to a null OperatorProfile
            // and handled next.
            var profile = _mapper.Map<OperatorProfile>(await _context.DRARAVANOperatorProfiles.Where(p => p.OperatorProfileName == user.Profile).FirstOrDefaultAsync());

            if (profile is null)
            {
                var error = _liquidLocalizer[Localize.Exception_Store_RecordDoesntExist, recordType => Localize.OperatorProfile, param => new { user, uniqueKey = user.Profile }];

                return new StoreResult<Operator>(StoreOperationResult.Invalid, error);
            }

            // Stops a caller from creating an operator in a profile above their own level. A
            // profile with no AdminLevel is not restricted.
            if (profile.AdminLevel.HasValue && (int)profile.AdminLevel.Value > _operatorRights.AdminLevel)
            {
                var error = _liquidLocalizer[Localize.Exception_Store_IncorrectAdministrationLevel, recordType => Localize.Operator, param => new { user, target = (int)profile.AdminLevel, current = _operatorRights.AdminLevel }];

                return new StoreResult<Operator>(StoreOperationResult.Exception, error);
            }

            // The duplicate username and email checks run before the try block, like the profile
            // lookup, so a database failure here reaches the caller as an exception instead of a
            // StoreResult.
            if (await _context.DRARAVANOperators.AnyAsync(p => p.OperatorUserName == user.Username))
            {
                var error = _liquidLocalizer[Localize.Exception_Store_RecordAlreadyExists, recordType => Localize.Operator, param => new { user, field = "Username", value = user.Username }];

                return new StoreResult<Operator>(StoreOperationResult.Exception, error);
            }

            // Email uniqueness is checked against existing claim rows of type "email", which is
            // the value JwtClaimTypes.Email holds when the claim is added below.
            if (await _context.FlexV2OperatorClaims.AnyAsync(p => p.ClaimType == "email" && p.ClaimValue == user.Email))
            {
                var error = _liquidLocalizer[Localize.Exception_Store_RecordAlreadyExists, recordType => Localize.Operator, param => new { user, field = "Email", value = user.Email }];

                return new StoreResult<Operator>(StoreOperationResult.Exception, error);
            }

            try
            {
                var mapped = _mapper.Map<DRARAVANOperator>(user);

                // Name and email are stored as claim rows attached to the operator, not as
                // operator columns.
                if (!string.IsNullOrEmpty(user.Name))
                    mapped.Claims.Add(new() { ClaimType = JwtClaimTypes.Name, ClaimValue = user.Name });

                // Always true at this point because of the earlier guard; the email claim is
                // therefore always added.
                if (!string.IsNullOrEmpty(user.Email))
                    mapped.Claims.Add(new() { ClaimType = JwtClaimTypes.Email, ClaimValue = user.Email });

                // Gives the new account a random generated password, a CryptoRandom unique id
                // passed through OOFile.DraravanStringEncrypt and prefixed with OE3, so no
                // password is known when the account is created.
                mapped.OperatorPassword = $"OE3{OOFile.DraravanStringEncrypt(CryptoRandom.CreateUniqueId(16, CryptoRandom.OutputFormat.Base64Url))}";
                // A fresh security stamp for the new account.
                mapped.SecurityStamp = Guid.NewGuid().ToString();
                // The assignments from here on reset the counters, lockout flags and logon limits
                // to zero or false, and set the creation, last logon and password reset dates to
                // the local time now.
                mapped.ForceChangePw = false;
                mapped.OperatorAttempts = 0;
                mapped.OperatorCRC = 0;
                mapped.OperatorCreationDate = DateTime.Now;
                mapped.OperatorFailedLogons = 0;
                mapped.OperatorFileCheck = false;
                mapped.OperatorLastLogon = DateTime.Now;
                mapped.OperatorLockedOut = false;
                mapped.OperatorLockout = false;
                mapped.OperatorLockoutHours = 0;
                mapped.OperatorLogonDays = 0;
                mapped.OperatorLogonLimit = 0;
                mapped.OperatorLogons = 0;
                mapped.OperatorSettingsInDB = 0;
                mapped.PasswordResetDate = DateTime.Now;

                _context.Add(mapped);
                // Saves the operator and its claim rows together.
                await _context.SaveChangesAsync();

                var result = _mapper.Map<Operator>(mapped);

                return new StoreResult<Operator>(StoreOperationResult.Success, result);
            }
            catch (DbUpdateException ex)
            {
                // GetBaseException gives the innermost exception, typically the database's own
                // constraint message.
                var error = ex.GetBaseException().Message;

                var userError = _liquidLocalizer[Localize.Exceptions_Service_Claim, operation => Localize.Operation_Insert, exception => error, param => new { user }];

                _logger.LogException(userError, ex);

                return new StoreResult<Operator>(StoreOperationResult.Exception, userError);
            }
            catch (SqlException ex)
            {
                var error = _liquidLocalizer[Localize.Exception_Service_Sql, operation => Localize.Operation_Insert, exception => ex, param => new { user }];

                _logger.LogException(error, ex);

                return new StoreResult<Operator>(StoreOperationResult.Exception, error);
            }
            catch (DbException ex)
            {
                var error = _liquidLocalizer[Localize.Exception_Service_Database, operation => Localize.Operation_Insert, exception => ex, param => new { user }];

                _logger.LogException(error, ex);

                return new StoreResult<Operator>(StoreOperationResult.Exception, error);
            }
            catch (Exception ex)
            {
                var error = _liquidLocalizer[Localize.Exception_Service_Other, operation => Localize.Operation_Insert, exception => ex, param => new { user }];

                _logger.LogException(error, ex);

                return new StoreResult<Operator>(StoreOperationResult.Failed, error);
            }
        }

        public async Task<StoreResult<Operator>> LookupAsync(string username)
        {
            _logger.LogString(Level.Message, nameof(username), username);

            try
            {
                // Projects straight to the DTO, so no entity is tracked or fully loaded;
                // FirstOrDefaultAsync returns the first match if usernames repeat.
                var model = await _context.DRARAVANOperators.AsNoTracking().Where(p => p.OperatorUserName == username).ProjectTo<Operator>(_mapper.ConfigurationProvider).FirstOrDefaultAsync();

                if (model is null)
                {
                    var error = _liquidLocalizer[Localize.Exception_Store_RecordDoesntExist, recordType => Localize.Operator, param => new { uniqueKey = username }];

                    // Unlike the other not-found results, this passes an explicit null value with
                    // the message.
                    return new StoreResult<Operator>(StoreOperationResult.Invalid, null, error);
                }

                return new StoreResult<Operator>(StoreOperationResult.Success, model);
            }
            catch (SqlException ex)
            {
                var error = _liquidLocalizer[Localize.Exception_Service_Sql, operation => Localize.Exception_Store_RecordDoesntExist, exception => ex, param => new { uniqueKey = username }];

                _logger.LogException(error, ex);

                return new StoreResult<Operator>(StoreOperationResult.Exception, error);
            }
            catch (DbException ex)
            {
                var error = _liquidLocalizer[Localize.Exception_Service_Database, operation => Localize.Exception_Store_RecordDoesntExist, exception => ex, param => new { uniqueKey = username }];

                _logger.LogException(error, ex);

                return new StoreResult<Operator>(StoreOperationResult.Exception, error);
            }
            catch (Exception ex)
            {
                var error = _liquidLocalizer[Localize.Exception_Service_Other, operation => Localize.Exception_Store_RecordDoesntExist, exception => ex, param => new { uniqueKey = username }];

                _logger.LogException(error, ex);

                return new StoreResult<Operator>(StoreOperationResult.Failed, error);
            }
        }

        public async Task<StoreResult<Operator>> UpdateAsync(string username, Operator user)
        {
            _logger.LogString(Level.Message, nameof(username), username);

            // Same guards as InsertAsync; they throw before any logging of failure or StoreResult
            // is produced.
            if (user is null)
                throw new ArgumentNullException(nameof(user));

            if (string.IsNullOrEmpty(user.Email))
                throw new ArgumentNullException(nameof(user.Email));

            if (string.IsNullOrEmpty(user.Profile))
                throw new ArgumentNullException(nameof(user.Profile));

            var profile = _mapper.Map<OperatorProfile>(await _context.DRARAVANOperatorProfiles.Where(p => p.OperatorProfileName == user.Profile).FirstOrDefaultAsync());

            if (profile is null)
            {
                var error = _liquidLocalizer[Localize.Exception_Store_RecordDoesntExist, recordType => Localize.OperatorProfile, param => new { user, uniqueKey = user.Profile }];

                return new StoreResult<Operator>(StoreOperationResult.Invalid, error);
            }

            // First check: the caller may not move an operator into a profile ranked above their
            // own level.
            if (profile.AdminLevel.HasValue && (int)profile.AdminLevel.Value > _operatorRights.AdminLevel)
            {
                var error = _liquidLocalizer[Localize.Exception_Store_IncorrectAdministrationLevel, recordType => Localize.Operator, param => new { user, target = (int)profile.AdminLevel, current = _operatorRights.AdminLevel }];

                return new StoreResult<Operator>(StoreOperationResult.Exception, error);
            }

            try
            {
                // Tracked load; the mapper copies the DTO onto this instance so that change
                // tracking can detect what differs.
                var current = await _context.DRARAVANOperators.SingleOrDefaultAsync(p => p.OperatorUserName == username);

                if (current is null)
                {
                    var error = _liquidLocalizer[Localize.Exception_Store_RecordDoesntExist, recordType => Localize.Operator, param => new { uniqueKey = username, user }];

                    return new StoreResult<Operator>(StoreOperationResult.Invalid, error);
                }

                // Second check, on the profile the operator holds now. Both checks must pass, so a
                // level-3 caller cannot move a level-5 operator down to level 1.
                var existingLevel = await AdminLevelOfProfileAsync(current.OperatorProfileName);

                if (existingLevel.HasValue && existingLevel.Value > _operatorRights.AdminLevel)
                {
                    var error = _liquidLocalizer[Localize.Exception_Store_IncorrectAdministrationLevel, recordType => Localize.Operator, param => new { user, target = existingLevel.Value, current = _operatorRights.AdminLevel }];

                    return new StoreResult<Operator>(StoreOperationResult.Exception, error);
                }

                // Map onto the existing instance returns that same tracked entity, now carrying
                // the DTO's values.
                var model = _mapper.Map(user, current);

                // When the copy changed nothing, the save is skipped and the input DTO is returned
                // as-is with NotModified.
                if (_context.StateOfEntry(model) != EntityState.Modified)
                    return new StoreResult<Operator>(StoreOperationResult.NotModified, user);

                _ = await _context.SaveChangesAsync();

                // Maps from the saved entity, so the result reflects what was stored rather than
                // the raw input.
                var result = _mapper.Map<Operator>(model);

                return new StoreResult<Operator>(StoreOperationResult.Success, result);
            }
            catch (SqlException ex)
            {
                var error = _liquidLocalizer[Localize.Exception_Service_Sql, operation => Localize.Operation_Update, exception => ex, param => new { uniqueKey = username, user }];

                _logger.LogException(error, ex);

                return new StoreResult<Operator>(StoreOperationResult.Exception, error);
            }
            catch (DbException ex)
            {
                var error = _liquidLocalizer[Localize.Exception_Service_Database, operation => Localize.Operation_Update, exception => ex, param => new { uniqueKey = username, user }];

                _logger.LogException(error, ex);

                return new StoreResult<Operator>(StoreOperationResult.Exception, error);
            }
            catch (Exception ex)
            {
                var error = _liquidLocalizer[Localize.Exception_Service_Other, operation => Localize.Operation_Update, exception => ex, param => new { uniqueKey = username, user }];

                _logger.LogException(error, ex);

                return new StoreResult<Operator>(StoreOperationResult.Failed, error);
            }
        }

        /// <summary>
        /// Returns the profile's AdminLevel as an int, or null when the profile does not exist or
        /// has no level; callers treat null as unrestricted.
        /// </summary>
        private async Task<int?> AdminLevelOfProfileAsync(string profileName)
        {
            // Mapping a null entity gives a null profile, which the null-conditional check below
            // absorbs.
            var existing = _mapper.Map<OperatorProfile>(await _context.DRARAVANOperatorProfiles.Where(p => p.OperatorProfileName == profileName).FirstOrDefaultAsync());

            if (existing?.AdminLevel is null)
                return null;

            // The cast turns the profile's AdminLevel value into the int that is compared with the
            // caller's AdminLevel.
            return (int)existing.AdminLevel.Value;
        }
    }
}
