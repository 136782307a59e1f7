/*
 * Reads host-based macro records and returns them as data objects projected through AutoMapper. On
 * success, both reading methods put a "None" entry with Id 0 at the head of the list, so callers
 * get a choice for no macro even when the table, or the chosen type, has no rows. Errors are
 * caught, logged and returned as a StoreResult with a localized message. SQL and other provider
 * errors come back as DatabaseError, and anything else as Exceptional.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Liquid;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;

namespace Flex.API.Stores
{
    public class HostBasedMacroStore : IHostBasedMacroStore
    {
        #region Private Fields

        private readonly IFlexAudit _audit;
        private readonly DraravanFusionModel _context;
        private readonly ILiquidTemplateRender _liquid;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly ISession<HostBasedMacroStore> _logger;
        private readonly IMapper _mapper;
        private readonly IMediator _mediator;
        private readonly IOperatorRightsStore _operatorRights;

        #endregion

        #region Constructors

        public HostBasedMacroStore(ISession<HostBasedMacroStore> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator, IOperatorRightsStore operatorRights, ILiquidStringLocalizer liquidLocalizer, IFlexAudit audit, ILiquidTemplateRender liquid)
        {
            _logger = logger;
            _context = context;
            _mapper = mapper;
            _mediator = mediator;
            _operatorRights = operatorRights;
            // Sets this logger's level to Message, the same level that the LogString call in
            // ByType uses.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
            _audit = audit;
            _liquid = liquid;
        }

        #endregion

        #region IHostBasedMacroStore Members

        /// <summary>
        /// Returns every macro, of any type, with the placeholder first. On success the list holds
        /// one more item than the table.
        /// </summary>
        public async Task<StoreResult<IEnumerable<DataObjects.HostBasedMacro>>> GetAll()
        {
            try
            {
                var result = await _context.HostBasedMacros.ProjectTo<DataObjects.HostBasedMacro>(_mapper.ConfigurationProvider)
                                                           .ToListAsync();

                // The placeholder is added after the query, so it never comes from or goes to the
                // database, and its Id 0 and None type mark the choice of no macro. For example,
                // three stored macros give four items, with None at index 0.
                result.Insert(0, new()
                {
                    Id = 0,
                    Description = "None",
                    Type = DataObjects.Enumerations.HostBasedMacroType.None
                });

                return new(StoreOperationResult.Success, result);
            }
            catch (SqlException ex)
            {
                // SqlException is caught before DbException because it derives from it. The two
                // give different messages but the same DatabaseError result.
                var occurrence = _liquidLocalizer[Localize.ErrorDatabaseOperation, operation => Localize.HostBasedMacroRecord
                                                                                                , exception => ex];

                _logger.LogException(occurrence, ex);

                return new(StoreOperationResult.DatabaseError, occurrence);
            }
            catch (DbException ex)
            {
                var occurrence = _liquidLocalizer[Localize.ErrorDatabaseConnection, operation => Localize.HostBasedMacroRecord
                                                                                                , exception => ex];

                _logger.LogException(occurrence, ex);

                return new(StoreOperationResult.DatabaseError, occurrence);
            }
            catch (Exception ex)
            {
                var occurrence = _liquidLocalizer[Localize.ErrorUnhandledOperation, operation => Localize.HostBasedMacroRecord, exception => ex];

                _logger.LogException(occurrence, ex);

                return new(StoreOperationResult.Exceptional, occurrence);
            }
        }

        /// <summary>
        /// Returns macros whose stored ObjectType equals the enum's integer value, with the same
        /// placeholder in front.
        /// </summary>
        public async Task<StoreResult<IEnumerable<DataObjects.HostBasedMacro>>> ByType(DataObjects.Enumerations.HostBasedMacroType type)
        {
            _logger.LogString(Level.Message, nameof(type), type.ToString());

            try
            {
                // The enum is cast to int so the comparison runs in the database against the
                // integer column. A type with no rows still returns a one-item list holding only
                // None.
                var result = await _context.HostBasedMacros.Where(p => p.ObjectType == (int)type)
                                                           .ProjectTo<DataObjects.HostBasedMacro>(_mapper.ConfigurationProvider)
                                                           .ToListAsync();

                result.Insert(0, new()
                {
                    Id = 0,
                    Description = "None",
                    Type = DataObjects.Enumerations.HostBasedMacroType.None
                });

                return new(StoreOperationResult.Success, result);

            }
            catch (SqlException ex)
            {
                // Unlike in GetAll, the messages here carry the requested type as a parameter.
                var occurrence = _liquidLocalizer[Localize.ErrorDatabaseOperation, operation => Localize.HostBasedMacroRecord
                                                                                                , exception => ex
                                                                                                , param => new { type }];

                _logger.LogException(occurrence, ex);

                return new(StoreOperationResult.DatabaseError, occurrence);
            }
            catch (DbException ex)
            {
                var occurrence = _liquidLocalizer[Localize.ErrorDatabaseConnection, operation => Localize.HostBasedMacroRecord
                                                                                                , exception => ex
                                                                                                , param => new { type }];

                _logger.LogException(occurrence, ex);

                return new(StoreOperationResult.DatabaseError, occurrence);
            }
            catch (Exception ex)
            {
                var occurrence = _liquidLocalizer[Localize.ErrorUnhandledOperation, operation => Localize.HostBasedMacroRecord, exception => ex, param => new { type }];

                _logger.LogException(occurrence, ex);

                return new(StoreOperationResult.Exceptional, occurrence);
            }
        }
        #endregion
    }
}
