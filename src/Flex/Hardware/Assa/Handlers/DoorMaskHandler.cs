/*
 * Records an audit entry when a door's forced or held alarm is masked or unmasked. A fresh context
 * from the factory is used only to check that an access point with the notification's key exists;
 * an unknown key returns with nothing audited.
 */
using MediatR;
using Flex.Hardware.Messages;

namespace Flex.Hardware.Assa.Handlers;

using EntityFrameworkCore;
using Audit;
using Gurock.SmartInspect;

using Microsoft.EntityFrameworkCore;

public class DoorMaskHandler:NotificationHandler<DoorMask>
{
    private readonly IDbContextFactory<DraravanFusionModel> _factory;
    private readonly ISession<DoorMaskHandler> _logger;
    private readonly IFlexAudit _audit;

    public DoorMaskHandler(IDbContextFactory<DraravanFusionModel> factory, ISession<DoorMaskHandler> logger, IFlexAudit audit)
    {
        _factory = factory;
        _logger = logger;
        _logger.Level = Level.Verbose;
        _audit = audit;
    }

    protected override async void Handle(DoorMask notification)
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
            // Alarm 0 reads as Forced and any other value as Held, so Alarm 0 with Mask true gives
            // "Mask [Forced/Disarmed]".
            _audit.AddActionDescription($"Mask [{(notification.Alarm == 0 ? "Forced" : "Held")}/{(notification.Mask ? "Disarmed" : "Armed")}]");
        }
    }
}
