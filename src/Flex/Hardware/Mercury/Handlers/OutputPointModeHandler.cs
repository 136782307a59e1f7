/*
 * Turns an OutputPointMode notification into one pending hardware control row for a single output
 * point. Handle loads the point, with its controller record, by unique key and stops after a
 * verbose log if it is missing. Otherwise it fills the injected audit object with area, action,
 * item and mode. It then computes the point's flattened number and packed address. The resulting
 * DRARAVANHardwareControl row carries the control-point command code and the numeric mode. It is
 * saved through a context that is created and disposed within the call.
 */
using Flex.Audit;
using Flex.Common;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Messages;
using Gurock.SmartInspect;
using Humanizer;
using MediatR;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;

namespace Flex.Hardware.Mercury.Handlers
{
    public class OutputPointModeHandler : INotificationHandler<OutputPointMode>
    {
        private readonly IDbContextFactory<DraravanFusionModel> _factory;
        private readonly ISession<OutputPointModeHandler> _logger;
        private readonly IFlexAudit _audit;


        public OutputPointModeHandler(IDbContextFactory<DraravanFusionModel> factory, ISession<OutputPointModeHandler> logger, IFlexAudit audit)
        {
            _factory = factory;
            _logger = logger;
            _audit = audit;
        }

        public async Task Handle(OutputPointMode notification, CancellationToken cancellationToken)
        {
            using var methodScope = _logger.TrackMethod(Level.Verbose, this);

            _logger.LogObject("notification", notification);
            
            // Created per call. The outer finally disposes it on every exit, including the early
            // return for an unknown point.
            var context = await _factory.CreateDbContextAsync();
            try
            {
                // When no output point has the notification's key, the request is logged and
                // dropped without touching the audit object or the database.
                if (await context
                        .OutputPoints
                        .Include(p => p.ControllerRecord)
                        .FirstOrDefaultAsync(p => p.UniqueKey == notification.OutputPointKey) is not { } op)
                {
                    _logger.LogGuid(Level.Verbose, "Unable to locate output point", notification.OutputPointKey);
                    return;
                }

                _audit.Area = AuditArea.Remote;
                _audit.Action = AuditAction.Set;

                _audit.AddHardwareItem(Globals.OutputType, notification.OutputPointKey);
                _audit.AddActionDescription($"Mode [{notification.Mode.Humanize()}]");

                try
                {
                    var operatorName = _audit.OperatorName;
                    // Flattens subcontroller and point into one number, with 16 points per
                    // subcontroller: subcontroller 2, point 3 gives (2 - 1) * 16 + 3 = 19. This
                    // flat value, not PointNumber, goes into the packed address and variable 2.
                    var outputPointNumber = (op.Subcontroller - 1) * 16 + op.PointNumber;
                    var packedAddress = PackedAddress.Encode(HardwareType.Output, op.Site, op.Controller, outputPointNumber);
                    // The audit text shows the raw PointNumber rather than the flattened number,
                    // and the mode by its enum name.
                    var message = $"Control Point {op.Site}.{op.Controller}.O{op.PointNumber} set to Mode {notification.Mode} by {operatorName} : Flex";

                    _audit.AddAuditDetail("Audit Text", message, AuditPropertyTypeCode.String);
                    // DateSent starts at the shared default date, while DateRequested is the local
                    // current time. Variable 3 carries the mode as its integer value, and variable
                    // 9 the packed address.
                    context.Add(new DRARAVANHardwareControl
                    {
                        AuditText = message,
                        DateRequested = DateTime.Now,
                        DateSent = Flex.Common.Globals.DefaultDateTime,
                        DRARAVANCommand = (int)Flex.API.Enumerations.CommandCode.CpCtl,
                        DRARAVANSite = op.Site,
                        DNASSP = op.Controller,
                        RequestedBy = operatorName,
                        VariableQty = 0,
                        DRARAVANStatus = (int)HardwareStatus.Pending,
                        DRARAVANVariable1 = op.Controller,
                        DRARAVANVariable2 = outputPointNumber,
                        DRARAVANVariable3 = Convert.ToInt32(notification.Mode),
                        DRARAVANVariable4 = 0,
                        DRARAVANVariable5 = 0,
                        DRARAVANVariable6 = 0,
                        DRARAVANVariable7 = 0,
                        DRARAVANVariable8 = -1,
                        DRARAVANVariable9 = Convert.ToInt32(packedAddress),
                        DRARAVANStringData = string.Empty
                    });

                    if (context.HasChanges())
                    {
                        await context.SaveChangesAsync();
                    }
                }
                catch (Exception e)
                {
                    // Build and save failures are logged and rethrown. The outer finally still
                    // disposes the context.
                    _logger.LogException(e);
                    throw;
                }
            }
            finally
            {
                if (context is not null) await context.DisposeAsync();
            }
        }
    }
}
