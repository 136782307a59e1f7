using Flex.API.Messages;
using Flex.Audit;
using Flex.Common;
using Flex.EntityFrameworkCore;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Mercury.Handlers;

/// <summary>
/// Handles a change to a person's use limit by queuing one SetUserCounter command per card for
/// every controller, then saving the whole batch in one call.
/// </summary>
public class PersonnelSetUseLimitHandler : INotificationHandler<PersonnelSetUseLimit>
{
    private readonly IFlexAudit _audit;
    private readonly IDbContextFactory<DraravanFusionModel> _factory;
    private readonly ISession<PersonnelSetUseLimitHandler> _logger;


    public PersonnelSetUseLimitHandler(IDbContextFactory<DraravanFusionModel> factory, 
        ISession<PersonnelSetUseLimitHandler> logger,
        IFlexAudit audit)
    {
        _factory = factory;
        _logger = logger;
        // Forces verbose logging for this handler whatever level the session was created with.
        _logger.Level = Level.Verbose;
        _audit = audit;
    }

    /// <summary>
    /// The rethrow in the catch block reaches the caller that published the notification.
    /// </summary>
    public async Task Handle(PersonnelSetUseLimit notification, CancellationToken cancellationToken)
    {
        using var tracker = _logger.TrackMethod(Level.Verbose, this, nameof(Handle));
        _logger.LogObject(nameof(notification), notification);

        // A fresh context per notification keeps this work apart from any other context, and it is
        // disposed when the method ends.
        await using var draravan = await _factory.CreateDbContextAsync();

        // Only the key and numeric user id are read, because cards are linked to a person by
        // UserID and not by the key.
        var personnelKey = await draravan.Personnels
            .Select(p => new
            {
                p.UniqueKey,
                p.UserID,
            })
            .FirstOrDefaultAsync(p => p.UniqueKey == notification.PersonnelKey);

        if (personnelKey == null)
        {
            _logger.LogGuid(Level.Verbose, "Unable to locate personnel record", notification.PersonnelKey);
            return;
        }

        // The cast to int? matches the nullable UserID column on keycards, so cards with no owner
        // are never matched.
        var credentials = await draravan.Keycards
            .Where(p => p.UserID == (int?)personnelKey.UserID)
            .Select(p => new
            {
                p.KeyNumber,
                p.UniqueKey
            })
            .ToListAsync();

        // With no cards there is nothing to send, so the handler returns before touching the audit
        // record.
        if (credentials.Any() == false)
        {
            _logger.LogInt(Level.Verbose, "Unable to locate any credentials assigned to personnel record", personnelKey.UserID);
            return;
        }

        var controllers = await draravan.Controllers
            .Select(p => new { p.Site, p.Controller1, p.UniqueKey })
            .ToListAsync();


        // With no controllers no commands would be queued, so the handler returns before any audit
        // entry is made.
        if (!controllers.Any())
        {
            _logger.LogVerbose("No controllers to send command to.");
            return;
        }

        _audit.Area = AuditArea.Hardware;
        _audit.Action = AuditAction.Modify;
        _audit.AddActionDescription("Use Limit");

        try
        {
            // The operator name is read once so every command and its text carry the same
            // RequestedBy value.
            var sOperator = _audit.OperatorName;

            foreach (var controller in controllers)
            {
                // Each controller is added to the audit as a hardware item, so a run over N
                // controllers lists N items.
                _audit.AddHardwareItem(Globals.ControllerType, controller.UniqueKey);

                foreach (var credentialKey in credentials)
                {
                    // The address depends only on the controller, so it is the same for every card
                    // inside this loop.
                    var address = Flex.Common.PackedAddress.Encode(HardwareType.HID, controller.Site, controller.Controller1, 0, 0);
                    var sText = $"Use Limit set for card(s) {credentialKey.KeyNumber} to {notification.UseLimit} by {sOperator} : Flex";

                    // The credential key is recorded again for every controller, so 3 controllers
                    // and 2 cards give 6 details.
                    _audit.AddAuditDetail("CredentialKey", credentialKey.UniqueKey,
                        AuditPropertyTypeCode.Guid);

                    // Commands are only tracked here and written together at the end; for example
                    // 3 controllers and 2 cards queue 6 rows.
                    draravan.Add(new DRARAVANHardwareControl
                    {
                        AuditText = sText,
                        DateRequested = DateTimeOffset.Now.LocalDateTime,
                        DateSent = DateTimeOffset.Now.LocalDateTime,
                        DRARAVANCommand = (int)DRARAVANCommand.SetUserCounter,
                        DRARAVANSite = controller.Site,
                        DNASSP = controller.Controller1,
                        RequestedBy = sOperator,
                        VariableQty = 0, // Use for iterating the command list on devices.
                        DRARAVANStatus = (int)DRARAVANProcessStatus.Unprocessed,
                        DRARAVANVariable1 = controller.Controller1,
                        DRARAVANVariable2 = 0,
                        DRARAVANVariable3 =
                            notification
                                .UseLimit, //Use of credential value in param3 (of the HSL_60 command, 5Ch). Value is always 0 (human friendly) to 255.
                        DRARAVANVariable4 = 0, // NYI: Valid from month
                        DRARAVANVariable5 =
                            0, // NYI: Valid from day (in year in nex param6) 0 - blank (to turn off) 1 - 366 	(days in year)
                        DRARAVANVariable6 =
                            0, // NYI: bits 15 - 7 are the year (starts at 2000) bits 6 - 4 day of week bits 3 – 0 month
                        DRARAVANVariable7 =
                            0, // NYI: Valid to day (in year in nex param8) 0 - blank (to turn off) 1 - 366 (days in year)
                        DRARAVANVariable8 = -1, // NYI: Alarm result - free from, 0 or -1
                        DRARAVANVariable9 = Convert.ToInt32(address),
                        DRARAVANStringData = string.Empty,
                        KeyNumber = credentialKey.KeyNumber
                    });
                }
            }
            // SaveChangesAsync is skipped when nothing was added to the context.
            if (draravan.HasChanges())
                await draravan.SaveChangesAsync();
        }
        catch (Exception e)
        {
            // The exception is logged before it is rethrown to the publisher.
            _logger.LogException(e);
            throw;
        }
    }
}
