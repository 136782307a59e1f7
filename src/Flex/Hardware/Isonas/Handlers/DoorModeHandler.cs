/*
 * Turns a door-mode notification into an Isonas hardware command and records an audit entry for
 * it. Handle looks up the door by its unique key in a new, non-tracking database context, and
 * returns quietly when no controller matches, so nothing is audited in that case. Otherwise it
 * fills in the audit (area, action, door and humanized mode) and maps the lower-cased mode to one
 * command type. It queues that command on the managed MQTT client for the "isonas-system" queue
 * and then saves the audit. The audit's correlation id travels inside the command, which ties the
 * hardware request to its audit record.
 */
using Flex.Mqtt;
using MediatR;
using MQTTnet;
using MQTTnet.Extensions.ManagedClient;
using Microsoft.EntityFrameworkCore;
using Humanizer;
using Gurock.SmartInspect;
using Flex.Audit;

namespace Flex.Hardware.Isonas.Handlers;

public class DoorModeHandler : INotificationHandler<Messages.DoorMode>
{
    /// <summary>
    /// A factory, not a single context: each Handle call creates and disposes its own context, so
    /// calls share no change-tracking state.
    /// </summary>
    private readonly IDbContextFactory<EntityFrameworkCore.DraravanFusionModel> _factory;
    private readonly ISession<DoorModeHandler> _logger;
    private readonly Flex.Audit.IFlexAudit _audit;
    private readonly IManagedMqttClient _client;

    public DoorModeHandler(IDbContextFactory<EntityFrameworkCore.DraravanFusionModel> factory, ISession<DoorModeHandler> logger, IFlexAudit audit, IManagedMqttClient client)
    {
        _factory = factory;
        _logger = logger;
        // The child audit is created once, in the constructor. Every Handle call on this instance
        // sets properties on that same child and saves it.
        _audit = audit.CreateChild();
        _client = client;
    }

    public async Task Handle(Messages.DoorMode notification, CancellationToken cancellationToken)
    {
        using (_logger.TrackMethod())
        {
            _logger.LogObject("notification", notification);

            await using var context = await _factory.CreateDbContextAsync(cancellationToken);

            // The notification's DoorKey is matched against the controller's UniqueKey, but the
            // commands below address the controller by its ID and Site instead. AsNoTracking fits
            // because the row is only read.
            var door = await context.IsonasControllers.AsNoTracking().FirstOrDefaultAsync(p => p.UniqueKey == notification.DoorKey, cancellationToken);

            // A missing door is logged only at Verbose level and ends the call before any audit
            // field is set or saved.
            if (door is null)
            {
                _logger.LogGuid(Level.Verbose, "Unable to locate door", notification.DoorKey);

                return;
            }

            _audit.Area = AuditArea.Hardware;
            _audit.Action = AuditAction.Invoke;

            _audit.AddHardwareItem(Globals.DoorType, notification.DoorKey);
            // The raw mode string is humanized here, not the lower-cased value used by the switch,
            // so each alias spelling produces its own description.
            _audit.AddActionDescription($"Mode [{notification.Mode.Humanize()}]");

            // The switch and the audit save sit inside the try so that a failed enqueue or save is
            // logged before it is rethrown. If the enqueue fails, the audit is never saved.
            try
            {
                // Matching ignores case because the mode is lower-cased first: "CardOnly" becomes
                // "cardonly" and selects CardOnlyMode. Paired labels share one case as aliases. A
                // mode that matches no label sends no command, but the audit is still saved
                // afterwards.
                switch (notification.Mode.ToLower())
                {
                    case "lock":
                    case "locked":
                        // Each command carries the door's Site and ID, expires one minute after
                        // DateTime.Now (local time) at the moment it is built, and reuses the
                        // audit's correlation id. Every other case repeats this shape with a
                        // different command type.
                        await _client.EnqueueAsync(p => p.SendQueueMessage("isonas-system", new Commands.LockDoor
                        {
                            Site = door.Site,
                            UniqueKey = door.ID,
                            Expires = DateTime.Now.AddMinutes(1),
                            CorrelationId = _audit.CorrelationId
                        }));
                        break;

                    case "unlock":
                    case "unlocked":
                        await _client.EnqueueAsync(p => p.SendQueueMessage("isonas-system", new Commands.UnlockDoor
                        {
                            Site = door.Site,
                            UniqueKey = door.ID,
                            Expires = DateTime.Now.AddMinutes(1),
                            CorrelationId = _audit.CorrelationId
                        }));
                        break;

                    case "credentialonly":
                    case "cardonly":
                        await _client.EnqueueAsync(p => p.SendQueueMessage("isonas-system", new Commands.CardOnlyMode
                        {
                            Site = door.Site,
                            UniqueKey = door.ID,
                            Expires = DateTime.Now.AddMinutes(1),
                            CorrelationId = _audit.CorrelationId
                        }));
                        break;

                    case "credentialorpin":
                    case "cardorpin":
                        await _client.EnqueueAsync(p => p.SendQueueMessage("isonas-system", new Commands.CardOrPinMode
                        {
                            Site = door.Site,
                            UniqueKey = door.ID,
                            Expires = DateTime.Now.AddMinutes(1),
                            CorrelationId = _audit.CorrelationId
                        }));

                        break;

                    case "lockdown":
                        await _client.EnqueueAsync(p => p.SendQueueMessage("isonas-system", new Commands.LockDown()
                        {
                            Site = door.Site,
                            UniqueKey = door.ID,
                            Expires = DateTime.Now.AddMinutes(1),
                            CorrelationId = _audit.CorrelationId
                        }));

                        break;

                    case "removelockdown":
                        await _client.EnqueueAsync(p => p.SendQueueMessage("isonas-system", new Commands.RemoveLockDown
                        {
                            Site = door.Site,
                            UniqueKey = door.ID,
                            Expires = DateTime.Now.AddMinutes(1),
                            CorrelationId = _audit.CorrelationId
                        }));
                        break;

                    // "disable" and "enable" map to the auto-unlock commands, while the first-card
                    // labels below map to the badge-unlock commands.
                    case "disable":
                        await _client.EnqueueAsync(p => p.SendQueueMessage("isonas-system", new Commands.DisableAutoUnlock
                        {
                            Site = door.Site,
                            UniqueKey = door.ID,
                            Expires = DateTime.Now.AddMinutes(1),
                            CorrelationId = _audit.CorrelationId
                        }));
                        break;

                    case "enable":
                        await _client.EnqueueAsync(p => p.SendQueueMessage("isonas-system", new Commands.EnableAutoUnlock
                        {
                            Site = door.Site,
                            UniqueKey = door.ID,
                            Expires = DateTime.Now.AddMinutes(1),
                            CorrelationId = _audit.CorrelationId
                        }));
                        break;

                    case "disablefirstcardunlock":
                        await _client.EnqueueAsync(p => p.SendQueueMessage("isonas-system", new Commands.DisableBadgeUnlock
                        {
                            Site = door.Site,
                            UniqueKey = door.ID,
                            Expires = DateTime.Now.AddMinutes(1),
                            CorrelationId = _audit.CorrelationId
                        }));
                        break;

                    case "enablefirstcardunlock":
                        await _client.EnqueueAsync(p => p.SendQueueMessage("isonas-system", new Commands.EnableBadgeUnlock
                        {
                            Site = door.Site,
                            UniqueKey = door.ID,
                            Expires = DateTime.Now.AddMinutes(1),
                            CorrelationId = _audit.CorrelationId
                        }));
                        break;
                }

                // The audit is saved only after the enqueue has been awaited, or when no label
                // matched.
                await _audit.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                // A bare throw keeps the original stack trace and passes the failure on to the
                // caller of Handle.
                throw;
            }
        }

    }
}
