/*
 * Serves the direct commands the current operator is allowed to use. Each DRARAVANDirectCommands
 * row is gated by the UserRights member named "DirectCmds_" plus its DirectCommandID, looked up
 * through IOperatorRightsStore. Counting, listing and lookup all load the whole table first, then
 * apply that rights filter in memory. Executing a command queues a DRARAVANHardwareControl row and
 * saves it. Every method catches its exceptions, logs them with a localized message and returns
 * them as a StoreResult status rather than throwing.
 */
using AutoMapper;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using EnumsNET;
using Flex.Privileges;
using System.Data.Common;
using static Flex.Localization.Localize;
using Flex.Hardware.DataObjects;
using Flex.EntityFrameworkCore;
using FluentValidation;

namespace Flex.Hardware.Stores;

public class DirectCommandStore : Abstraction.IDirectCommandStore
{
    private readonly ISession<DirectCommandStore> _logger;
    private readonly DraravanFusionModel _context;
    private readonly IMapper _mapper;
    private readonly ILiquidStringLocalizer _liquidLocalizer;
    /// <summary>
    /// Gives both the per-right permission check, through its UserRights indexer, and the Username
    /// stamped on queued hardware control rows.
    /// </summary>
    private readonly IOperatorRightsStore _operatorRights;

    public DirectCommandStore(ISession<DirectCommandStore> logger, DraravanFusionModel context, IMapper mapper, ILiquidStringLocalizer liquidLocalizer, IOperatorRightsStore operatorRights)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        _liquidLocalizer = liquidLocalizer;
        _logger.Level = Level.Message;
        _operatorRights = operatorRights;
    }

    /// <summary>
    /// Counts only the commands the operator has rights to, not every row in the table. An empty
    /// table or no granted rights gives a successful result of zero.
    /// </summary>
    public async Task<StoreResult<int>> CountAsync()
    {
        try
        {
            // The whole table is loaded because the rights check below calls into _operatorRights
            // for each row, so it runs in memory rather than in SQL.
            var directCommandEnquiry = await _context.DRARAVANDirectCommands.ToListAsync();
            // Enums.Parse throws when no UserRights member has the built name. That means a single
            // command whose ID has no matching right sends the whole count into the general catch
            // and a Failure result. For example, DirectCommandID 7 needs a member named
            // DirectCmds_7.
            var count = directCommandEnquiry
                        .Select(command => new
                                           {
                                               command,
                                               right = Enums.Parse<UserRights>($"DirectCmds_{command.DirectCommandID}"),
                                           })
                        .Where(e => _operatorRights[e.right].HasPermission())
                        .Select(e => e.command)
                        .Count();

            return new StoreResult<int>(StoreOperationResult.Success, count);
        }
        catch (Microsoft.Data.SqlClient.SqlException sqlException)
        {
            // SqlException is caught before DbException because it derives from it. Both produce
            // DataAccessError, while anything else produces Failure.
            var msg = _liquidLocalizer[RetrieveListFailed,
                                       operation => RecordType.Card,
                                       exception => sqlException];
            _logger.LogException(msg, sqlException);
            return new StoreResult<int>(StoreOperationResult.DataAccessError, msg);
        }
        catch (DbException dbException)
        {
            var msg = _liquidLocalizer[DatabaseError,
                                       operation => RecordType.Card,
                                       exception => dbException];
            _logger.LogException(msg, dbException);
            return new StoreResult<int>(StoreOperationResult.DataAccessError, msg);
        }
        catch (Exception ex)
        {
            var msg = _liquidLocalizer[OperationFailed,
                                       operation => RecordType.Card,
                                       exception => ex];

            _logger.LogException(msg, ex);
            return new StoreResult<int>(StoreOperationResult.Failure, msg);
        }
    }

    /// <summary>
    /// Returns the permitted commands mapped to DirectCommand. Unlike the other queries here it
    /// reads without tracking.
    /// </summary>
    public async Task<StoreResult<IEnumerable<DirectCommand>>> GetAll()
    {
        try
        {
            var directCommands = await _context.DRARAVANDirectCommands.AsNoTracking().ToListAsync();

            // The same rights gate as CountAsync applies here, so this list and that count agree
            // for the same operator and data.
            var iq = directCommands
                     .Select(item => new
                                     {
                                         item,
                                         right = Enums.Parse<UserRights>($"DirectCmds_{item.DirectCommandID}"),
                                     })
                     .Where(e => _operatorRights[e.right].HasPermission())
                     .Select(e => _mapper.Map<DirectCommand>(e.item));

            // The list is built inside the try, so any Enums.Parse or mapping exception from the
            // deferred query is caught below and not thrown to the caller.
            var list = iq.ToList();

            return new StoreResult<IEnumerable<DirectCommand>>(StoreOperationResult.Success, list);
        }
        catch (Microsoft.Data.SqlClient.SqlException sqlException)
        {
            var msg = _liquidLocalizer[RetrieveListFailed,
                                       operation => RecordType.DirectCommand,
                                       exception => sqlException];
            _logger.LogException(msg, sqlException);
            return new StoreResult<IEnumerable<DirectCommand>>(StoreOperationResult.DataAccessError, msg);
        }
        catch (DbException dbException)
        {
            var msg = _liquidLocalizer[DatabaseError,
                                       operation => RecordType.DirectCommand,
                                       exception => dbException];
            _logger.LogException(msg, dbException);
            return new StoreResult<IEnumerable<DirectCommand>>(StoreOperationResult.DataAccessError, msg);
        }
        catch (Exception ex)
        {
            var msg = _liquidLocalizer[OperationFailed,
                                       operation => RecordType.DirectCommand,
                                       exception => ex];

            _logger.LogException(msg, ex);
            return new StoreResult<IEnumerable<DirectCommand>>(StoreOperationResult.Failure, msg);
        }
    }

    /// <summary>
    /// Finds a single permitted command by UniqueKey. A command the operator has no right to comes
    /// back as NotFound, just like a key that does not exist.
    /// </summary>
    public async Task<StoreResult<DirectCommand>> LookupAsync(Guid uniqueKey)
    {
        _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);
        try
        {
            // Every row is loaded and filtered in memory. That also means every row's right name
            // is parsed, even rows whose key does not match.
            var directCommandEnquiry = await _context.DRARAVANDirectCommands.ToListAsync();
            // If more than one row carries the same UniqueKey, FirstOrDefault takes the first
            // permitted one in the order the rows were read.
            var draravanDirectCommand = directCommandEnquiry
                                  .Select(command => new
                                                     {
                                                         command,
                                                         right = Enums.Parse<UserRights>($"DirectCmds_{command.DirectCommandID}"),
                                                     })
                                  .Where(e => _operatorRights[e.right].HasPermission() && e.command.UniqueKey == uniqueKey)
                                  .Select(e => e.command)
                                  .FirstOrDefault();

            if (draravanDirectCommand is null)
            {
                var notFound = _liquidLocalizer[RecordNotFound, recordType => RecordType.DirectCommand, param => new { uniqueKey }];
                // The null value is cast so the compiler picks the constructor overload that takes
                // a value plus a message.
                return new StoreResult<DirectCommand>(StoreOperationResult.NotFound, (DirectCommand)null, notFound);
            }

            // The entity is mapped only after the rights and key checks pass, so callers never
            // receive an unpermitted command.
            return new StoreResult<DirectCommand>(StoreOperationResult.Success, _mapper.Map<DirectCommand>(draravanDirectCommand));
        }
        catch (Microsoft.Data.SqlClient.SqlException sqlException)
        {
            var msg = _liquidLocalizer[RetrieveListFailed,
                                       operation => RecordType.DirectCommand,
                                       exception => sqlException,
                                       param => new { uniqueKey }];
            _logger.LogException(msg, sqlException);
            return new StoreResult<DirectCommand>(StoreOperationResult.DataAccessError, msg);
        }
        catch (DbException dbException)
        {
            var msg = _liquidLocalizer[DatabaseError,
                                       operation => RecordType.DirectCommand,
                                       exception => dbException,
                                       param => new { uniqueKey }];
            _logger.LogException(msg, dbException);
            return new StoreResult<DirectCommand>(StoreOperationResult.DataAccessError, msg);
        }
        catch (Exception ex)
        {
            var msg = _liquidLocalizer[OperationFailed,
                                       operation => RecordType.DirectCommand,
                                       exception => ex,
                                       param => new { uniqueKey }];

            _logger.LogException(msg, ex);
            return new StoreResult<DirectCommand>(StoreOperationResult.Failure, msg);
        }
    }

    /// <summary>
    /// Queues a permitted command for the hardware layer by inserting a control row; it does not
    /// run the command itself. The bool result reports whether any row was written.
    /// </summary>
    public async Task<StoreResult<bool>> ExecuteAsync(Guid uniqueKey)
    {
        _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);
        try
        {
            var directCommandEnquiry = await _context.DRARAVANDirectCommands.ToListAsync();
            // This lookup matches LookupAsync, so a command that lookup would report as NotFound
            // cannot be executed either.
            var draravanDirectCommand = directCommandEnquiry
                                  .Select(command => new
                                                     {
                                                         command,
                                                         right = Enums.Parse<UserRights>($"DirectCmds_{command.DirectCommandID}"),
                                                     })
                                  .Where(e => _operatorRights[e.right].HasPermission() && e.command.UniqueKey == uniqueKey)
                                  .Select(e => e.command)
                                  .FirstOrDefault();

            // A missing or unpermitted command returns false with NotFound before anything is
            // added, so no control row is written.
            if (draravanDirectCommand is null)
            {
                var notFound = _liquidLocalizer[RecordNotFound, recordType => RecordType.DirectCommand, param => new { uniqueKey }];
                return new StoreResult<bool>(StoreOperationResult.NotFound, false, notFound);
            }

            // The row holds the command's DirectCommandID in DRARAVANVariable1 under DRARAVANCommand 99999;
            // DateSent uses the shared default date, and the operator's name goes in RequestedBy
            // and AuditText so the request can be traced to them.
            await _context.DRARAVANHardwareControls.AddAsync(new DRARAVANHardwareControl
                                                        {
                                                            CommandOrder = 0,
                                                            DRARAVANCommand = 99999,
                                                            DRARAVANVariable1 = draravanDirectCommand.DirectCommandID,
                                                            DRARAVANVariable2 = 1,
                                                            DRARAVANVariable3 = 0,
                                                            DRARAVANVariable4 = 0,
                                                            DRARAVANVariable5 = 0,
                                                            DRARAVANVariable6 = 0,
                                                            DRARAVANVariable7 = 0,
                                                            DRARAVANVariable8 = 0,
                                                            DRARAVANVariable9 = 0,
                                                            DRARAVANStringData = string.Empty,
                                                            VariableQty = 0,
                                                            DRARAVANStation = 0,
                                                            DRARAVANSite = 1,
                                                            DNASSP = 0,
                                                            DateSent = Flex.Common.Globals.DefaultDateTime,
                                                            DateRequested = DateTime.Now,
                                                            RequestedBy = _operatorRights.Username,
                                                            AuditText = $"Exec DC({draravanDirectCommand.DirectCommandID}) by {_operatorRights.Username}.",
                                                            DRARAVANStatus = 0,
                                                            KeyNumber = 0,
                                                        });

            // AddAsync only starts tracking the new row, and SaveChangesAsync is what writes it.
            // The count it returns is the number of rows affected, normally 1 for this single
            // insert.
            var action = await _context.SaveChangesAsync();
            
            var success = action > 0;

            // The status is Success whenever the save completes. Callers must also read the bool
            // value, since a save affecting no rows returns Success with false.
            return new StoreResult<bool>(StoreOperationResult.Success, success);
        }
        catch (Microsoft.Data.SqlClient.SqlException sqlException)
        {
            // Failures while saving, such as SqlException or DbException from SaveChangesAsync,
            // land in these same handlers and carry uniqueKey into the message.
            var msg = _liquidLocalizer[RetrieveListFailed,
                                       operation => RecordType.DirectCommand,
                                       exception => sqlException,
                                       param => new { uniqueKey }];
            _logger.LogException(msg, sqlException);
            return new StoreResult<bool>(StoreOperationResult.DataAccessError, msg);
        }
        catch (DbException dbException)
        {
            var msg = _liquidLocalizer[DatabaseError,
                                       operation => RecordType.DirectCommand,
                                       exception => dbException,
                                       param => new { uniqueKey }];
            _logger.LogException(msg, dbException);
            return new StoreResult<bool>(StoreOperationResult.DataAccessError, msg);
        }
        catch (Exception ex)
        {
            // Anything that is not a database exception, including a failed Enums.Parse for an
            // unmapped command ID, ends here and is returned as Failure.
            var msg = _liquidLocalizer[OperationFailed,
                                       operation => RecordType.DirectCommand,
                                       exception => ex,
                                       param => new { uniqueKey }];

            _logger.LogException(msg, ex);
            return new StoreResult<bool>(StoreOperationResult.Failure, msg);
        }
    }
}
