/*
 * Records an audit entry when a door is momentarily unlocked. It runs the same steps as the door
 * mask and mode handlers: a fresh context from the factory looks up the access point by the
 * notification's DoorKey, an unknown key ends the handler silently, and a known one is audited as
 * a controller modification with the door type "1:Door" and the key.
 */
using MediatR;
using Flex.Hardware.Messages;

namespace Flex.Hardware.Assa.Handlers;

using EntityFrameworkCore;
using Audit;
using Gurock.SmartInspect;

using Microsoft.EntityFrameworkCore;

public class MomentaryUnlockDoorHandler:NotificationHandler<MomentaryUnlockDoor>
{
    private readonly IDbContextFactory<DraravanFusionModel> _factory;
    private readonly ISession<MomentaryUnlockDoorHandler> _logger;
    private readonly IFlexAudit _audit;

    public MomentaryUnlockDoorHandler(IDbContextFactory<DraravanFusionModel> factory, ISession<MomentaryUnlockDoorHandler> logger, IFlexAudit audit)
    {
        _factory = factory;
        _logger = logger;
        _logger.Level = Level.Verbose;
        _audit = audit;
    }

    protected override async void Handle(MomentaryUnlockDoor notification)
    {
        using (_logger.TrackMethod(Level.Verbose, this))
        {
            _logger.LogObject(@"notification", notification);
            await using var context = await _factory.CreateDbContextAsync();

            var access = await context.DSRAccessPoints.FirstOrDefaultAsync(p => p.UniqueKey == notification.DoorKey);
            if (access == null) return;
            
            _audit.Area = Audit.AuditArea.Controller;
            _audit.Action = Audit.AuditAction.Modify;

            _audit.AddHardwareItem(Globals.DoorType, notification.DoorKey);
            // The description is fixed; nothing from the notification besides the key is recorded.
            _audit.AddActionDescription("Momentary Unlock");
        }
    }
}
