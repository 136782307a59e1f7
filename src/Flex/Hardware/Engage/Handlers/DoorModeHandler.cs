/*
 * Handles a DoorMode notification by finding the Engage door with the notification's key, then
 * recording a hardware update in the audit. It then queues the matching lock, unlock, lockdown or
 * lockdown-removal command for the door over MQTT. Each command carries the audit's correlation
 * id, and the audit is saved only after the enqueue returns.
 */
using Flex.Audit;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Engage.Commands;
using Flex.Hardware.Messages;
using Flex.Mqtt;
using Gurock.SmartInspect;
using Humanizer;
using MediatR;
using Microsoft.EntityFrameworkCore;
using MQTTnet.Extensions.ManagedClient;

namespace Flex.Hardware.Engage.Handlers;

public class DoorModeHandler : INotificationHandler<DoorMode>
{
    private readonly IDbContextFactory<DraravanFusionModel> _factory;
    private readonly ISession<DoorModeHandler> _logger;
    private readonly IFlexAudit _audit;
    private readonly IManagedMqttClient _client;

    public DoorModeHandler(IDbContextFactory<DraravanFusionModel> factory,
                           ISession<DoorModeHandler> logger,
                           IFlexAudit audit,
                           IManagedMqttClient client)
    {
        _factory = factory;
        _logger  = logger;
        // Each handler writes into a child of the injected audit; the Area, Action, item and
        // description set in Handle all go on this child.
        _audit   = audit.CreateChild();
        _client  = client;
    }

    public async Task Handle(DoorMode notification, CancellationToken cancellationToken)
    {
        using var _ = this._logger.TrackMethod(this);

        this._logger.LogObject("notification", notification);

        // A new context is made for each call and disposed when Handle returns; the door is only
        // read, so change tracking is off.
        await using DraravanFusionModel context = await _factory.CreateDbContextAsync(cancellationToken);

        EngageDoor? door = await context.EngageDoors
                                        .AsNoTracking()
                                        .FirstOrDefaultAsync(p => p.UniqueKey == notification.DoorKey, cancellationToken);

        // An unknown door key ends handling with only a verbose log entry: nothing is audited or
        // queued.
        if (door is null)
        {
            _logger.LogGuid(Level.Verbose, "Unable to locate door", notification.DoorKey);
            return;
        }

        _audit.Area = AuditArea.Hardware;
        _audit.Action = AuditAction.Update;
        _audit.AddHardwareItem(Globals.DoorType, notification.DoorKey);
        // Humanizer splits the mode into words, so "LockCardOnly" is described as "Mode [Lock card
        // only]".
        _audit.AddActionDescription($"Mode [{notification.Mode.Humanize()}]");

        try
        {
            // Matching goes through ToLower, so "LockDown" and "lockdown" both queue LockDown. A
            // mode that matches no case queues nothing, and the audit is still saved.
            switch (notification.Mode.ToLower())
            {
                case "lockcardonly":
                    // Each command addresses the door's device reference at its site, expires one
                    // minute after local now, and shares the audit's correlation id.
                    await _client.EnqueueAsync(p => p.SendQueueMessage("engage-system", new LockDoor
                    {
                        Site = door.Site,
                        UniqueKey = door.DeviceReference,
                        Expires = DateTime.Now.AddMinutes(1),
                        CorrelationId = this._audit.CorrelationId
                    }));
                    break;
                case "unlocked":
                    await _client.EnqueueAsync(p => p.SendQueueMessage("engage-system", new UnlockDoor
                    {
                        Site = door.Site,
                        UniqueKey = door.DeviceReference,
                        Expires = DateTime.Now.AddMinutes(1),
                        CorrelationId = this._audit.CorrelationId
                    }));
                    break;
                case "lockdown":
                    await _client.EnqueueAsync(p => p.SendQueueMessage("engage-system", new LockDown
                    {
                        Site = door.Site,
                        UniqueKey = door.DeviceReference,
                        Expires = DateTime.Now.AddMinutes(1),
                        CorrelationId = this._audit.CorrelationId
                    }));
                    break;
                case "removelockdown":
                    await _client.EnqueueAsync(p => p.SendQueueMessage("engage-system", new RemoveLockDown
                    {
                        Site = door.Site,
                        UniqueKey = door.DeviceReference,
                        Expires = DateTime.Now.AddMinutes(1),
                        CorrelationId = this._audit.CorrelationId
                    }));
                    break;
            }

            // Reached only when the enqueue did not throw.
            await this._audit.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            // Logged, then rethrown unchanged so the notification's publisher sees the failure.
            throw;
        }
    }
}
