/*
 * Handles an InputPointMask notification by finding the input point by its key, filling the
 * injected audit object's area, action, hardware item and description, then queueing one pending
 * mask command row for that point and saving it. A fresh context is made per call and disposed in
 * the finally block on every path after it is created. The point's subcontroller and point number
 * are flattened into one number for the command fields and packed address, while the audit text
 * keeps the dotted form. Failures while building or saving the row are logged and rethrown.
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
    /// Turns an InputPointMask notification into one pending hardware control record for a monitor
    /// point, with a matching audit entry.
    /// </summary>
    public class InputPointMaskHandler : INotificationHandler<Flex.Hardware.Messages.InputPointMask>
    {
        private readonly Flex.Audit.IFlexAudit _audit;
        private readonly IDbContextFactory<DraravanFusionModel> _factory;
        private readonly ISession<InputPointMaskHandler> _logger;

        public InputPointMaskHandler(
            IDbContextFactory<DraravanFusionModel> factory,
            ISession<InputPointMaskHandler> logger,
            IFlexAudit audit)
        {

            _factory = factory;
            _logger = logger;
            // The logger level is raised to verbose here, unlike the other handlers, so this
            // handler's verbose tracking is always emitted.
            _logger.Level = Level.Verbose;

            _audit = audit;
        }

        public async Task Handle(Flex.Hardware.Messages.InputPointMask notification, CancellationToken cancellationToken)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                _logger.LogObject("notification",notification);


                // The context is created before the try, so a failure here leaves nothing to
                // dispose; from the lookup on, the finally block disposes it, including on the
                // early return.
                DraravanFusionModel context = await _factory.CreateDbContextAsync();

                try
                {
                    // Unlike the elevator lookups, no type flag is checked, so any input point
                    // with this key is accepted.
                    var point = await context.InputPoints.FirstOrDefaultAsync(p => p.UniqueKey == notification.InputPointKey);
                    if (point is null)
                    {
                        _logger.LogGuid(Level.Verbose, "Unable to locate input point", notification.InputPointKey);
                        // An unknown key is dropped after a verbose log, before any audit field is
                        // set or any row is added.
                        return;
                    }

                    _audit.Area = AuditArea.Hardware;
                    _audit.Action = AuditAction.Command;
                    _audit.AddHardwareItem(Globals.InputType, notification.InputPointKey);
                    // The action description maps true to "Disarmed", and the audit text below
                    // maps true to "Disarmed" as well; the two read alike for the same request.
                    _audit.AddActionDescription($"Mask [{(notification.Mask ? "Disarmed" : "Armed")}]");

                    try
                    {
                        // OperatorName is read once, so the audit text and RequestedBy name the
                        // same operator.
                        string requestedBy = _audit.OperatorName;
                        // Points are numbered within 16-point blocks per subcontroller, with
                        // subcontrollers starting at 1. For example, subcontroller 3, point 5
                        // gives (3 - 1) * 16 + 5 = 37.
                        var pointNumber = ((point.Subcontroller - 1) * 16) + point.PointNumber;
                        // The packed address uses the controller and the flattened point number,
                        // not the subcontroller.
                        long packedDlu = Flex.Common.PackedAddress.Encode(HardwareType.Monitor, point.Site, point.Controller, pointNumber);

                        string armedState = notification.Mask ? "Disarmed" : "Armed";
                        // The text keeps the dotted form with the raw point number: site 1,
                        // controller 2, subcontroller 3, point 5 reads Monitor Point 1.2.3.I5,
                        // while the row carries point 37.
                        string auditText = $"Monitor Point {point.Site}.{point.Controller}.{point.Subcontroller}.I{point.PointNumber} {armedState} by {requestedBy} : Flex";
                        
                        _audit.AddAuditDetail("Audit Text", auditText, Flex.Audit.AuditPropertyTypeCode.String);

                        // DateSent is the default date rather than the request time, and
                        // DRARAVANVariable8 is 0. DRARAVANVariable3 is 1 when Mask is true
                        // (disarm) and 0 when false, from Convert.ToInt32 of the bool.
                        context.Add(new DRARAVANHardwareControl()
                        {
                            AuditText = auditText,
                            DateRequested = DateTime.Now,
                            DateSent = Flex.Common.Globals.DefaultDateTime,
                            DRARAVANCommand = (int)Flex.API.Enumerations.CommandCode.MpMask,
                            DRARAVANStation = 0,
                            DRARAVANSite = point.Site,
                            DNASSP = point.Controller,
                            RequestedBy = requestedBy,
                            VariableQty = 0,
                            DRARAVANStatus = (int)HardwareStatus.Pending,
                            DRARAVANVariable1 = point.Controller,
                            DRARAVANVariable2 = pointNumber,
                            DRARAVANVariable3 = Convert.ToInt32(notification.Mask),
                            DRARAVANVariable4 = 0,
                            DRARAVANVariable5 = 0,
                            DRARAVANVariable6 = 0,
                            DRARAVANVariable7 = 0,
                            DRARAVANVariable8 = 0,
                            DRARAVANVariable9 = Convert.ToInt32(packedDlu),
                            DRARAVANStringData = string.Empty
                        });

                        // The row is written only by this save; until then it exists only in the
                        // context's change tracker.
                        if (context.HasChanges())
                        {
                            await context.SaveChangesAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only errors from building and saving the row reach this log, such as an
                        // OverflowException from Convert.ToInt32 if the packed address does not
                        // fit in an int; errors from the lookup propagate without it.
                        _logger.LogException(ex);
                        throw;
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
    }
}
