/*
 * Turns a MonitorPointGroupMode notification into one pending hardware control row in the
 * database. Handle looks up the group by its unique key and stops after a verbose log if none
 * matches. Otherwise it fills the injected audit object with area, action, hardware item and mode.
 * It then maps the requested mode through GetControlParams to two numeric parameters and a message
 * fragment. Those values, the group's site, controller and number, and a packed address are
 * written into a DRARAVANHardwareControl record and saved.
 */
using Flex.Audit;
using Flex.Common;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects.Enumerations;
using Flex.Hardware.Messages;
using Gurock.SmartInspect;
using Humanizer;
using MediatR;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;

namespace Flex.Hardware.Mercury.Handlers
{
    public class MonitorPointGroupModeHandler : INotificationHandler<MonitorPointGroupMode>
    {
        private readonly IFlexAudit _audit;
        private readonly IDbContextFactory<DraravanFusionModel> _factory;
        private readonly ISession<MonitorPointGroupModeHandler> _logger;

        public MonitorPointGroupModeHandler(IDbContextFactory<DraravanFusionModel> factory, ISession<MonitorPointGroupModeHandler> logger, IFlexAudit audit)
        {
            _audit = audit;
            _factory = factory;
            _logger = logger;
        }

        /// <summary>
        /// Maps each listed mode to the values stored in variables 3 and 4 and the text shown
        /// inside the audit message's parentheses. For example, ConditionalArm gives 2 and 1, and
        /// ForceArm gives 3, 0 and FORCE ARM. Modes with no Message leave it null, which
        /// interpolates as empty parentheses.
        /// </summary>
        private ControlParams GetControlParams(ControlMPG controlMode) => controlMode switch
        {
            ControlMPG.OverrideArm => new ControlParams { Message = "OVERRIDE ARM", LParm1 = 1, LParm2 = 0 },
            ControlMPG.Conditional => new ControlParams { LParm1 = 2, LParm2 = 0 },
            ControlMPG.ConditionalArm => new ControlParams { LParm1 = 2, LParm2 = 1 },
            ControlMPG.ForceArm => new ControlParams { Message = "FORCE ARM", LParm1 = 3, LParm2 = 0 },
            ControlMPG.Standard => new ControlParams { LParm1 = 4, LParm2 = 0 },
            ControlMPG.OverrideReset => new ControlParams { Message = "OVERRIDE ARM", LParm1 = 5, LParm2 = 0 },
            ControlMPG.Armed => new ControlParams { Message = "ARMED", LParm1 = 5, LParm2 = 0 },
            ControlMPG.Disarm => new ControlParams { Message = "DISARMED", LParm1 = 4, LParm2 = 0 },
            ControlMPG.Condition => new ControlParams { Message = "CONDITIONALLY ARMED", LParm1 = 2, LParm2 = 0 },
            _ => null
        };

        public async Task Handle(MonitorPointGroupMode notification, CancellationToken cancellationToken)
        {
            using var methodScope = _logger.TrackMethod(Level.Verbose, this);

            _logger.LogObject("notification", notification);

            // The context is created per call and disposed in the outer finally, so every exit,
            // including the early return, releases it.
            var context = await _factory.CreateDbContextAsync();
            try
            {
                // When no group has this UniqueKey, the notification is only logged. No audit data
                // is set and nothing is saved.
                if (await context.MPGs.FirstOrDefaultAsync(p => p.UniqueKey == notification.MonitorPointGroupKey) is not { } mpg)
                {
                    _logger.LogGuid(Level.Verbose, "Unable to locate monitor point group", notification.MonitorPointGroupKey);
                    return;
                }

                _audit.Area = AuditArea.Remote;
                _audit.Action = AuditAction.Set;

                // The IsSecuredArea flag picks the audited hardware type here. Later it also picks
                // the command code and what goes into variable 2.
                if (mpg.IsSecuredArea)
                {
                    _audit.AddHardwareItem(Globals.SecuredAreaType, notification.MonitorPointGroupKey);
                }
                else 
                {
                    _audit.AddHardwareItem(Globals.MonitorPointGroupType, notification.MonitorPointGroupKey);
                }

                _audit.AddActionDescription($"Mode [{notification.Mode.Humanize()}]");

                try
                {
                    var cp = GetControlParams(notification.Mode);

                    var op = _audit.OperatorName;
                    var packedAddress = PackedAddress.Encode(HardwareType.MonitorPointGroup, mpg.Site ?? 0, mpg.Controller ?? 0, mpg.MPGNumber ?? 0);
                    // Only MPGNumber is defaulted here, so a null Site or Controller prints as
                    // empty text. With site 1, controller 2, group 5 and ForceArm this reads "MPG
                    // 1.2.MPG5 CONTROLLED (FORCE ARM) by" the operator ": Flex".
                    var message = $"MPG {mpg.Site}.{mpg.Controller}.MPG{mpg.MPGNumber ?? 0} CONTROLLED ({cp.Message}) by {op} : Flex";

                    _audit.AddAuditDetail("Audit Text", message, AuditPropertyTypeCode.String);
                    // Variable 1 repeats the controller. Variable 2 holds the macro ID for a
                    // secured area and the group number otherwise. Variables 3 and 4 take the mode
                    // parameters, and variable 9 takes the packed address. Both dates are the
                    // local current time.
                    context.Add(new DRARAVANHardwareControl
                    {
                        AuditText = message,
                        DateRequested = DateTime.Now,
                        DateSent = DateTime.Now,
                        DRARAVANCommand = mpg.IsSecuredArea ? 312 : 321,
                        DRARAVANSite = mpg.Site ?? 0,
                        DNASSP = mpg.Controller ?? 0,
                        RequestedBy = op,
                        VariableQty = 0,
                        DRARAVANStatus = (int)HardwareStatus.Pending,
                        DRARAVANVariable1 = mpg.Controller ?? 0,
                        DRARAVANVariable2 = mpg.IsSecuredArea ? mpg.MacroID ?? 0 : mpg.MPGNumber ?? 0,
                        DRARAVANVariable3 = cp.LParm1,
                        DRARAVANVariable4 = cp.LParm2,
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
                    // Failures while building or saving the row are logged and rethrown so the
                    // caller still sees them. Failures in the lookup above are not logged by this
                    // block.
                    _logger.LogException(e);
                    throw;
                }
            }
            finally
            {
                if (context is not null) await context.DisposeAsync();
            }
        }

        protected internal class ControlParams
        {
            public int LParm1 { get; set; }
            public int LParm2 { get; set; }
            public string Message { get; set; }
        }
    }
}
