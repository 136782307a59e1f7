/*
 * Queues credential downloads by adding one issue-command row, with the AdbCardI64 command, for
 * every pair of site and credential. The rows are then saved together with the child audit.
 * Notifications from remote causes and null credential lists return at once, before any logging or
 * database work. Sites are read untracked, ordered by site number and then by description, and any
 * exception is logged and rethrown.
 */
using FlexAPIMessages = Flex.API.Messages;
using Flex.Audit;
using Flex.EntityFrameworkCore;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Mercury.Handlers
{
	public class DownloadCredentialsHandler : INotificationHandler<FlexAPIMessages.DownloadCredentials>
	{
		private readonly IDbContextFactory<DraravanFusionModel> _factory;
		private readonly ISession<DownloadCredentialsHandler> _logger;
		private readonly IFlexAudit _audit;

		public DownloadCredentialsHandler(IDbContextFactory<DraravanFusionModel> factory, ISession<DownloadCredentialsHandler> logger, IFlexAudit audit)
		{
			_factory = factory;
			_logger = logger;
			_logger.Level = Level.Verbose;
			_audit = audit.CreateChild();
		}

		public async Task Handle(FlexAPIMessages.DownloadCredentials notification, CancellationToken cancellationToken)
		{
			// These checks come before TrackMethod and context creation, so skipped notifications
			// leave no trace in the log.
			if (notification.Reason == FlexAPIMessages.DownloadCredentials.Cause.Remote || notification.Credentials is null) return;

			using var method = _logger.TrackMethod(Level.Verbose, this, "Handle");
			var context = await _factory.CreateDbContextAsync(cancellationToken);
			try
			{
				_audit.Area = AuditArea.Control;
				_audit.Action = AuditAction.Update;
				var sites = await context.Sites.AsNoTracking().OrderBy(p => p.Site1).ThenBy(p => p.SiteDescription).ToListAsync(cancellationToken);

				foreach (var site in sites)
				{
					// An empty credential list returns from inside the loop, so neither the rows
					// nor the audit are saved. If there are no sites at all, the loop does not run
					// and the audit is still saved.
					if (!notification.Credentials.Any()) return;

					foreach (var credential in notification.Credentials)
					{
						// For example, 4 sites and 5 credentials give 20 rows. A null CardNumber
						// is written as ObjectID 0 through GetValueOrDefault.
						context.Add(new DRARAVANIssueCommand
						{
							DRARAVANStation = 0,
							DRARAVANSite = site.Site1,
							Downloaded = false,
							DownloadOrder = 0,
							CommandID = (int)Flex.API.Enumerations.CommandCode.AdbCardI64,
							ObjectID = credential.CardNumber.GetValueOrDefault(),
							DNASIO = credential.KeyCardID,
							Spare1 = -1,
							Parameters = string.Empty,
							RequestedBy = _audit.OperatorName,
							AuditText = _audit.AddAuditDetail("Audit Text", $"Card {credential.CardNumber} DOWNLOADED by {_audit.OperatorName}", AuditPropertyTypeCode.AUDIT_STRUCT_STRING),
							DateRequested = DateTime.Now,
						});
					}
				}

				if (context.HasChanges())
				{
					await context.SaveChangesAsync(cancellationToken);
				}

				// The audit is saved after the rows, so a failed row save throws before the audit
				// is written.
				await _audit.SaveChangesAsync();
			}
			catch (Exception ex)
			{
				_logger.LogException(ex);
				throw;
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
