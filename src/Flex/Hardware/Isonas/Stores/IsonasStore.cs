/*
 * Sends maintenance commands for Isonas door controllers through a managed MQTT client: firmware
 * upgrade, reboot, confirm, audit, decommission and an online-status poll. The door commands first
 * look up the controller record by its UniqueKey in the Entity Framework context. Each door method
 * runs the same steps: log the input, load the controller, return a not-found result if it is
 * absent, fill in the injected audit object, build a message with the controller's ID and Site and
 * a one-minute expiry, then enqueue it. Confirm and DecommissionDoor also save a flag afterwards.
 * Exceptions are caught in order, from SqlException to DbException to Exception, and returned as
 * StoreResult values with localized text, so callers inspect the result instead of catching.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.Common.Stores;
using Flex.Hardware.Isonas.Commands;
using Flex.Hardware.Isonas.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Mqtt;
using Gurock.SmartInspect;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using MQTTnet;
using MQTTnet.Extensions.ManagedClient;

namespace Flex.Hardware.Isonas.Stores
{
    /// <summary>
    /// Turns maintenance requests for a door into messages on the "isonas-system" queue, audits
    /// each request, and maps failures to localized StoreResult errors instead of throwing.
    /// </summary>
    public class IsonasStore : IIsonasStore
    {
        /// <summary>
        /// Shared across calls on this instance: each command sets Area, Action and description
        /// items on it, then copies its CorrelationId into the outgoing message, so the audit entry
        /// and the queued command can be matched.
        /// </summary>
        private readonly IFlexAudit _audit;
        /// <summary>
        /// Receives the input values before each try block and the localized message with its
        /// exception in each catch block.
        /// </summary>
        private readonly ISession<IsonasStore> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        /// <summary>
        /// The door lookups and the flag writes in Confirm and DecommissionDoor go through this
        /// context, so SaveChangesAsync persists whatever it is tracking at that moment.
        /// </summary>
        private readonly EntityFrameworkCore.DraravanFusionModel _context;
        /// <summary>
        /// EnqueueAsync places a message in this client's outgoing queue rather than waiting for
        /// the controller to respond.
        /// </summary>
        private readonly IManagedMqttClient _client;
        
        /// <summary>
        /// The dependencies are stored as given, with no null checks here.
        /// </summary>
        public IsonasStore(
            ISession<IsonasStore> logger,
            EntityFrameworkCore.DraravanFusionModel context,
            ILiquidStringLocalizer liquidLocalizer,
            IFlexAudit audit,
            IManagedMqttClient client)
        {
            _audit = audit;
            _logger = logger;
            _context = context;
            _liquidLocalizer = liquidLocalizer;
            _client = client;
        }

        /// <summary>
        /// Queues a firmware upgrade for the door whose UniqueKey matches doorKey; it returns
        /// RecordNotFoundError when no controller has that key.
        /// </summary>
        public async Task<StoreResult<bool>> UpgradeFirmware(Guid doorKey)
        {
            // This runs before the try block, so an exception thrown while logging reaches the
            // caller instead of becoming a StoreResult.
            _logger.LogGuid(Level.Message, nameof(doorKey), doorKey);
            try 
            {
                // FirstOrDefaultAsync yields null when no controller has this UniqueKey; if
                // several rows match, the first one the query returns is used.
                var door = await _context.IsonasControllers.FirstOrDefaultAsync(p => p.UniqueKey == doorKey);
                if (door == null) 
                {
                    // The not-found text fills the NoRecordFoundError template with the door
                    // record type and the key as uniqueKey; unlike the catch paths, this outcome
                    // is not logged.
                    var noData = _liquidLocalizer[Localize.NoRecordFoundError, recordType => Localize.DoorRecordType, param => new {uniqueKey = doorKey}];      
                    return new StoreResult<bool>(StoreOperationResult.RecordNotFoundError,noData);
                }


                // The audit fields are set only after the door is found, so a not-found result
                // leaves the audit object unchanged.
                _audit.Area = AuditArea.Devices;
                _audit.Action = AuditAction.FactoryReset;
                // The audit entry records the caller's doorKey, while the message below carries
                // the controller's own ID.
                _audit.AddHardwareItem(Globals.DoorType, doorKey);
                _audit.AddActionDescription("Upgrade Firmware");

                // The message names the controller by its ID and Site, not by doorKey, and expires
                // one minute after it is built. CorrelationId ties it to this audit entry.
                var message = new UpgradeFirmware
                {
                    Site = door.Site,
                    UniqueKey = door.ID,
                    Expires = DateTime.Now.AddMinutes(1),
                    Duration = door.StrikeTime,
                    CorrelationId = _audit.CorrelationId
                };                                        
                // Success means the message was handed to the managed MQTT client's queue, not
                // that the controller ran the command.
                await _client.EnqueueAsync(builder => builder.SendQueueMessage("isonas-system", message));

                return new StoreResult<bool>(StoreOperationResult.Success,true);                    
            }
            catch (SqlException ex)
            {
                // SqlException derives from DbException, so it must be caught first; the compiler
                // rejects a catch for the base type placed ahead of it.
                var dbNotAvailable = _liquidLocalizer[Localize.DatabaseCommunicationError, operation => Localize.UpdatingHardwareOperation, exception => ex, param => new {doorKey = doorKey}];      
                // The localized text is logged together with the exception and then returned as
                // the error, so the caller and the log carry the same message.
                _logger.LogException(dbNotAvailable, ex);
                return new StoreResult<bool>(StoreOperationResult.DatabaseProcessingError, dbNotAvailable);
            }
            catch (DbException ex)
            {
                // Other provider-level database errors end up here and are reported as possible
                // data loss, still under DatabaseProcessingError.
                var potentialDataLoss = _liquidLocalizer[Localize.PotentialDataLoss, operation => Localize.UpdatingHardwareOperation, exception => ex, param => new {doorKey = doorKey}];                                
                _logger.LogException(potentialDataLoss, ex);
                return new StoreResult<bool>(StoreOperationResult.DatabaseProcessingError, potentialDataLoss);
            }
            catch (Exception ex)
            {
                // Any failure that is not a database error, including one thrown by the awaited
                // enqueue, becomes GeneralError.
                var genericError = _liquidLocalizer[Localize.GeneralIsonasSaveError, operation => Localize.UpdatingHardwareOperation, exception => ex, param => new {doorKey = doorKey}];                        
                _logger.LogException(genericError, ex);
                return new StoreResult<bool>(StoreOperationResult.GeneralError, genericError);
            }            
        }   

        /// <summary>
        /// Queues a reboot for one door. Like the other door commands, it writes nothing to the
        /// database.
        /// </summary>
        public async Task<StoreResult<bool>> Reboot(Guid doorKey)
        {
            _logger.LogGuid(Level.Message, nameof(doorKey), doorKey);
            try 
            {
                // The lookup is made only to reject unknown keys and to read Site, ID and
                // StrikeTime for the message; the record is not modified.
                var door = await _context.IsonasControllers.FirstOrDefaultAsync(p => p.UniqueKey == doorKey);
                if (door == null) 
                {
                    var noData = _liquidLocalizer[Localize.NoRecordFoundError, recordType => Localize.DoorRecordType, param => new {uniqueKey = doorKey}];      
                    return new StoreResult<bool>(StoreOperationResult.RecordNotFoundError,noData);
                }

                // The audit is filled in the same way as for a firmware upgrade; only the
                // description text differs.
                _audit.Area = AuditArea.Devices;
                _audit.Action = AuditAction.FactoryReset;
                _audit.AddHardwareItem(Globals.DoorType, doorKey);
                _audit.AddActionDescription("Reboot controller");

                // The fields match UpgradeFirmware; only the message type differs.
                var message = new RebootController
                {
                    Site = door.Site,
                    UniqueKey = door.ID,
                    Expires = DateTime.Now.AddMinutes(1),
                    Duration = door.StrikeTime,
                    CorrelationId = _audit.CorrelationId
                };                                        
                // The enqueue is awaited, so a failure inside it is caught by the general handler
                // below.
                await _client.EnqueueAsync(builder => builder.SendQueueMessage("isonas-system", message));
                return new StoreResult<bool>(StoreOperationResult.Success,true);                    
            }
            catch (SqlException ex)
            {
                var dbNotAvailable = _liquidLocalizer[Localize.DatabaseCommunicationError, operation => Localize.UpdatingHardwareOperation, exception => ex, param => new {doorKey = doorKey}];      
                _logger.LogException(dbNotAvailable, ex);
                return new StoreResult<bool>(StoreOperationResult.DatabaseProcessingError, dbNotAvailable);
            }
            catch (DbException ex)
            {
                var potentialDataLoss = _liquidLocalizer[Localize.PotentialDataLoss, operation => Localize.UpdatingHardwareOperation, exception => ex, param => new {doorKey = doorKey}];                                
                _logger.LogException(potentialDataLoss, ex);
                return new StoreResult<bool>(StoreOperationResult.DatabaseProcessingError, potentialDataLoss);
            }
            catch (Exception ex)
            {
                var genericError = _liquidLocalizer[Localize.GeneralIsonasSaveError, operation => Localize.UpdatingHardwareOperation, exception => ex, param => new {doorKey = doorKey}];                        
                _logger.LogException(genericError, ex);
                return new StoreResult<bool>(StoreOperationResult.GeneralError, genericError);
            }            
        }   

        /// <summary>
        /// Queues a confirm command and then marks the controller confirmed in the database.
        /// </summary>
        public async Task<StoreResult<bool>> Confirm(Guid doorKey)
        {
            _logger.LogGuid(Level.Message, nameof(doorKey), doorKey);
            try 
            {
                // The entity loaded here is tracked by the context, which lets the later change to
                // Confirmed be saved without an explicit update call.
                var door = await _context.IsonasControllers.FirstOrDefaultAsync(p => p.UniqueKey == doorKey);
                if (door == null) 
                {
                    var noData = _liquidLocalizer[Localize.NoRecordFoundError, recordType => Localize.DoorRecordType, param => new {uniqueKey = doorKey}];      
                    return new StoreResult<bool>(StoreOperationResult.RecordNotFoundError,noData);
                }

                _audit.Area = AuditArea.Devices;
                _audit.Action = AuditAction.FactoryReset;
                _audit.AddHardwareItem(Globals.DoorType, doorKey);
                _audit.AddActionDescription("Confirm Door");

                // Confirm is hard-coded to true, so this method can only set confirmation and
                // never clear it.
                var message = new ConfirmDoor
                {
                    Site = door.Site,
                    UniqueKey = door.ID,
                    Expires = DateTime.Now.AddMinutes(1),
                    Duration = door.StrikeTime,
                    Confirm = true,
                    CorrelationId = _audit.CorrelationId
                };                                        
                // The message is queued before the save, so if SaveChangesAsync fails the command
                // has already gone out while Confirmed stays unset.
                await _client.EnqueueAsync(builder => builder.SendQueueMessage("isonas-system", message));
                // Confirmed is stored as an integer flag, with 1 meaning confirmed.
                door.Confirmed = 1;
                // Saves the Confirmed change on the tracked entity; a not-found key returns before
                // this point, so nothing is written in that case.
                await _context.SaveChangesAsync();
                return new StoreResult<bool>(StoreOperationResult.Success,true);                    
            }
            catch (SqlException ex)
            {
                var dbNotAvailable = _liquidLocalizer[Localize.DatabaseCommunicationError, operation => Localize.UpdatingHardwareOperation, exception => ex, param => new {doorKey = doorKey}];      
                _logger.LogException(dbNotAvailable, ex);
                return new StoreResult<bool>(StoreOperationResult.DatabaseProcessingError, dbNotAvailable);
            }
            catch (DbException ex)
            {
                var potentialDataLoss = _liquidLocalizer[Localize.PotentialDataLoss, operation => Localize.UpdatingHardwareOperation, exception => ex, param => new {doorKey = doorKey}];                                
                _logger.LogException(potentialDataLoss, ex);
                return new StoreResult<bool>(StoreOperationResult.DatabaseProcessingError, potentialDataLoss);
            }
            catch (Exception ex)
            {
                // A DbUpdateException from SaveChangesAsync is not a DbException, so an update
                // failure during the save lands here as GeneralError.
                var genericError = _liquidLocalizer[Localize.GeneralIsonasSaveError, operation => Localize.UpdatingHardwareOperation, exception => ex, param => new {doorKey = doorKey}];                        
                _logger.LogException(genericError, ex);
                return new StoreResult<bool>(StoreOperationResult.GeneralError, genericError);
            }            
        }    

        /// <summary>
        /// Queues an audit request for one door.
        /// </summary>
        public async Task<StoreResult<bool>> Audit(Guid doorKey)
        {
            _logger.LogGuid(Level.Message, nameof(doorKey), doorKey);
            try 
            {
                // As in the other door commands, the record supplies only the Site, ID and
                // StrikeTime values for the message.
                var door = await _context.IsonasControllers.FirstOrDefaultAsync(p => p.UniqueKey == doorKey);
                if (door == null) 
                {
                    var noData = _liquidLocalizer[Localize.NoRecordFoundError, recordType => Localize.DoorRecordType, param => new {uniqueKey = doorKey}];      
                    return new StoreResult<bool>(StoreOperationResult.RecordNotFoundError,noData);
                }

                _audit.Area = AuditArea.Devices;
                _audit.Action = AuditAction.FactoryReset;
                _audit.AddHardwareItem(Globals.DoorType, doorKey);
                _audit.AddActionDescription("Audit Door");

                // Tag and Station are always sent as 1.
                var message = new AuditDoor
                {
                    Site = door.Site,
                    UniqueKey = door.ID,
                    Expires = DateTime.Now.AddMinutes(1),
                    Tag = 1,
                    Station = 1,
                    Duration = door.StrikeTime,
                    CorrelationId = _audit.CorrelationId
                };                                        
                // Nothing is written to the database after this, so success depends only on the
                // lookup and the enqueue.
                await _client.EnqueueAsync(builder => builder.SendQueueMessage("isonas-system", message));
                return new StoreResult<bool>(StoreOperationResult.Success,true);                    
            }
            catch (SqlException ex)
            {
                var dbNotAvailable = _liquidLocalizer[Localize.DatabaseCommunicationError, operation => Localize.UpdatingHardwareOperation, exception => ex, param => new {doorKey = doorKey}];      
                _logger.LogException(dbNotAvailable, ex);
                return new StoreResult<bool>(StoreOperationResult.DatabaseProcessingError, dbNotAvailable);
            }
            catch (DbException ex)
            {
                var potentialDataLoss = _liquidLocalizer[Localize.PotentialDataLoss, operation => Localize.UpdatingHardwareOperation, exception => ex, param => new {doorKey = doorKey}];                                
                _logger.LogException(potentialDataLoss, ex);
                return new StoreResult<bool>(StoreOperationResult.DatabaseProcessingError, potentialDataLoss);
            }
            catch (Exception ex)
            {
                var genericError = _liquidLocalizer[Localize.GeneralIsonasSaveError, operation => Localize.UpdatingHardwareOperation, exception => ex, param => new {doorKey = doorKey}];                        
                _logger.LogException(genericError, ex);
                return new StoreResult<bool>(StoreOperationResult.GeneralError, genericError);
            }            
        }

        /// <summary>
        /// Sets or clears decommissioning. The decommission flag goes to the controller and into
        /// the database, and it is also the value returned on success.
        /// </summary>
        public async Task<StoreResult<bool>> DecommissionDoor(Guid doorKey, bool decommission)
        {
            _logger.LogGuid(Level.Message, nameof(doorKey), doorKey);
            // Both inputs are logged before the try block, so the requested direction appears in
            // the log even when the door is not found.
            _logger.LogBool(Level.Message, nameof(decommission), decommission);
            try 
            {
                var door = await _context.IsonasControllers.FirstOrDefaultAsync(p => p.UniqueKey == doorKey);
                if (door == null) 
                {
                    var noData = _liquidLocalizer[Localize.NoRecordFoundError, recordType => Localize.DoorRecordType, param => new {uniqueKey = doorKey}];      
                    return new StoreResult<bool>(StoreOperationResult.RecordNotFoundError,noData);
                }

                _audit.Area = AuditArea.Devices;
                _audit.Action = AuditAction.FactoryReset;
                _audit.AddHardwareItem(Globals.DoorType, doorKey);
                _audit.AddActionDescription("Decommission Door");

                // The caller's flag is copied into the message, so one method both decommissions
                // and recommissions.
                var message = new DecommissionDoor
                {
                    Site = door.Site,
                    UniqueKey = door.ID,
                    Expires = DateTime.Now.AddMinutes(1),
                    Decommission = decommission,
                    Duration = door.StrikeTime,
                    CorrelationId = _audit.CorrelationId
                };                                        
                // As with Confirm, the message goes out before the database write, so a failed
                // save leaves the controller and the record out of step.
                await _client.EnqueueAsync(builder => builder.SendQueueMessage("isonas-system", message));
                // Convert.ToInt32 stores true as 1 and false as 0.
                door.DeCommissioned = Convert.ToInt32(decommission);
                // For decommission = true the row gets DeCommissioned = 1 and the caller receives
                // Success with true; for false it gets 0 and Success with false.
                await _context.SaveChangesAsync();
                // The result carries the requested state, so passing false still returns success
                // with the value false.
                return new StoreResult<bool>(StoreOperationResult.Success,decommission);                    
            }
            catch (SqlException ex)
            {
                var dbNotAvailable = _liquidLocalizer[Localize.DatabaseCommunicationError, operation => Localize.UpdatingHardwareOperation, exception => ex, param => new {doorKey = doorKey}];      
                _logger.LogException(dbNotAvailable, ex);
                return new StoreResult<bool>(StoreOperationResult.DatabaseProcessingError, dbNotAvailable);
            }
            catch (DbException ex)
            {
                var potentialDataLoss = _liquidLocalizer[Localize.PotentialDataLoss, operation => Localize.UpdatingHardwareOperation, exception => ex, param => new {doorKey = doorKey}];                                
                _logger.LogException(potentialDataLoss, ex);
                return new StoreResult<bool>(StoreOperationResult.DatabaseProcessingError, potentialDataLoss);
            }
            catch (Exception ex)
            {
                var genericError = _liquidLocalizer[Localize.GeneralIsonasSaveError, operation => Localize.UpdatingHardwareOperation, exception => ex, param => new {doorKey = doorKey}];                        
                _logger.LogException(genericError, ex);
                return new StoreResult<bool>(StoreOperationResult.GeneralError, genericError);
            }            
        }  
        
        /// <summary>
        /// Asks every controller for its online status. The message has no Site or UniqueKey, and
        /// no database lookup is made.
        /// </summary>
        public StoreResult<bool> SendOnlineStatus()
        {
            try 
            {
                // No hardware item is added, because this request names no door.
                _audit.Area = AuditArea.Devices;
                _audit.Action = AuditAction.FactoryReset;
                _audit.AddActionDescription("Send Online Status");

                // Only Expires and CorrelationId are set; the other message fields keep their
                // default values.
                var message = new SendOnlineStatus
                {
                    Expires = DateTime.Now.AddMinutes(1),
                    CorrelationId = _audit.CorrelationId
                };                                        
                // The enqueue task is not awaited, so an error raised inside it does not reach the
                // handlers below. Success is returned once the call starts.
                _client.EnqueueAsync(builder => builder.SendQueueMessage("isonas-system", message));
                    
                // Because the enqueue is not awaited, this result is returned whether or not the
                // message reaches the queue.
                return new StoreResult<bool>(StoreOperationResult.Success, true);                    
            }
            catch (SqlException ex)
            {
                // No doorKey applies here, so these messages are built without a param object.
                var dbNotAvailable = _liquidLocalizer[Localize.DatabaseCommunicationError, operation => Localize.UpdatingHardwareOperation, exception => ex];      
                // Without a doorKey, the logged text identifies only the operation and the
                // exception.
                _logger.LogException(dbNotAvailable, ex);
                return new StoreResult<bool>(StoreOperationResult.DatabaseProcessingError, dbNotAvailable);
            }
            catch (DbException ex)
            {
                var potentialDataLoss = _liquidLocalizer[Localize.PotentialDataLoss, operation => Localize.UpdatingHardwareOperation, exception => ex];                                
                _logger.LogException(potentialDataLoss, ex);
                return new StoreResult<bool>(StoreOperationResult.DatabaseProcessingError, potentialDataLoss);
            }
            catch (Exception ex)
            {
                // In practice this handler catches only errors thrown synchronously by the audit
                // calls, the message construction or the start of the enqueue call.
                var genericError = _liquidLocalizer[Localize.GeneralIsonasSaveError, operation => Localize.UpdatingHardwareOperation, exception => ex];                        
                _logger.LogException(genericError, ex);
                return new StoreResult<bool>(StoreOperationResult.GeneralError, genericError);
            }
        }        
    }
}
