/*
 * Stores and commands axis controllers for site 1 through an Entity Framework context, mapping
 * between AxisController entities and the Controller model with AutoMapper. Reads such as count,
 * lookup and the filtered listing run untracked against the context. Inserts, updates and deletes
 * write to the context and then publish AddController, UpdateController or RemoveController
 * through MediatR, stamped with the current operator. Connect, disconnect and every download
 * command go through SendMessageAsync, which maps the command into a relay message, wraps it in a
 * MessageQueue request and returns the mediator's string reply. Any site other than 1 yields zero,
 * an empty query or null. Errors raised while the database work of insert, update and delete runs
 * are logged and returned as a StoreResult instead of being thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Common;
using System.Linq;
using System.Linq.DynamicLinq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Axis.DataObjects;
using Flex.Hardware.Axis.Messages;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Z.EntityFramework.Plus;
using Controller = Flex.Hardware.Axis.DataObjects.Controller;

namespace Flex.Hardware.Axis.Stores;

/// <summary>
/// Provides the controller data storage interface for the axis system.
/// </summary>
public class ControllerStore : Abstraction.IControllerStore
{
    private readonly IMapper _mapper;
    private readonly IMediator _mediator;
    private readonly ISession<ControllerStore> _logger;
    /// <summary>
    /// Entity Framework context used by every database method; GetAll hands back queries still
    /// bound to it, so they must be enumerated while the context is alive.
    /// </summary>
    private readonly DraravanFusionModel _context;
    /// <summary>
    /// Supplies the user id and name stamped as OriginatingOperator on every queued message and
    /// published notification.
    /// </summary>
    private readonly IOperatorRightsStore _operatorRights;

    /// <summary>
    /// Constructs a new instance of the class.
    /// </summary>
    /// <param name="logger">The logging interface to use.</param>
    /// <param name="context">The <see cref="DraravanFusionModel"/> instance to use.</param>
    /// <param name="mapper">The <see cref="IMapper"/> instance to use.</param>
    /// <param name="mediator">The <see cref="IMediator"/> instance to use.</param>
    /// <param name="operatorRights">The <see cref="IOperatorRightsStore"/> instance to use.</param>
    public ControllerStore(ISession<ControllerStore> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator, IOperatorRightsStore operatorRights)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        // Sets the session's logging level to Message, the same level every LogInt and LogString
        // call in this class uses.
        _logger.Level = Level.Message;
        _mediator = mediator;
        _operatorRights = operatorRights;
    }

    /// <inheritdoc/>
    public async Task<string> ConnectAsync(int site, int id, ConnectCommand command)
    {
        // Goes through the per-controller overload, which resolves id to a controller and builds
        // the request with IsSystemMessage false. This callback runs afterwards, so it overrides
        // that to true and writes the resolved controller key into the message's UniqueKey,
        // replacing whatever the command carried. If id matches no controller, the overload
        // returns null before the callback runs.
        var result = await SendMessageAsync<Commands.Connect>(site, id, command, p =>
        {
            // Safely update the request and enforce the correct unique key for the controller
            if (p.Message is Commands.Connect m && p.Controller != null)
                m.UniqueKey = p.Controller.Value;

            p.IsSystemMessage = true;
        });

        return result;
    } // ConnectAsync(int, int, ConnectCommand)

    /// <inheritdoc/>
    public async Task<int> CountAsync(int site)
    {
        // Only site 1 is backed by the database; every other site counts as zero controllers.
        switch (site)
        {
            case 1:
            {
                return await _context.AxisControllers.CountAsync();
            }

            default:
            {
                return 0;
            }
        } // switch
    } // CountAsync()

    /// <inheritdoc/>
    public async Task<StoreResult<Controller>> DeleteAsync(int site, int id)
    {
        _logger.LogInt(Level.Message, nameof(site), site);
        _logger.LogInt(Level.Message, nameof(id), id);

        // Site 1 is the only stored site; any other site returns null rather than a StoreResult,
        // so callers must check for null.
        switch (site)
        {
            case 1:
            {
                try
                {
                    // Get the record
                    var existing = await _context.AxisControllers.SingleOrDefaultAsync(p => p.ID == id);
                    // A missing ID is reported as NotFound rather than as an exception; the
                    // message shows the address as site.id, e.g. 1.7.
                    if (existing == null)
                        return new StoreResult<Controller>(StoreOperationResult.NotFound, $"Unable to locate controller with the address of {site}.{id}");

                    // Mapped before the deletes so the returned result still describes the removed
                    // controller.
                    var controller = _mapper.Map<Controller>(existing);

                    // Need to manually remove these because no Cascade exists
                    var doors = _context.AxisDoors.Where(p => p.Controller == existing.UniqueKey).Select(p => p.UniqueKey);
                    // These deletes are batch statements that run directly in the database without
                    // SaveChanges. doors is a deferred query used as a subquery, so the level-door
                    // and host-command rows must go before AxisDoors is cleared. Deleting the
                    // doors first would leave the subquery empty and those rows behind.
                    await _context.AxisLevelsDoors.Where(p => doors.Contains(p.UniqueKey)).DeleteAsync();
                    await _context.AxisHostBasedCommands.Where(p => doors.Contains(p.UniqueKey)).DeleteAsync();
                    await _context.AxisDoors.Where(p => p.Controller == existing.UniqueKey).DeleteAsync();

                    // Same pattern for I/O points: configs that reference the controller's points
                    // through Point are removed while the IoInfos rows still exist for the
                    // subquery to find.
                    var ios = _context.AxisIoInfos.Where(p => p.Controller == existing.UniqueKey).Select(p => p.UniqueKey);
                    await _context.AxisConfigs.Where(p => ios.Contains(p.Point.Value)).DeleteAsync();
                    await _context.AxisIoInfos.Where(p => p.Controller == existing.UniqueKey).DeleteAsync();

                    await _context.AxisControllerCardFormats.Where(p => p.Controller == existing.UniqueKey)
                        .DeleteAsync();
                    // The controller row is removed last, after every table whose rows reference
                    // its UniqueKey.
                    await _context.AxisControllers.Where(p => p.UniqueKey == existing.UniqueKey).DeleteAsync();

                    // Send the notification
                    await _mediator.Publish(new RemoveController
                    {
                        Controller = existing.UniqueKey,
                        Operator = new OriginatingOperator { Id = _operatorRights.UserId, Name = _operatorRights.Username }
                    });

                    // Returns the snapshot mapped before deletion.
                    return new StoreResult<Controller>(StoreOperationResult.Success, controller);
                }
                catch (SqlException sqlException)
                {
                    // SqlException derives from DbException, so it has to be caught first. Both
                    // map to StoreError, and anything else maps to GeneralError.
                    var message = $"Operation 'Delete' failed with error: '{sqlException.Message}'.";
                    _logger.LogException(message, sqlException);

                    return new StoreResult<Controller>(StoreOperationResult.StoreError, message);
                }
                catch (DbException dbException)
                {
                    var message = $"Operation 'Delete' failed with error: '{dbException.Message}'.";
                    _logger.LogException(message, dbException);

                    return new StoreResult<Controller>(StoreOperationResult.StoreError, message);
                }
                catch (Exception ex)
                {
                    var message = $"General error during 'Delete' operation: '{ex.Message}'.";
                    _logger.LogException(message, ex);

                    return new StoreResult<Controller>(StoreOperationResult.GeneralError, message);
                }
            }

            default:
            {
                return null;
            }
        } // switch
    } // DeleteAsync()

    /// <inheritdoc/>
    public async Task<string> DisconnectAsync(int site, int id, DisconnectCommand command)
    {
        // Same as ConnectAsync: the callback forces a system message and stamps the resolved
        // controller key into the Disconnect message.
        var result = await SendMessageAsync<Commands.Disconnect>(site, id, command, p =>
        {
            // Safely update the request and enforce the correct unique key for the controller
            if (p.Message is Commands.Disconnect m && p.Controller != null)
                m.UniqueKey = p.Controller.Value;

            p.IsSystemMessage = true;
        });

        return result;
    } // DisconnectAsync()

    /// <inheritdoc/>
    public async Task<string> DownloadAsync(int site, DownloadCommand command)
    {
        // Site-wide overload: there is no controller lookup, and the request carries no Controller
        // key and stays a system message.
        return await SendMessageAsync<Commands.Download>(site, command);
    } // DownloadAsync()

    /// <inheritdoc/>
    public async Task<string> DownloadAsync(int site, int id, DownloadCommand command)
    {
        // Per-controller overload: resolves id first and returns null if no controller has that
        // ID.
        return await SendMessageAsync<Commands.Download>(site, id, command);
    } // DownloadAsync()

    /// <inheritdoc/>
    public async Task<string> DownloadAccessLevelsAsync(int site, int id, DownloadAccessLevelsCommand command)
    {
        // Each per-controller download resolves id to a controller and sends a non-system message
        // addressed to that controller's key.
        return await SendMessageAsync<Commands.DownloadAccessLevels>(site, id, command);
    } // DownloadAccessLevelsAsync()

    /// <inheritdoc/>
    public async Task<string> DownloadActionsAndRulesAsync(int site, int id, DownloadActionsAndRulesCommand command)
    {
        return await SendMessageAsync<Commands.DownloadActionsAndRules>(site, id, command);
    } // DownloadActionsAndRulesAsync()

    /// <inheritdoc/>
    public async Task<string> DownloadCardFormatsAsync(int site, DownloadCardFormatsCommand command)
    {
        // The site-wide and per-controller variants differ only in which SendMessageAsync overload
        // they call, as for DownloadAsync.
        return await SendMessageAsync<Commands.DownloadCardFormats>(site, command);
    } // DownloadCardFormatsAsync()

    /// <inheritdoc/>
    public async Task<string> DownloadCardFormatsAsync(int site, int id, DownloadCardFormatsCommand command)
    {
        return await SendMessageAsync<Commands.DownloadCardFormats>(site, id, command);
    } // DownloadCardFormatsAsync()

    /// <inheritdoc/>
    public async Task<string> DownloadCredentialAsync(int site, DownloadCredentialCommand command)
    {
        return await SendMessageAsync<Commands.DownloadCredential>(site, command);
    } // DownloadCredentialAsync()

    /// <inheritdoc/>
    public async Task<string> DownloadCredentialAsync(int site, int id, DownloadCredentialCommand command)
    {
        return await SendMessageAsync<Commands.DownloadCredential>(site, id, command);
    } // DownloadCredentialAsync()

    /// <inheritdoc/>
    public async Task<string> DownloadCredentialsAsync(int site, DownloadCredentialsCommand command)
    {
        return await SendMessageAsync<Commands.DownloadCredentials>(site, command);
    } // DownloadCredentialsAsync

    /// <inheritdoc/>
    public async Task<string> DownloadCredentialsAsync(int site, int id, DownloadCredentialsCommand command)
    {
        return await SendMessageAsync<Commands.DownloadCredentials>(site, id, command);
    } // DownloadCredentialsAsync()

    /// <inheritdoc/>
    public async Task<string> DownloadDoorsAsync(int site, int id, DownloadDoorsCommand command)
    {
        return await SendMessageAsync<Commands.DownloadDoors>(site, id, command);
    } // DownloadDoorsAsync()

    /// <inheritdoc/>
    public async Task<string> DownloadTimeSchedulesAsync(int site, int id, DownloadTimeSchedulesCommand command)
    {
        return await SendMessageAsync<Commands.DownloadTimeSchedules>(site, id, command);
    } // DownloadTimeSchedulesAsync()

    /// <inheritdoc/>
    public IQueryable<Controller> GetAll(int site, string where, string orderBy)
    {
        // Arguments are logged before the site check, so calls for unsupported sites are logged
        // too.
        _logger.LogInt(Level.Message, nameof(site), site);
        _logger.LogString(Level.Message, nameof(where), where);
        _logger.LogString(Level.Message, nameof(orderBy), orderBy);

        switch (site)
        {
            case 1:
            {
                // Don't track items since changes shouldn't be saved to the database
                var query = _context.AxisControllers.AsNoTracking();

                // The where text is a dynamic LINQ filter applied to AxisController through the
                // mapper configuration; null or empty means no filter.
                if (!string.IsNullOrEmpty(where))
                    query = query.Where<AxisController, Controller>(_mapper.ConfigurationProvider, where);

                // Without an orderBy, results are sorted by Name.
                if (!string.IsNullOrEmpty(orderBy))
                    query = query.OrderBy<AxisController, Controller>(_mapper.ConfigurationProvider, orderBy);
                else
                    query = query.OrderBy(p => p.Name);

                // Filter the result down to the data model returned by this method
                return query.ProjectTo<Controller>(_mapper.ConfigurationProvider);
            }

            default:
            {
                // Other sites get an empty in-memory queryable instead of null, so callers can
                // still compose and enumerate it.
                return new List<Controller>().AsQueryable();
            }
        } // switch
    } // GetAll()

    /// <inheritdoc/>
    public async Task<StoreResult<Controller>> InsertAsync(Controller controller)
    {
        // A null model is a caller error and throws before the try, so it is never turned into a
        // StoreResult.
        switch (controller)
        {
            case null:
            {
                throw new ArgumentNullException(nameof(controller));
            }
        } // switch

        try
        {
            // Get the next controller address
            switch (controller.UniqueKey)
            {
                // Only a model without a UniqueKey gets an address assigned; a supplied value is
                // kept as is.
                case null:
                {
                    // Collects every controller ID in use; rows with a null ID are skipped.
                    var addresses = await _context.AxisControllers.Where(p => p.ID != null).Select(p => Convert.ToInt32(p.ID)).ToListAsync();

                    // Find the next free ID
                    var bits = new BitArray(256);

                    foreach (var address in addresses)
                    {
                        // Each address n marks bit n - 1, so addresses 1 to 256 map onto the
                        // 256-bit array.
                        bits.Set(address - 1, true);
                    }

                    // Get the first empty address
                    for (var i = 0; i <= 256; i++)
                    {
                        // Picks the lowest free address. Example: IDs 1, 2 and 4 set bits 0, 1 and
                        // 3; bit 2 is the first clear one, so UniqueKey becomes 3.
                        if (!bits[i])
                        {
                            controller.UniqueKey = i + 1;
                            break;
                        }
                    }

                    break;
                }
            } // switch

            // Convert to an entity and ensure the key is set
            var item = _mapper.Map<AxisController>(controller);

            // The entity's UniqueKey is a Guid. An empty one from the mapping is replaced here,
            // before card formats are linked, because each new link copies this key.
            if (item.UniqueKey == Guid.Empty)
                item.UniqueKey = Guid.NewGuid();

            switch (item.PanelType)
            {
                case null:
                {
                    // A missing panel type is stored as 0.
                    item.PanelType = 0;
                    break;
                }
            } // switch

            // Insert the card formats if the set has changes
            if (controller.CardFormats != null)
            {
                // A null list leaves the card formats as the mapping produced them.
                await MapCardFormatsAsync(item, controller.CardFormats);
            }

            // Add tracks the entity together with its new card-format links, and SaveChangesAsync
            // writes them in one call.
            _context.Add(item);
            await _context.SaveChangesAsync();

            // Mapped after saving so values set during the save are included in the result.
            var result = _mapper.Map<Controller>(item);

            /* send the notification when the record has been created */
            await _mediator.Publish(new AddController
            {
                Controller = item.UniqueKey,
                Reset = true,
                Connect = true,
                Operator = new OriginatingOperator
                {
                    Id = _operatorRights.UserId,
                    Name = _operatorRights.Username
                }
            });

            return new StoreResult<Controller>(StoreOperationResult.Success, result);
        }
        catch (DbUpdateException dbUpdate)
        {
            // DbUpdateException wraps the provider's error, so its base exception carries the
            // useful message. It is caught ahead of the SQL, database and general handlers.
            var error = dbUpdate.GetBaseException().Message;
            var message = $"Operation 'Insert' failed with error: '{error}'.";

            _logger.LogException(message, dbUpdate);

            return new StoreResult<Controller>(StoreOperationResult.StoreError, message);
        }
        catch (SqlException sqlException)
        {
            var message = $"Operation 'Insert' failed with error: '{sqlException.Message}'.";
            _logger.LogException(message, sqlException);

            return new StoreResult<Controller>(StoreOperationResult.StoreError, message);
        }
        catch (DbException dbException)
        {
            var message = $"Operation 'Insert' failed with error: '{dbException.Message}'.";
            _logger.LogException(message, dbException);

            return new StoreResult<Controller>(StoreOperationResult.StoreError, message);
        }
        catch (Exception ex)
        {
            var message = $"General error during 'Insert' operation: '{ex.Message}'.";
            _logger.LogException(message, ex);

            return new StoreResult<Controller>(StoreOperationResult.GeneralError, message);
        }
    } // InsertAsync()

    /// <inheritdoc/>
    public async Task<Controller> LookupAsync(int site, int id)
    {
        _logger.LogInt(Level.Message, nameof(site), site);
        _logger.LogInt(Level.Message, nameof(id), id);

        switch (site)
        {
            case 1:
            {
                // Untracked projection straight to the model; no match, or any site other than 1,
                // yields null.
                return await _context.AxisControllers
                    .AsNoTracking()
                    .Where(p => p.ID == id)
                    .ProjectTo<Controller>(_mapper.ConfigurationProvider)
                    .FirstOrDefaultAsync();
            }

            default:
            {
                return null;
            }
        } // switch
    } // LookupAsync()

    /// <inheritdoc/>
    public async Task<string> SendMessageAsync<TMessage>(int site, object command, Action<MessageQueue> options = null) where TMessage : Relay.IMessage
    {
        // command is checked before the site, so a null command throws even for an unsupported
        // site.
        switch (command)
        {
            case null:
            {
                throw new ArgumentNullException(nameof(command));
            }
        } // switch

        _logger.LogInt(Level.Message, nameof(site), site);

        switch (site)
        {
            case 1:
            {
                // AutoMapper turns the command object into the relay message type TMessage, so the
                // command's runtime type needs a map to TMessage.
                var message = _mapper.Map<TMessage>(command);

                // Site-wide request: a system message with no Controller key, stamped with the
                // current operator.
                var request = new MessageQueue
                {
                    IsSystemMessage = true,
                    Message = message,
                    Operator = new OriginatingOperator { Id = _operatorRights.UserId, Name = _operatorRights.Username }
                };

                /* apply the options */
                options?.Invoke(request);

                // Options were applied after the defaults above, so they can override any of them.
                // The reply from the mediator's handler is returned as is.
                return await _mediator.Send(request);
            }

            default:
            {
                return null;
            }
        } // switch
    } // SendMessageAsync()

    /// <inheritdoc/>
    public async Task<string> SendMessageAsync<TMessage>(int site, int id, object command, Action<MessageQueue> options = null) where TMessage : Relay.IMessage
    {
        // Same null check, made before the site is looked at.
        switch (command)
        {
            case null:
            {
                throw new ArgumentNullException(nameof(command));
            }
        } // switch

        _logger.LogInt(Level.Message, nameof(site), site);
        _logger.LogInt(Level.Message, nameof(id), id);

        switch (site)
        {
            case 1:
            {
                // Fetch the controller instance
                var controller = await _context.AxisControllers
                    .Include(p => p.CardFormats)
                    .SingleOrDefaultAsync(p => p.ID == id);

                // An unknown controller ID returns null without sending anything or running the
                // options.
                switch (controller)
                {
                    case null:
                    {
                        return null;
                    }
                } // switch

                var message = _mapper.Map<TMessage>(command);

                // Targeted request: not a system message by default, and addressed by the
                // controller's Guid key rather than its ID.
                var request = new MessageQueue
                {
                    IsSystemMessage = false,
                    Controller = controller.UniqueKey,
                    Message = message,
                    Operator = new OriginatingOperator { Id = _operatorRights.UserId, Name = _operatorRights.Username }
                };

                /* apply the options */
                options?.Invoke(request);

                return await _mediator.Send(request);
            }

            default:
            {
                return null;
            }
        } // switch
    } // SendMessageAsync()

    /// <inheritdoc/>
    public async Task<StoreResult<Controller>> UpdateAsync(int site, int id, Controller controller)
    {
        // Throws for a null model before the try, as InsertAsync does.
        switch (controller)
        {
            case null:
            {
                throw new ArgumentNullException(nameof(controller));
            }
        } // switch

        _logger.LogInt(Level.Message, nameof(site), site);
        _logger.LogInt(Level.Message, nameof(id), id);

        switch (site)
        {
            case 1:
            {
                try
                {
                    // Get the record from the database
                    var existing = await _context.AxisControllers
                        .Include(p => p.CardFormats)
                        .SingleOrDefaultAsync(p => p.ID == id);

                    switch (existing)
                    {
                        case null:
                        {
                            return new StoreResult<Controller>(StoreOperationResult.NotFound, $"Unable to locate controller with the address of {site}.{id}");
                        }
                    } // switch

                    // Map properties to update
                    var item = _mapper.Map<Controller, AxisController>(controller, existing);

                    // Control the collection of card formats if necessary
                    switch (controller.CardFormats)
                    {
                        // A null CardFormats list leaves the stored links untouched, while an
                        // empty list removes all of them.
                        case not null:
                        {
                            // Update the set of card formats
                            await MapCardFormatsAsync(item, controller.CardFormats);
                            break;
                        }
                    } // switch

                    // Attempt to save changes
                    switch (_context.HasChanges())
                    {
                        // With nothing to save the result is NoChanges, and no save or
                        // UpdateController notification happens.
                        case false:
                        {
                            return new StoreResult<Controller>(StoreOperationResult.NoChanges);
                        }
                    } // switch

                    // existing was loaded tracked and the model was mapped onto it, so SaveChanges
                    // writes only the fields and links that changed.
                    await _context.SaveChangesAsync();

                    // Notify that the controller has been updated
                    await _mediator.Publish(new UpdateController
                    {
                        Controller = existing.UniqueKey,
                        Operator = new OriginatingOperator { Id = _operatorRights.UserId, Name = _operatorRights.Username }
                    });

                    // Return data model
                    var result = _mapper.Map<Controller>(existing);

                    return new StoreResult<Controller>(StoreOperationResult.Success, result);
                }
                catch (SqlException sqlException)
                {
                    // Messages name the operation 'Execute'; the handler order and result codes
                    // match DeleteAsync.
                    var message = $"Operation 'Execute' failed with error: '{sqlException.Message}'";
                    _logger.LogException(message, sqlException);

                    return new StoreResult<Controller>(StoreOperationResult.StoreError, message);
                }
                catch (DbException dbException)
                {
                    var message = $"Operation 'Execute' failed with error: '{dbException.Message}'.";
                    _logger.LogException(message, dbException);

                    return new StoreResult<Controller>(StoreOperationResult.StoreError, message);
                }
                catch (Exception ex)
                {
                    var message = $"General error during 'Execute' operation: '{ex.Message}'.";
                    _logger.LogException(message, ex);

                    return new StoreResult<Controller>(StoreOperationResult.GeneralError, message);
                }
            }

            default:
            {
                return null;
            }
        } // switch
    } // UpdateAsync()

    /// <summary>
    /// Makes the controller's tracked card-format links match cardFormatIds and returns the
    /// context's HasChanges result, which neither caller uses. Example: with 1 and 2 linked and 2
    /// and 3 requested, both present in CardFormats, link 1 is removed and a link for 3 is added.
    /// </summary>
    private async Task<bool> MapCardFormatsAsync(AxisController controller, IEnumerable<int> cardFormatIds)
    {
        // Finds which of the requested IDs exist in the CardFormats table.
        var ids = await _context.CardFormats.Where(p => cardFormatIds.Contains(p.CardFormatID)).Select(p => p.CardFormatID).ToListAsync();

        // Add and remove card formats
        foreach (var item in controller.CardFormats.ToArray())
        {
            // Looping over a ToArray snapshot lets links be removed from the collection; a link
            // stays only if its format is in ids.
            if (!ids.Contains(item.CardFormatID))
                controller.CardFormats.Remove(item);
        } // foreach

        foreach (var id in cardFormatIds)
        {
            // Adds a link for each requested ID not yet linked. A duplicate ID in the input is
            // added once, because after the first add, Any finds it.
            if (!controller.CardFormats.Any(p => p.CardFormatID == id))
                controller.CardFormats.Add(new AxisControllerCardFormat { UniqueKey = Guid.NewGuid(), Controller = controller.UniqueKey, CardFormatID = id});
        } // foreach

        return _context.HasChanges();
    } // MapCardFormatsAsync()
} // ControllerStore
