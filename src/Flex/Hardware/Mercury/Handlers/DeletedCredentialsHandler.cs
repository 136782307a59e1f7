/*
 * Turns a credential-deletion notification into pending card-delete hardware command rows and
 * saves them together with an audit record. Controllers are read untracked, ordered by site and
 * then by controller number, and one row is queued for every pair of controller and credential.
 * For example, 3 controllers and 2 credentials give 6 rows. Each row carries the cardholder's
 * name, and its audit text comes from the child audit. Any exception is logged and rethrown to the
 * publisher.
 */
using FlexAPIMessages = Flex.API.Messages;
using Flex.Audit;
using Flex.EntityFrameworkCore;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Mercury.Handlers
{
	public class DeletedCredentialsHandler : INotificationHandler<FlexAPIMessages.DeleteCredentials>
	{
		private readonly IDbContextFactory<DraravanFusionModel> _factory;
		private readonly ISession<DeletedCredentialsHandler> _logger;
		private readonly IFlexAudit _audit;

		public DeletedCredentialsHandler(IDbContextFactory<DraravanFusionModel> factory, ISession<DeletedCredentialsHandler> logger, IFlexAudit audit)
		{
			_factory = factory;
			_logger = logger;
			_logger.Level = Level.Verbose;
			// The child is created once in the constructor and kept in a readonly field, so every
			// Handle call on this instance adds to that same child.
			_audit = audit.CreateChild();
		}

		public async Task Handle(FlexAPIMessages.DeleteCredentials notification, CancellationToken cancellationToken)
		{
			var cId = _audit.CorrelationId;

			using var method = _logger.TrackMethod(Level.Verbose, this, "Handle");
			// await using disposes the context when the method exits, including when an exception
			// is rethrown.
			await using var context = await _factory.CreateDbContextAsync(cancellationToken);
			try
			{
				_audit.Area = AuditArea.Control;
				_audit.Action = AuditAction.Update;
				_audit.AddActionDescription("Download Credential");

				// The query projects an anonymous type and uses AsNoTracking, so the only entities
				// the context tracks are the command rows added below.
				var controllers = await (from p in context.Controllers
										 select new { p.Site, p.Controller1, p.PackedAddress, p.Description, p.UniqueKey })
										 .AsNoTracking().OrderBy(p => p.Site).ThenBy(p => p.Controller1)
										 .ToListAsync(cancellationToken);

				var cardHolderName = string.Empty;
				if (notification.Cardholder is not null)
				{
					// Trim removes the joining space when one part is missing. FirstName "Ann"
					// with an empty LastName gives "Ann", and two nulls give an empty string.
					cardHolderName = $"{notification.Cardholder.FirstName} {notification.Cardholder.LastName}".Trim();
				}

				foreach (var controller in controllers)
				{
					foreach (var credential in notification.Credentials)
					{
						// This call sits inside the credential loop, so the controller's key is
						// added once for each credential, not once per controller.
						_audit.AddHardwareItem("0:Controller", controller.UniqueKey);
						_logger.LogVerbose("Removing credential '{0}' from controller {1}.{2}: {3}", credential.CardNumber, controller.Site, controller.Controller1, controller.Description);
						// AuditText takes the return value of AddAuditDetail, so the same call
						// both records the detail on the audit and fills the row.
						context.Add(new DRARAVANHardwareControl
						{
							AuditText = _audit.AddAuditDetail("Audit Text", $"Card {credential.CardNumber} DELETED by {_audit.OperatorName}", AuditPropertyTypeCode.AUDIT_STRUCT_STRING),
							DateRequested = DateTime.Now,
							DateSent = DateTime.Now,
							DRARAVANCommand = (int)Flex.API.Enumerations.CommandCode.CardDeleteI64,
							DRARAVANSite = controller.Site,
							DNASSP = controller.Controller1,
							DRARAVANVariable8 = -1,
							DRARAVANVariable9 = Convert.ToInt32(controller.PackedAddress),
							KeyNumber = credential.CardNumber,
							RequestedBy = _audit.OperatorName,
							VariableQty = 0x22,	// Credential = 2 DWORDS (2) + 32 byte text (32)
							DRARAVANStringData = cardHolderName,
							DRARAVANStatus = (int)HardwareStatus.Pending,
							DRARAVANVariable1 = 0,
							DRARAVANVariable2 = 0,
							DRARAVANVariable3 = 0,
							DRARAVANVariable4 = 0,
							DRARAVANVariable5 = 0,
							DRARAVANVariable6 = 0,
							DRARAVANVariable7 = 0

						});
					}
				}

				// With no controllers or no credentials nothing is added, and the database save is
				// skipped.
				if (context.HasChanges())
				{
					await context.SaveChangesAsync(cancellationToken);
				}
				// The audit is saved even when no rows were queued.
				await _audit.SaveChangesAsync();
			}
			catch (Exception ex)
			{
				_logger.LogException(ex);
				throw;
			}
		}
	}
}
