/*
 * Handles a MomentaryUnlockDoor notification by looking up the Engage door by key and auditing a
 * hardware update described as a momentary unlock. It then queues one MomentaryUnlock command for
 * the door's site over MQTT and saves the audit. An unknown door key returns without logging,
 * auditing or sending.
 */
using Flex.Audit;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Engage.Commands;
using Flex.Hardware.Messages;
using Flex.Mqtt;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.EntityFrameworkCore;
using MQTTnet.Extensions.ManagedClient;

namespace Flex.Hardware.Engage.Handlers;

public class MomentaryUnlockDoorHandler : INotificationHandler<MomentaryUnlockDoor>
{
    private readonly IDbContextFactory<DraravanFusionModel> _factory;
    private readonly ISession<MomentaryUnlockDoorHandler> _logger;
    private readonly IFlexAudit _audit;
    private readonly IManagedMqttClient _client;

    public MomentaryUnlockDoorHandler(IDbContextFactory<DraravanFusionModel> factory,
                                      ISession<MomentaryUnlockDoorHandler> logger,
                                      IFlexAudit audit,
                                      IManagedMqttClient client)
    {
        this._factory = factory;
        this._logger = logger;
        this._logger.Level = Level.Verbose;
        this._audit = audit.CreateChild();
        this._client = client;
    }

    public async Task Handle(MomentaryUnlockDoor notification, CancellationToken cancellationToken)
    {
        using var _ = this._logger.TrackMethod(this);

        this._logger.LogObject("notification", notification);

        // The context lives for this call only and is disposed when Handle returns.
        await using DraravanFusionModel context = await this._factory.CreateDbContextAsync(cancellationToken);

        EngageDoor? door = await context.EngageDoors
                                        .AsNoTracking()
                                        .FirstOrDefaultAsync(p => p.UniqueKey == notification.DoorKey, cancellationToken);

        if (door is null)
            return;

        _audit.Area = AuditArea.Hardware;
        _audit.Action = AuditAction.Update;
        _audit.AddHardwareItem(Globals.DoorType, notification.DoorKey);
        _audit.AddActionDescription("Momentary Unlock");

        try
        {
            // The strike duration is the door's MaxStrike, or 1 when that is null. The command
            // expires one minute after local now and carries the audit's correlation id.
            await this._client.EnqueueAsync(p => p.SendQueueMessage("engage-system", new MomentaryUnlock
            {
                Site = door.Site,
                UniqueKey = door.DeviceReference,
                Expires = DateTime.Now.AddMinutes(1),
                Station = 4,
                Duration = door.MaxStrike ?? 1,
                CorrelationId = this._audit.CorrelationId
            }));

            // Reached only when the enqueue did not throw.
            await this._audit.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            // Logged, then rethrown unchanged so the caller sees the failure.
            throw;
        }
    }
}
