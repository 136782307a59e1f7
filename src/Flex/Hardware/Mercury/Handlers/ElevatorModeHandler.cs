/*
 * Turns an elevator mode notification into one pending AcrMode hardware control row in the
 * database. It looks up a door that matches the notification's key and is flagged as an elevator,
 * and returns quietly if there is none. It then fills the shared audit object with area, action,
 * hardware item and description, adds the row and saves it. The database context is created for
 * each call and disposed in the finally block on every path; errors in the inner block are logged
 * and rethrown.
 */
using Flex.EntityFrameworkCore;
using Flex.Audit;
using Humanizer;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Flex.Common;
using Gurock.SmartInspect;

namespace Flex.Hardware.Mercury.Handlers
{
    /// <summary>
    /// MediatR calls Handle for each published ElevatorMode notification, using the three injected
    /// dependencies.
    /// </summary>
    public class ElevatorModeHandler : INotificationHandler<Flex.Hardware.Messages.ElevatorMode>
    {
        /// <summary>
        /// Each call gets its own context from this factory, so no context is shared between calls.
        /// </summary>
        private readonly IDbContextFactory<DraravanFusionModel> _factory;
        private readonly ISession<Flex.Hardware.Mercury.Handlers.ElevatorModeHandler> _logger;
        /// <summary>
        /// This handler sets the audit's area, action, item, description and detail, and reads back
        /// only OperatorName.
        /// </summary>
        private readonly IFlexAudit _audit;


        public ElevatorModeHandler(
            IDbContextFactory<DraravanFusionModel> factory,
            ISession<Flex.Hardware.Mercury.Handlers.ElevatorModeHandler> logger,
            IFlexAudit audit)
        {
            _factory = factory;
            _logger = logger;
            _audit = audit;
        }

        public async Task Handle(Messages.ElevatorMode notification, CancellationToken cancellationToken)
        {

            using (_logger.TrackMethod(Level.Verbose, this))
            {
                _logger.LogObject("notification",notification);

                // Created before the try so the finally block can dispose it on every path.
                DraravanFusionModel context = await _factory.CreateDbContextAsync();

                try
                {
                    // Both the key and the Elevator flag must match, so a door with the same key
                    // that is not an elevator counts as not found.
                    var elevator = await context.Doors.FirstOrDefaultAsync(p => p.UniqueKey == notification.ElevatorKey && p.Elevator);
                    if (elevator is null)
                    {
                        _logger.LogGuid(Level.Verbose, "Unable to locate elevator", notification.ElevatorKey);
                        // Returning here writes no audit data and adds no command row.
                        return;
                    }

                    // The audit is filled before the inner try, so these values are already set
                    // even if building or saving the row fails.
                    _audit.Area = AuditArea.Hardware;
                    _audit.Action = AuditAction.Command;
                    _audit.AddHardwareItem(Globals.ElevatorType, notification.ElevatorKey);
                    _audit.AddActionDescription($"Mode [{notification.Mode.Humanize()}]");

                    try
                    {
                        // The operator name goes into both the audit text and RequestedBy.
                        string requestedBy = _audit.OperatorName;
                        // If this value is outside int range, Convert.ToInt32 below throws
                        // OverflowException, which the inner catch logs and rethrows.
                        long packedDlu = Flex.Common.PackedAddress.Encode(HardwareType.Reader, elevator.Site, elevator.SSP, elevator.DoorID);

                        // For site 1, SSP 4 and door 7, the text reads "Reader 1.4.E7 set to Mode"
                        // followed by the mode, "by", the operator name and ": Flex".
                        string auditText = $"Reader {elevator.Site}.{elevator.SSP}.E{elevator.DoorID} set to Mode {notification.Mode} by {requestedBy} : Flex";
                        _audit.AddAuditDetail("Audit Text", auditText, Flex.Audit.AuditPropertyTypeCode.String);

                        // Only the command number, DRARAVANVariable3 (the mode) and DRARAVANVariable8 of -1
                        // set this record apart from the door unlock record.
                        context.Add(new DRARAVANHardwareControl()
                        {
                            AuditText = auditText,
                            DateRequested = DateTime.Now,
                            DateSent = DateTime.Now,
                            DRARAVANCommand = (int)Flex.API.Enumerations.CommandCode.AcrMode,
                            DRARAVANSite = elevator.Site,
                            DNASSP = elevator.SSP,
                            RequestedBy = requestedBy,
                            VariableQty = 0,
                            DRARAVANStatus = (int)HardwareStatus.Pending,
                            DRARAVANVariable1 = elevator.SSP,
                            DRARAVANVariable2 = elevator.DoorID,
                            DRARAVANVariable3 = Convert.ToInt32(notification.Mode),
                            DRARAVANVariable4 = 0,
                            DRARAVANVariable5 = 0,
                            DRARAVANVariable6 = 0,
                            DRARAVANVariable7 = 0,
                            DRARAVANVariable8 = -1,
                            DRARAVANVariable9 = Convert.ToInt32(packedDlu),
                            DRARAVANStringData = string.Empty
                        });

                        // The save runs only when HasChanges reports pending work, sending the
                        // single added row with its Pending status.
                        if (context.HasChanges())
                        {
                            await context.SaveChangesAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogException(ex);
                        // The rethrow reaches the publisher, which awaits this handler.
                        throw;
                    }



                }
                finally
                {
                    if (context is not null)
                    {
                        // This runs on the early return, on the rethrow and on success alike.
                        await context.DisposeAsync();
                    }

                }


            }


        }






    }
}
