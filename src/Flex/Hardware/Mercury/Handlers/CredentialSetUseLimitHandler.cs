/*
 * Queues a "set user counter" hardware command on every controller for one keycard when a
 * CredentialSetUseLimit notification arrives. It opens its own database context and looks up the
 * keycard by the notification's credential key. It then loads every controller's site, number and
 * key, and logs and returns without writing anything if either lookup comes back empty. Otherwise
 * it fills the shared audit object, adds one pending command row per controller and saves them
 * together. Errors while building or saving are logged and rethrown.
 */
using System;
using System.Linq;
using Flex.API.Messages;
using Flex.Audit;
using Flex.Common;
using Flex.EntityFrameworkCore;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Mercury.Handlers
{
    public class CredentialSetUseLimitHandler : INotificationHandler<CredentialSetUseLimit>
    {
        private readonly IDbContextFactory<DraravanFusionModel> _factory;
        private readonly ISession<CredentialSetUseLimitHandler> _logger;
        private readonly IFlexAudit _audit;

        public CredentialSetUseLimitHandler(IDbContextFactory<DraravanFusionModel> factory, ISession<CredentialSetUseLimitHandler> logger, IFlexAudit audit)
        {
            _factory = factory;
            _logger = logger;
            _logger.Level = Level.Verbose;
            _audit = audit;
        }

        /// <summary>
        /// The publisher waits for the save, and an exception rethrown here returns to whoever
        /// published the notification.
        /// </summary>
        public async Task Handle(CredentialSetUseLimit notification, CancellationToken cancellationToken)
        {
            using (_logger.TrackMethod(Level.Verbose, this, nameof(Handle)))
            {
                // A new context is created for each notification and disposed asynchronously when
                // Handle ends, so the command rows below are tracked only by this instance until
                // they are saved.
                await using var model = await _factory.CreateDbContextAsync();

                _logger.LogObject(nameof(notification), notification);

                // Yields null when no keycard has this unique key, which the next check handles.
                var record = await model.Keycards
                    .FirstOrDefaultAsync(p => p.UniqueKey == notification.CredentialKey);

                if (record is null)
                {
                    _logger.LogGuid(Level.Verbose, "Unable to locate credential", notification.CredentialKey);
                    return;
                }

                // No filter is applied, so the command is later queued for every controller in the
                // table; only the three projected fields are read from the database.
                var controllers = await model.Controllers
                    .Select(p => new
                    {
                        p.Site,
                        Controller = p.Controller1,
                        p.UniqueKey
                    })
                    .ToListAsync();

                // Returning here comes before any audit field is set, so an empty controller list
                // leaves the audit untouched.
                if (!controllers.Any())
                {
                    _logger.LogVerbose("No controllers to send command to.");
                    return;
                }

                _audit.Area = AuditArea.Keycard;
                _audit.Action = AuditAction.Change;
                _audit.AddActionDescription($"Use Limit [{notification.UseLimit}]");

                try
                {
                    // hardware
                    var op = _audit.OperatorName;
                    // For card number 1234 and a limit of 5, this reads "Use Limit set for card(s)
                    // 1234 to 5 by " followed by the operator name and " : Flex".
                    var auditText = $"Use Limit set for card(s) {record.CardNumber} to {notification.UseLimit} by {op} : Flex";
                    _audit.AddAuditDetail("Audit Text", auditText, AuditPropertyTypeCode.ActivityReference);

                    foreach (var item in controllers)
                    {
                        // The packed address identifies the whole controller, so the two trailing
                        // parts are zero. It is later narrowed to int for DRARAVANVariable9.
                        var controller = PackedAddress.Encode(HardwareType.Controller, item.Site, item.Controller, 0, 0);
                        // Each controller's key is also recorded on the audit as an affected
                        // hardware item.
                        _audit.AddHardwareItem("0:Controller", item.UniqueKey);

                        // Each row starts as Pending. The controller number is in Variable1, the
                        // new limit in Variable3 and the card in KeyNumber.
                        model.Add(new DRARAVANHardwareControl
                        {
                            AuditText = auditText,
                            DateRequested = DateTime.Now,
                            DateSent = DateTime.Now,
                            DRARAVANCommand = (int)DRARAVANCommand.SetUserCounter,
                            DRARAVANSite = item.Site,
                            DNASSP = item.Controller,
                            RequestedBy = op,
                            VariableQty = 0,
                            DRARAVANStatus = (int)HardwareStatus.Pending,
                            DRARAVANVariable1 = item.Controller,
                            DRARAVANVariable2 = 0,
                            DRARAVANVariable3 = notification.UseLimit,
                            DRARAVANVariable4 = 0,
                            DRARAVANVariable5 = 0,
                            DRARAVANVariable6 = 0,
                            DRARAVANVariable7 = 0,
                            DRARAVANVariable8 = -1,
                            DRARAVANVariable9 = Convert.ToInt32(controller),
                            DRARAVANStringData = string.Empty,
                            KeyNumber = record.KeyNumber
                        });
                    }

                    // Rows for all controllers are written by a single SaveChangesAsync call.
                    if (model.HasChanges())
                    {
                        await model.SaveChangesAsync();
                    }
                }
                catch (Exception e)
                {
                    // A bare throw keeps the original stack trace after the exception is logged.
                    _logger.LogException(e);
                    throw;
                }
            }
        }
    }
}
