/*
 * Records an audit entry when a door's mode changes. A fresh context is opened only to look up the
 * access point by the notification's door key; when none matches the handler returns with nothing
 * audited, and otherwise it logs a controller modification naming the door.
 */
using MediatR;
using Flex.Hardware.Messages;

namespace Flex.Hardware.Assa.Handlers;

using EntityFrameworkCore;
using Audit;
using Gurock.SmartInspect;
using Humanizer;

using Microsoft.EntityFrameworkCore;

public class DoorModeHandler:NotificationHandler<DoorMode>
{
    private readonly IDbContextFactory<DraravanFusionModel> _factory;
    private readonly ISession<DoorModeHandler> _logger;
    private readonly IFlexAudit _audit;

    public DoorModeHandler(IDbContextFactory<DraravanFusionModel> factory, ISession<DoorModeHandler> logger, IFlexAudit audit)
    {
        _factory = factory;
        _logger = logger;
        _logger.Level = Level.Verbose;
        _audit = audit;
    }

    protected override async void Handle(DoorMode notification)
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
            // Humanize turns a PascalCase name into spaced sentence case, so a value named
            // CardOnly would read "Mode [Card only]".
            _audit.AddActionDescription($"Mode [{notification.Mode.Humanize()}]");
        }
    }
}
