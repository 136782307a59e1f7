/*
 * Turns a momentary floor unlock request for an elevator into one pending Unlock hardware control
 * row for each requested floor found for that elevator. It finds an elevator door by the
 * notification's key and returns without auditing if none matches. It then fills the shared audit
 * object and queries the floors table, so requested floor numbers with no row there are dropped.
 * Each kept floor adds an audit detail, an action description and a control row. All rows go out
 * in one SaveChangesAsync call, and the context created for the call is disposed in the finally
 * block.
 */
using Flex.Audit;
using Flex.Common;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Flex.EntityFrameworkCore;
using Gurock.SmartInspect;

namespace Flex.Hardware.Mercury.Handlers
{
    /// <summary>
    /// MediatR calls Handle for each published MomentaryUnlockFloors notification.
    /// </summary>
    public class MomentaryUnlockFloorHandler : INotificationHandler<Flex.Hardware.Messages.MomentaryUnlockFloors>
    {
        private readonly IDbContextFactory<DraravanFusionModel> _factory;
        private readonly ISession<Flex.Hardware.Mercury.Handlers.MomentaryUnlockFloorHandler> _logger;
        private readonly IFlexAudit _audit;

        public MomentaryUnlockFloorHandler(
            IDbContextFactory<DraravanFusionModel> factory,
            ISession<Flex.Hardware.Mercury.Handlers.MomentaryUnlockFloorHandler> logger,
            IFlexAudit audit)
        {
            _factory = factory;
            _logger = logger;
            _audit = audit;
        }

        public async Task Handle(Messages.MomentaryUnlockFloors notification, CancellationToken cancellationToken)
        {

            using (_logger.TrackMethod(Level.Verbose, this))
            {
                _logger.LogObject("notification",notification);

                // Created before the try so the finally block can dispose it whether the lookup,
                // the loop or the save throws.
                DraravanFusionModel context = await _factory.CreateDbContextAsync();

                try
                {
                    // Both the key and the Elevator flag must match, so a non-elevator door with
                    // the same key is treated as missing.
                    var door = await context.Doors.FirstOrDefaultAsync(p => p.UniqueKey == notification.ElevatorKey && p.Elevator);

                    if (door is null)
                    {
                        _logger.LogGuid(Level.Verbose, "Unable to locate elevator floor", notification.ElevatorKey);
                        // An early return leaves the audit untouched and adds no rows.
                        return;
                    }

                    // Area, action and hardware item are set once for the whole request, before
                    // the per-floor loop.
                    _audit.Area = AuditArea.Hardware;
                    _audit.Action = AuditAction.Command;
                    _audit.AddHardwareItem(Globals.ElevatorType, notification.ElevatorKey);

                    try
                    {
                        // Only floors with the elevator's Site and SSP and a number in the request
                        // are kept. For example, a request for floors 1, 2 and 9, with rows only
                        // for 1 and 2, yields two command rows. Repeats in the request collapse
                        // through Contains, but two matching rows with the same number give two
                        // entries, and an empty result adds nothing.
                        var floors = await context.Floors.Where(p=>p.Site == door.Site && p.SSP == door.SSP && notification.Floors.Contains(p.Floor1)).Select(p=>p.Floor1).ToListAsync();

                        foreach (var floor in floors)
                        {
                            string requestedBy = _audit.OperatorName;
                            // The trailing 1 sets this address apart from the plain door unlock
                            // address. It is the same for every floor, so the floor is carried
                            // only in DRARAVANVariable4.
                            long packedDlu = Flex.Common.PackedAddress.Encode(HardwareType.Reader, door.Site, door.SSP, door.DoorID, 1);

                            string auditText = $"Elevator {door.Site}.{door.SSP}.E{door.DoorID} Floor {floor} Momentarily Unlocked by {requestedBy} : Flex";
                            // Detail and description are added once per floor, so a three-floor
                            // request adds three of each to the audit.
                            _audit.AddAuditDetail("Audit Text", auditText, Flex.Audit.AuditPropertyTypeCode.String);
                            _audit.AddActionDescription($"Momentary Unlock [Floor {floor}]");

                            // The command is Unlock, with the floor number carried in
                            // DRARAVANVariable4 and DRARAVANVariable3 left at zero.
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
                                DRARAVANVariable4 = floor,
                                DRARAVANVariable5 = 0,
                                DRARAVANVariable6 = 0,
                                DRARAVANVariable7 = 0,
                                DRARAVANVariable8 = -1,
                                DRARAVANVariable9 = Convert.ToInt32(packedDlu),
                                DRARAVANStringData = string.Empty
                            });
                        }


                        // All floor rows are saved together here. If no floor matched, nothing was
                        // added in this call.
                        if (context.HasChanges())
                        {
                            await context.SaveChangesAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rows that were added but not saved before the failure are dropped when
                        // the context is disposed in the finally block.
                        _logger.LogException(ex);
                        throw;
                    }

                }
                finally
                {
                    if (context is not null)
                    {
                        // Disposal happens on the early return, on the rethrow and on success.
                        await context.DisposeAsync();
                    }

                }




            }


        }



    }
}
