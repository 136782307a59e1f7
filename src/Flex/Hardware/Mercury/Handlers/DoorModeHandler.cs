/*
 * Turns a door-mode notification into one pending hardware command row for the door. The mode
 * string is first parsed into the DoorMode enum, ignoring case. An unparsable mode or an unknown
 * door key ends the call after logging, with no row and no audit entries. The row carries the
 * notification's own command code and the parsed mode's numeric value. The context exists only
 * after a successful parse and is disposed in the finally block.
 */
using FlexHardwareMessages = Flex.Hardware.Messages;
using Flex.API.Enumerations;
using Flex.Audit;
using Flex.Common;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects.Enumerations;
using Gurock.SmartInspect;
using Humanizer;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Mercury.Handlers
{
	public class DoorModeHandler : INotificationHandler<FlexHardwareMessages.DoorMode>
	{
		private readonly IDbContextFactory<DraravanFusionModel> _factory;
		private readonly ISession<DoorModeHandler> _logger;
		private readonly IFlexAudit _audit;

		public DoorModeHandler(IDbContextFactory<DraravanFusionModel> factory, ISession<DoorModeHandler> logger, IFlexAudit audit)
		{
			_factory = factory;
			_logger = logger;
			_audit = audit;
		}

		/// <summary>
		/// The publisher awaits it and sees its exceptions. Nothing in this method saves the audit;
		/// it only adds entries.
		/// </summary>
		public async Task Handle(FlexHardwareMessages.DoorMode notification, CancellationToken cancellationToken)
		{
			using var method = _logger.TrackMethod(Level.Verbose, this, "Handle");
			_logger.LogObject("notification", notification);

			// Enum.TryParse also accepts numeric strings, including numbers DoorMode does not
			// define, so a string such as "99" passes this check.
			if (!Enum.TryParse(typeof(DoorMode), notification.Mode, true, out var doorMode))
			{
				_logger.LogString(Level.Error, "DoorMode parameter is not a valid door mode for Mercury doors.", notification.Mode);
				return;
			}

			// The context is created only after the mode has parsed, so an invalid mode never
			// opens a database connection.
			var context = await _factory.CreateDbContextAsync();
			try
			{
				var door = await context.Doors.FirstOrDefaultAsync(p => p.UniqueKey == notification.DoorKey);
				if (door is null)
				{
					_logger.LogGuid(Level.Verbose, "Unable to locate door", notification.DoorKey);
					return;
				}

				_audit.Area = AuditArea.Control;
				_audit.Action = AuditAction.Update;
				_audit.AddHardwareItem(Globals.DoorType, notification.DoorKey);
				// Humanize turns a PascalCase mode string into words, so a mode such as "CardOnly"
				// would read "Mode [Card only]".
				_audit.AddActionDescription($"Mode [{notification.Mode.Humanize()}]");

				try
				{
					var operatorName = _audit.OperatorName;
					var packedAddress = PackedAddress.Encode(HardwareType.Port, door.Site, door.SSP, door.DoorID, 0);

					var auditText = string.Empty;
					var timeInSeconds = 0;

					// Only DoorModeOverride passes on the requested duration. Every other command
					// code sends 0 seconds in DRARAVANVariable4.
					switch (notification.CommandCode)
					{
						case CommandCode.DoorModeOverride:
							auditText = $"Reader {door.Site}.{door.SSP}.D{door.DoorID} set to Override Mode {notification.Mode} by {operatorName} : Flex";
							// The duration is passed through unchanged, with no range check in
							// this method.
							timeInSeconds = notification.Duration;
							break;

						default:
							timeInSeconds = 0;
							auditText = $"Reader {door.Site}.{door.SSP}.D{door.DoorID} set to Mode {notification.Mode} by {operatorName} : Flex";
							break;
					}

					if (!String.IsNullOrEmpty(auditText))
					{
						_audit.AddAuditDetail("Audit Text", auditText, AuditPropertyTypeCode.AUDIT_STRUCT_STRING);
					}

					// VariableQty is 0 here, while the mask handler sends 1 for the same slots.
					// Variable3 takes the underlying integer of the parsed enum.
					context.Add(new DRARAVANHardwareControl
					{
						AuditText = auditText,
						DateRequested = DateTime.Now,
						DateSent = DateTime.Now,
						DRARAVANCommand = (int)notification.CommandCode,
						DRARAVANSite = door.Site,
						DNASSP = door.SSP,
						RequestedBy = operatorName,
						VariableQty = 0,
						DRARAVANStatus = (int)HardwareStatus.Pending,
						DRARAVANVariable1 = door.SSP,
						DRARAVANVariable2 = door.DoorID,
						DRARAVANVariable3 = Convert.ToInt32(doorMode),
						DRARAVANVariable4 = timeInSeconds,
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
				catch (Exception ex)
				{
					// Exceptions from the door lookup bypass this log call, though the finally
					// block still disposes the context.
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
