/*
 * Handles a credential-download notification by putting MQTT messages on the "isonas-system"
 * queue. Controllers are read without tracking and sorted by ID. When the notification carries no
 * credentials, each controller gets one full-download command. Otherwise, each controller gets one
 * DownloadCredential message for every credential. Audit details build up on a child audit, which
 * is saved once per controller.
 */
using System.Data;

using Flex.API.Messages;
using Flex.Audit;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Isonas.Commands;
using Flex.Localization;
using Flex.Mqtt;

using MediatR;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;

using MQTTnet.Extensions.ManagedClient;

using static Flex.EntityFrameworkCore.BaseDraravanFusionModel;

namespace Flex.Hardware.Isonas.Handlers;


public class DownloadCredentialsHandler : INotificationHandler<Flex.API.Messages.DownloadCredentials>
{
    /// <summary>
    /// Each Handle call creates its own context from this factory, and "await using" disposes it
    /// when the call ends.
    /// </summary>
    private readonly IDbContextFactory<DraravanFusionModel> _factory;

    private readonly Gurock.SmartInspect.ISession<DownloadCredentialsHandler> _logger;

    private readonly IFlexAudit _audit;

    private readonly IManagedMqttClient _client;



    public DownloadCredentialsHandler(IDbContextFactory<DraravanFusionModel> factory, Gurock.SmartInspect.ISession<DownloadCredentialsHandler> logger, IFlexAudit audit, IManagedMqttClient client)
    {
        _factory = factory;
        _logger = logger;
        _logger.Level = Gurock.SmartInspect.Level.Verbose;
        // The child audit's CorrelationId is set on every message this handler sends, so
        // controller traffic can be matched to the audit record.
        _audit = audit.CreateChild();
        _client = client;
    }



    public async Task Handle(Flex.API.Messages.DownloadCredentials notification, CancellationToken cancellationToken)
    {
        using var method = _logger.TrackMethod(Gurock.SmartInspect.Level.Verbose, this);
        await using var context = await _factory.CreateDbContextAsync(cancellationToken);
        try
        {
            // Only ID, Description and Site are selected, which limits the query to those columns.
            // Ordering by ID fixes the order in which controllers receive messages. If there are
            // no controllers, nothing is sent or audited.
            var controllers = await context.IsonasControllers
                .AsNoTracking()
                .Select(p => new { p.ID, p.Description, p.Site })
                .OrderBy(p => p.ID)
                .ToListAsync(cancellationToken);
            foreach (var controller in controllers)
            {
                // This check runs for every controller even though the list does not change. An
                // empty list selects the full download, sent with Tag and Station set to 0.
                if (!notification.Credentials.Any())
                {
                    var message = new Flex.Hardware.Isonas.Commands.DownloadCredentials
                    {
                        Site = controller.Site,
                        UniqueKey = controller.ID,
                        Tag = 0,
                        Station = 0,
                        CorrelationId = _audit.CorrelationId
                    };
                    var description = $"Downloading all credentials to controller 1.{controller.ID}: {controller.Description}";
                    _ = _audit.AddAuditDetail("Audit Text", description, AuditPropertyTypeCode.Information);
                    _logger.LogVerbose(description);
                    await _client.EnqueueAsync(p => p.SendQueueMessage("isonas-system", message));
                    await _audit.SaveChangesAsync();
                    // Skips the per-credential loop; the full-download branch saves the
                    // audit per controller, like the per-credential path.
                    continue;
                }
                foreach (var credential in notification.Credentials)
                {
                    // The "1." before the ID is literal text; for example, controller ID 3 appears
                    // as "controller 1.3".
                    var description = $"Downloading credential '{credential.UniqueKey}' to controller 1.{controller.ID}: {controller.Description}";
                    _ = _audit.AddAuditDetail("Audit Text", description, AuditPropertyTypeCode.Information);
                    _logger.LogVerbose(description);
                    var message = new DownloadCredential
                    {
                        Site = controller.Site,
                        KeycardId = credential.KeyCardID,
                        UniqueKey = controller.ID,
                        OriginalPIN = int.TryParse(credential.PinCode, out var pin) ? pin : 0,
                        Tag = 0,
                        Station = 0,
                        CorrelationId = _audit.CorrelationId
                    };
                    await _client.EnqueueAsync(p => p.SendQueueMessage("isonas-system", message));
                }
                // The save happens only after every credential message for this controller has
                // been enqueued. If an enqueue throws, the details added for this controller are
                // not saved.
                await _audit.SaveChangesAsync();
            }
        }
        catch (Exception ex)
        {
            // The exception is logged and then rethrown with "throw;", which keeps the original
            // stack trace for the caller.
            _logger.LogException(ex);
            throw;
        }
    }

}
