/*
 * Turns requests about an Engage door or gateway into commands queued over MQTT on the
 * "engage-system" queue. Each public method follows the same path: log the inputs, load one row
 * through the EF Core context, return NoRecord if it is absent, record area, action, hardware
 * items and a description on the shared audit object, then enqueue at most one command that
 * carries that audit's CorrelationId. Every queued command expires one minute after it is built.
 * SQL, provider and all other exceptions are caught and turned into a localized StoreResult, so
 * callers get a result object rather than an exception from the method body.
 */
using System.Data.Common;
using Flex.Audit;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Engage.Commands;
using Flex.Hardware.Engage.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Mqtt;
using Gurock.SmartInspect;
using Humanizer;
using Microsoft.EntityFrameworkCore;
using MQTTnet;
using MQTTnet.Extensions.ManagedClient;

namespace Flex.Hardware.Engage.Stores
{
    using SQL = Microsoft.Data.SqlClient;

    public class EngageStore : IEngageStore
    {
        /// <summary>
        /// Audit record shared by every call on this store instance; each method sets Area and
        /// Action and appends items before enqueueing, and its CorrelationId is copied into the
        /// outgoing command.
        /// </summary>
        private readonly IFlexAudit _audit;
        private readonly ISession<EngageStore> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        /// <summary>
        /// EF Core context used only for single-row reads of EngageDoors and EngageGateways;
        /// nothing is saved through it here.
        /// </summary>
        private readonly DraravanFusionModel _context;
        /// <summary>
        /// Managed MQTT client; EnqueueAsync places the message on the client's own queue, so a
        /// Success result means the command was queued, not that a device received it.
        /// </summary>
        private readonly IManagedMqttClient _client;

        public EngageStore(ISession<EngageStore> logger, DraravanFusionModel context, ILiquidStringLocalizer liquidLocalizer, IFlexAudit audit, IManagedMqttClient client)
        {
            _audit = audit;
            _logger = logger;
            _context = context;
            _liquidLocalizer = liquidLocalizer;
            _client = client;
        }

        /// <summary>
        /// Looks up the door by its UniqueKey, audits the request, then queues one message to
        /// "engage-system" keyed by the door's DeviceReference ("all" refreshes the door's site, keyed
        /// by its SiteReference). An unknown download value is still
        /// audited and still returns Success, with nothing queued.
        /// </summary>
        public async Task<StoreResult<bool>> Download(Guid uniqueKey, string download)
        {
            // The key is logged before the try block, so even a request that later fails leaves a
            // trace of what was asked for.
            _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);

            try
            {
                // FirstOrDefaultAsync yields the first matching row or null; with no ordering
                // applied, which row comes back is not fixed if several doors share a UniqueKey.
                var door = await _context.EngageDoors.FirstOrDefaultAsync(p => p.UniqueKey == uniqueKey);

                if (door == null)
                {
                    // A missing door returns NoRecord with a localized message rather than
                    // throwing.
                    var message = _liquidLocalizer[Localize.RecordNotFound, recordType => Localize.Doors, param => new { uniqueKey }];
                    return new StoreResult<bool>(StoreOperationResult.NoRecord, message);
                }

                // The audit is filled in before enqueueing, so the queued message can carry the
                // audit's CorrelationId.
                _audit.Area = AuditArea.Other;
                _audit.Action = AuditAction.Update;
                // The audit names the door's UniqueKey, while the queued command is addressed by
                // DeviceReference or SiteReference.
                _audit.AddHardwareItem(Globals.DoorType, uniqueKey);
                // Humanize makes the value readable for the audit text; for example,
                // "doorsettings" stays one word because it has no separators.
                _audit.AddActionDescription($"Download {download.Humanize()}");

                // The client names them in camel case ("doorSettings", "timeSchedules").
                switch (download.ToLowerInvariant())
                {
                    // Downloading all

                    case "all":
                        // Expires comes from DateTime.Now, so it is local time: a command built at
                        // 12:00:00 carries 12:01:00.
                        await _client.EnqueueAsync(p =>
                        {
                            p.SendQueueMessage<RefreshSiteStatus>(
                                "engage-system",
                                new RefreshSiteStatus
                                {
                                    Site = door.Site,
                                    UniqueKey = door.SiteReference,
                                    Expires = DateTime.Now.AddMinutes(1),
                                    CorrelationId = _audit.CorrelationId
                                });
                        });
                        break;

                    // Downloading individual records

                    case "doorsettings":
                        // Matching happens after ToLowerInvariant, so "doorSettings",
                        // "DoorSettings" and "DOORSETTINGS" all reach this case.
                        await _client.EnqueueAsync(p =>
                        {
                            p.SendQueueMessage<DownloadDoorSettings>(
                                "engage-system",
                                new DownloadDoorSettings
                                {
                                    Site = door.Site,
                                    UniqueKey = door.DeviceReference,
                                    Expires = DateTime.Now.AddMinutes(1),
                                    CorrelationId = _audit.CorrelationId
                                });
                        });
                        break;

                    // This case and the other two per-device cases differ only in the command
                    // type; all three use the door's Site and DeviceReference.
                    case "credentials":
                        await _client.EnqueueAsync(p =>
                        {
                            p.SendQueueMessage<DownloadCredentials>(
                                "engage-system",
                                new DownloadCredentials
                                {
                                    Site = door.Site,
                                    UniqueKey = door.DeviceReference,
                                    Expires = DateTime.Now.AddMinutes(1),
                                    CorrelationId = _audit.CorrelationId
                                });
                        });
                        break;

                    case "timeschedules":
                        await _client.EnqueueAsync(p =>
                        {
                            p.SendQueueMessage<DownloadTimeSchedules>(
                                "engage-system",
                                new DownloadTimeSchedules
                                {
                                    Site = door.Site,
                                    UniqueKey = door.DeviceReference,
                                    Expires = DateTime.Now.AddMinutes(1),
                                    CorrelationId = _audit.CorrelationId
                                });
                        });
                        break;
                }

                // Reached for each matched case and for unrecognized values alike, and the value
                // is always true, so callers must read the StoreOperationResult to tell outcomes
                // apart.
                return new StoreResult<bool>(StoreOperationResult.Success, true);
            }
            catch (SQL::SqlException ex)
            {
                // Microsoft.Data.SqlClient.SqlException derives from DbException, so this catch
                // must stay ahead of the DbException one; C# rejects the reverse order as
                // unreachable.
                var message = _liquidLocalizer[Localize.CouldNotExecuteOperation, operation => Localize.SelectingRecord, exception => ex, param => new { uniqueKey }];
                _logger.LogException(message, ex);

                return new StoreResult<bool>(StoreOperationResult.SqlFailure, message);
            }
            catch (DbException ex)
            {
                // Errors from other ADO.NET providers land here and are still reported as
                // SqlFailure.
                var message = _liquidLocalizer[Localize.EntityFailed, operation => Localize.SelectingRecord, exception => ex, param => new { uniqueKey }];
                _logger.LogException(message, ex);

                return new StoreResult<bool>(StoreOperationResult.SqlFailure, message);
            }
            catch (Exception ex)
            {
                // Catches everything else, including failures from the MQTT enqueue and a null
                // download, which throws at the latest at ToLowerInvariant; audit fields set
                // before the throw stay set.
                var message = _liquidLocalizer[Localize.ExecutionFailed, operation => Localize.SelectingRecord, exception => ex, param => new { uniqueKey }];
                _logger.LogException(message, ex);

                return new StoreResult<bool>(StoreOperationResult.Exception, message);
            }
        }

        /// <summary>
        /// The gateway is found by DeviceReference compared with the Guid's default string form,
        /// not by UniqueKey. One message carries both flags, so one request can upgrade the
        /// gateway, the locks or both.
        /// </summary>
        public async Task<StoreResult<bool>> UpgradeFirmware(Guid uniqueKey, bool updateGateway, bool updateLock)
        {
            // All three inputs are logged before the lookup, so the requested flags are recorded
            // even when no gateway is found.
            _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);
            _logger.LogBool(Level.Message, nameof(updateGateway), updateGateway);
            _logger.LogBool(Level.Message, nameof(updateLock), updateLock);

            try
            {
                // Guid.ToString() gives the lowercase 36-character hyphenated form, for example
                // "3f2504e0-4f89-11d3-9a0c-0305e82c3301"; a DeviceReference stored with braces or
                // without hyphens will not match, and the call returns NoRecord.
                var gateway = await _context.EngageGateways.FirstOrDefaultAsync(p => p.DeviceReference == uniqueKey.ToString());

                if (gateway == null)
                {
                    var message = _liquidLocalizer[Localize.RecordNotFound, recordType => Localize.Doors, param => new { uniqueKey }];

                    return new StoreResult<bool>(StoreOperationResult.NoRecord, message);
                }

                _audit.Area = AuditArea.Other;
                _audit.Action = AuditAction.Update;

                // Each audit entry is added only when its flag is set, so the audit lists only
                // what was asked for. Both entries use the same key.
                if (updateGateway)
                {
                    _audit.AddHardwareItem(Globals.GatewayType, uniqueKey);
                }

                if (updateLock)
                {
                    _audit.AddHardwareItem(Globals.DoorType, uniqueKey);
                }

                _audit.AddActionDescription($"Upgrade Firmware");

                // The message is queued even if both flags are false.
                await _client.EnqueueAsync(p =>
                {
                    // UniqueKey carries gateway.DeviceReference, which the lookup already matched
                    // against uniqueKey.ToString().
                    p.SendQueueMessage<UpgradeFirmware>(
                        "engage-system",
                        new UpgradeFirmware
                        {
                            UpdateGatewayFirmware = updateGateway,
                            UpdateLockFirmware = updateLock,
                            Site = gateway.Site,
                            UniqueKey = gateway.DeviceReference,
                            Expires = DateTime.Now.AddMinutes(1),
                            CorrelationId = _audit.CorrelationId
                        });
                });

                // Success is returned for any flag combination, including both false.
                return new StoreResult<bool>(StoreOperationResult.Success, true);
            }
            catch (SQL::SqlException ex)
            {
                // Same catch order as in Download: the SqlClient type before its DbException base.
                var message = _liquidLocalizer[Localize.CouldNotExecuteOperation, operation => Localize.SelectingRecord, exception => ex, param => new { uniqueKey }];
                _logger.LogException(message, ex);

                return new StoreResult<bool>(StoreOperationResult.SqlFailure, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[Localize.EntityFailed, operation => Localize.SelectingRecord, exception => ex, param => new { uniqueKey }];
                _logger.LogException(message, ex);

                return new StoreResult<bool>(StoreOperationResult.SqlFailure, message);
            }
            catch (Exception ex)
            {
                // Enqueue failures end up here too and are reported as Exception, with the audit
                // area, action and items already set.
                var message = _liquidLocalizer[Localize.ExecutionFailed, operation => Localize.SelectingRecord, exception => ex, param => new { uniqueKey }];
                _logger.LogException(message, ex);

                return new StoreResult<bool>(StoreOperationResult.Exception, message);
            }
        }

        /// <summary>
        /// The gateway is found by UniqueKey, but the message is addressed by SiteReference, not
        /// DeviceReference.
        /// </summary>
        public async Task<StoreResult<bool>> RefreshSiteStatus(Guid uniqueKey)
        {
            _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);

            try
            {
                // Unlike UpgradeFirmware, the Guid here is matched against the UniqueKey column,
                // so the two methods take different identifiers for the same gateway unless those
                // columns hold the same value.
                var gateway = await _context.EngageGateways.FirstOrDefaultAsync(p => p.UniqueKey == uniqueKey);

                if (gateway == null)
                {
                    // The not-found message uses the Doors record type, as in the other two
                    // methods.
                    var message = _liquidLocalizer[Localize.RecordNotFound, recordType => Localize.Doors, param => new { uniqueKey }];

                    return new StoreResult<bool>(StoreOperationResult.NoRecord, message);
                }

                _audit.Area = AuditArea.Other;
                _audit.Action = AuditAction.Update;
                // The audit records the gateway type, whereas Download's "all" case audits the
                // same kind of refresh under the door type.
                _audit.AddHardwareItem(Globals.GatewayType, uniqueKey);
                _audit.AddActionDescription($"Refresh Site Status");

                await _client.EnqueueAsync(p =>
                {
                    // Sends the same command as Download's "all" case; here Site and SiteReference
                    // come from the gateway row instead of a door row.
                    p.SendQueueMessage<RefreshSiteStatus>(
                        "engage-system",
                        new RefreshSiteStatus
                        {
                            Site = gateway.Site,
                            UniqueKey = gateway.SiteReference,
                            Expires = DateTime.Now.AddMinutes(1),
                            CorrelationId = _audit.CorrelationId
                        });
                });

                // The value is always true on success, matching the other two methods.
                return new StoreResult<bool>(StoreOperationResult.Success, true);
            }
            catch (SQL::SqlException ex)
            {
                var message = _liquidLocalizer[Localize.CouldNotExecuteOperation, operation => Localize.SelectingRecord, exception => ex, param => new { uniqueKey }];
                _logger.LogException(message, ex);

                return new StoreResult<bool>(StoreOperationResult.SqlFailure, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[Localize.EntityFailed, operation => Localize.SelectingRecord, exception => ex, param => new { uniqueKey }];
                _logger.LogException(message, ex);

                return new StoreResult<bool>(StoreOperationResult.SqlFailure, message);
            }
            catch (Exception ex)
            {
                // As in the other methods, any failure not raised by the database is reported as
                // Exception with the SelectingRecord operation text.
                var message = _liquidLocalizer[Localize.ExecutionFailed, operation => Localize.SelectingRecord, exception => ex, param => new { uniqueKey }];
                _logger.LogException(message, ex);

                return new StoreResult<bool>(StoreOperationResult.Exception, message);
            }
        }
    }
}
