/*
 * Handles a momentary-unlock notification for a single door. It looks up the Isonas controller
 * whose UniqueKey matches the door key and enqueues a MomentaryUnlock command on the
 * "isonas-system" MQTT queue. It then saves an unlock audit entry carrying the same correlation
 * id. If no controller matches, nothing is sent or audited.
 */
using Flex.Audit;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Isonas.Commands;
using Flex.Hardware.Messages;
using Flex.Localization;
using Flex.Mqtt;

using MediatR;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;

using MQTTnet.Extensions.ManagedClient;

using static Flex.EntityFrameworkCore.BaseDraravanFusionModel;

namespace Flex.Hardware.Isonas.Handlers;


public class MomentaryUnlockDoorHandler : INotificationHandler<MomentaryUnlockDoor>
{

    private readonly IDbContextFactory<DraravanFusionModel> _factory;

    private readonly Gurock.SmartInspect.ISession<MomentaryUnlockDoorHandler> _logger;

    private readonly IManagedMqttClient _client;

    private readonly IFlexAudit _audit;



    public MomentaryUnlockDoorHandler(IDbContextFactory<DraravanFusionModel> factory, Gurock.SmartInspect.ISession<MomentaryUnlockDoorHandler> logger, IFlexAudit audit, IManagedMqttClient client)
    {
        _factory = factory;
        _logger = logger;
        _logger.Level = Gurock.SmartInspect.Level.Verbose;
        // Each handler instance works on its own child audit, so Area, Action and the hardware
        // items set here belong to that audit.
        _audit = audit.CreateChild();
        _client = client;
    }



    public async Task Handle(MomentaryUnlockDoor notification, CancellationToken cancellationToken)
    {
        using var _ = _logger.TrackMethod(Gurock.SmartInspect.Level.Verbose, this);
        _logger.LogObject("notification", notification);
        // This context is not created with "using". It is disposed in the finally block, so it is
        // released even when the lookup or the send throws.
        var context = await _factory.CreateDbContextAsync(cancellationToken);
        try
        {
            var controller = await context.IsonasControllers
                .AsNoTracking()
                .FirstOrDefaultAsync(p => p.UniqueKey == notification.DoorKey, cancellationToken);
            // When no controller matches, the method returns quietly without logging a miss.
            if (controller is not null)
            {
                // Area, Action, the hardware item and the description are all set before the send,
                // so the saved record describes this unlock.
                _audit.Area = AuditArea.Hardware;
                _audit.Action = AuditAction.Unlock;
                _audit.AddHardwareItem(Globals.DoorType, notification.DoorKey);
                _audit.AddActionDescription("Momentary Unlock");
                try
                {
                    var message = new MomentaryUnlock
                    {
                        Site = controller.Site,
                        UniqueKey = controller.ID,
                        Expires = DateTime.Now.AddMinutes(1),
                        Tag = 1,
                        Station = 1,
                        Duration = controller.StrikeTime,
                        CorrelationId = _audit.CorrelationId
                    };
                    await _client.EnqueueAsync(p => p.SendQueueMessage("isonas-system", message));
                    // The audit is saved only after the enqueue succeeds; a failed enqueue goes to
                    // the catch without saving.
                    await _audit.SaveChangesAsync();
                }
                catch (Exception ex)
                {
                    // The exception is logged and rethrown, and the outer finally still disposes
                    // the context.
                    _logger.LogException(ex);
                    throw;
                }
            }
        }
        finally
        {
            if (context is not null)
            {
                await context.DisposeAsync();
            }
        }
    }
}
