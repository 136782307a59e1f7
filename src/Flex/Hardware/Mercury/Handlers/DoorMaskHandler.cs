/*
 * Turns a door-mask notification into one pending hardware command row. The handler looks up the
 * door by its key, picks MasterForced or MasterHeld from the alarm type, and writes the mask flag
 * as 1 or 0. Before adding the row it sets the area, action, door item, action description and
 * audit text on the injected audit. The context is disposed in the finally block on every path
 * after it is created, including the early return for an unknown door.
 */
using FlexHardwareMessages = Flex.Hardware.Messages;
using Flex.Audit;
using Flex.Common;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects.Enumerations;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Mercury.Handlers
{
	public class DoorMaskHandler : INotificationHandler<FlexHardwareMessages.DoorMask>
	{
		private readonly IFlexAudit _audit;
		private readonly IDbContextFactory<DraravanFusionModel> _factory;
		private readonly ISession<DoorMaskHandler> _logger;

		public DoorMaskHandler(IDbContextFactory<DraravanFusionModel> factory, ISession<DoorMaskHandler> logger, IFlexAudit audit)
		{
			_factory = factory;
			_logger = logger;
			_logger.Level = Level.Verbose;
			// Unlike the credential handlers, this one uses the injected audit directly rather
			// than a child of it.
			_audit = audit;
		}

		/// <summary>
		/// The publisher awaits it, so the row is saved before publishing returns and an exception
		/// rethrown here reaches the publisher.
		/// </summary>
		public async Task Handle(FlexHardwareMessages.DoorMask notification, CancellationToken cancellationToken)
		{
			using var method = _logger.TrackMethod(Level.Verbose, this, "Handle");
			_logger.LogObject("notification", notification);

			// The context is not declared with using; the outer finally disposes it instead.
			var context = await _factory.CreateDbContextAsync();
			try
			{
				var door = await context.Doors.FirstOrDefaultAsync(p => p.UniqueKey == notification.DoorKey);
				if (door is null)
				{
					// This return happens before the audit is touched, so an unknown door key
					// leaves no audit entries.
					_logger.LogGuid(Level.Verbose, "Unable to located door", notification.DoorKey);
					return;
				}

				_audit.Area = AuditArea.Control;
				_audit.Action = AuditAction.Update;

				_audit.AddHardwareItem(Globals.DoorType, notification.DoorKey);
				// For example, Alarm Forced with Mask true gives "Mask [Forced/Disarmed]". Any
				// alarm value other than Forced is shown as "Held".
				_audit.AddActionDescription($"Mask [{(notification.Alarm == DoorAlarm.Forced ? "Forced" : "Held")}/{(notification.Mask ? "Disarmed" : "Armed")}]");

				try
				{
					var auditDescription = string.Empty;
					var operatorName = _audit.OperatorName;
					// The port address is built from the door's site, controller and door number,
					// with a last argument of 0. It goes into DRARAVANVariable9.
					var packedAddress = PackedAddress.Encode(HardwareType.Port, door.Site, door.SSP, door.DoorID, 0);
					Flex.API.Enumerations.CommandCode commandCode;

					// Any alarm value other than Forced falls through to MasterHeld, which matches
					// the action description above.
					if (notification.Alarm == DoorAlarm.Forced)
					{
						commandCode = Flex.API.Enumerations.CommandCode.MasterForced;
						auditDescription = $"Door {door.Site}.{door.SSP}.D{door.DoorID} CONTROLLED (ACM Forced) by {operatorName} : Flex";
					}
					else
					{
						commandCode = Flex.API.Enumerations.CommandCode.MasterHeld;
						auditDescription = $"Door {door.Site}.{door.SSP}.D{door.DoorID} CONTROLLED (ACM Held) by {operatorName} : Flex";
					}

					_audit.AddAuditDetail("Audit Text", auditDescription, AuditPropertyTypeCode.AUDIT_STRUCT_STRING);

					// Variable1 and Variable2 hold the door's controller and door number, and
					// Convert.ToInt32 turns the mask flag into 1 for true and 0 for false.
					await context.AddAsync(new DRARAVANHardwareControl
					{
						AuditText = auditDescription,
						DateRequested = DateTime.Now,
						DateSent = DateTime.Now,
						DRARAVANCommand = (int)commandCode,
						DRARAVANSite = door.Site,
						DNASSP = door.SSP,
						RequestedBy = operatorName,
						VariableQty = 1,
						DRARAVANStatus = (int)HardwareStatus.Pending,
						DRARAVANVariable1 = door.SSP,
						DRARAVANVariable2 = door.DoorID,
						DRARAVANVariable3 = Convert.ToInt32(notification.Mask),
						DRARAVANVariable4 = 0,
						DRARAVANVariable5 = 0,
						DRARAVANVariable6 = 0,
						DRARAVANVariable7 = 0,
						DRARAVANVariable8 = -1,
						DRARAVANVariable9 = Convert.ToInt32(packedAddress),
						DRARAVANStringData = String.Empty
					});

					if (context.HasChanges())
					{
						await context.SaveChangesAsync();
					}
				}
				catch (Exception ex)
				{
					// This catch only covers the work after the door lookup. An exception from the
					// lookup is not logged here, though the finally block still disposes the
					// context.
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
