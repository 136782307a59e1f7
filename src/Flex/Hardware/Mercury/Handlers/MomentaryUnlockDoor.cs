/*
 * Turns a door key into one pending unlock row for the driver, with audit entries for the door. A
 * single context from the factory serves the door lookup and the save, and is disposed in the
 * finally block on every exit. An unknown key is logged and returns before any audit field is set
 * or any row is added. Nothing in this method saves the audit; it only sets the area and action
 * and adds entries. Exceptions raised while building or saving the row are logged and rethrown to
 * the publisher.
 */
using Flex.Audit;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Flex.EntityFrameworkCore;
using Flex.Common;
using Gurock.SmartInspect;

namespace Flex.Hardware.Mercury.Handlers
{
    /// <summary>
    /// Turns a MomentaryUnlockDoor notification into one pending command 311 record for the door,
    /// with a matching audit entry.
    /// </summary>
    public class MomentaryUnlockDoor : INotificationHandler<Flex.Hardware.Messages.MomentaryUnlockDoor>
    {
        private readonly IDbContextFactory<DraravanFusionModel> _factory;
        private readonly ISession<Flex.Hardware.Mercury.Handlers.MomentaryUnlockDoor> _logger;
        private readonly IFlexAudit _audit;

        public MomentaryUnlockDoor(
            IDbContextFactory<DraravanFusionModel> factory,
            ISession<Flex.Hardware.Mercury.Handlers.MomentaryUnlockDoor> logger,
            IFlexAudit audit)
        {
            _factory = factory;
            _logger = logger;
            // The injected audit is used as given rather than through a child scope, so its area,
            // action and entries are set on that same instance.
            _audit = audit;
        }

        public async Task Handle(Messages.MomentaryUnlockDoor notification, CancellationToken cancellationToken)
        {

            // The tracking scope spans the whole handler, including the disposal in the finally
            // block.
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                // Logged before the lookup, so notifications with unknown door keys still appear
                // in the log.
                _logger.LogObject("notification",notification);

                // The context belongs to this call alone and is released in the finally block
                // below.
                DraravanFusionModel context = await _factory.CreateDbContextAsync();

                try
                {
                    // Only the four columns needed are projected, and unlike the elevator handlers
                    // there is no Elevator filter, so an elevator key also matches here.
                    var door = await context.Doors.Select(p => new { p.Site, p.SSP, p.DoorID, p.UniqueKey })
                        .FirstOrDefaultAsync(p => p.UniqueKey == notification.DoorKey);

                    // The projected anonymous type is not tracked by the context, so the new
                    // command row is the only entity it holds.
                    if (door is null)
                    {
                        _logger.LogGuid(Level.Verbose, "Unable to locate door", notification.DoorKey);
                        return;
                    }

                    // The audit is touched only after the door is found, so a missing door leaves
                    // it unchanged.
                    _audit.Area = AuditArea.Hardware;
                    _audit.Action = AuditAction.Command;
                    _audit.AddHardwareItem(Globals.DoorType, notification.DoorKey);
                    _audit.AddActionDescription("Momentary Unlock");

                    try
                    {
                        string requestedBy = _audit.OperatorName;
                        // The door is addressed as a Reader, using the same site, SSP and door ID
                        // as the record fields.
                        long packedDlu = Flex.Common.PackedAddress.Encode(HardwareType.Reader, door.Site, door.SSP, door.DoorID);

                        // The same string goes into the audit entry and the row's AuditText
                        // column, so both carry identical text.
                        string auditText = $"Door {door.Site}.{door.SSP}.D{door.DoorID} Momentarily Unlocked by {requestedBy} : Flex";
                        _audit.AddAuditDetail("Audit Text", auditText, Flex.Audit.AuditPropertyTypeCode.String);

                        // This shares command 311 with the floor handler; the two differ only in
                        // DRARAVANVariable4 and the extra argument to the packed address.
                        context.Add(new DRARAVANHardwareControl()
                        {
                            AuditText = auditText,
                            DateRequested = DateTime.Now,
                            DateSent = DateTime.Now,
                            DRARAVANCommand = (int)Flex.API.Enumerations.CommandCode.Unlock,
                            DRARAVANSite = door.Site,
                            DNASSP = door.SSP,
                            RequestedBy = requestedBy,
                            VariableQty = 0,
                            DRARAVANStatus = (int)HardwareStatus.Pending,
                            DRARAVANVariable1 = door.SSP,
                            DRARAVANVariable2 = door.DoorID,
                            DRARAVANVariable3 = 0,
                            DRARAVANVariable4 = 0,
                            DRARAVANVariable5 = 0,
                            DRARAVANVariable6 = 0,
                            DRARAVANVariable7 = 0,
                            DRARAVANVariable8 = -1,
                            DRARAVANVariable9 = Convert.ToInt32(packedDlu),
                            DRARAVANStringData = string.Empty
                        });

                        // Nothing is written unless the context reports the added row as a pending
                        // change.
                        if (context.HasChanges())
                        {
                            await context.SaveChangesAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only failures after the door lookup reach this handler; a failed lookup
                        // passes through the finally block without being logged.
                        _logger.LogException(ex);
                        throw;
                    }
                }
                finally
                {
                    // Also runs on the early return for a missing door.
                    if (context is not null)
                    {
                        await context.DisposeAsync();
                    }

                }

            }


        }


    }
}
