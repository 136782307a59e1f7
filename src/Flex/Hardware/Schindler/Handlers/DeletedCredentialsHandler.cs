/*
 * Handles a delete notification by removing the Schindler card row for each credential, queuing a
 * matching external-system download entry and adding an audit detail. All database changes are
 * saved together after the loop, and then the audit is saved. Any exception is logged and
 * rethrown.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flex.API.Messages;
using Flex.Audit;
using Flex.EntityFrameworkCore;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Schindler.Handlers;

public class DeletedCredentialsHandler : INotificationHandler<DeleteCredentials>
{
    #region Members

    private readonly DraravanFusionModel _context;
    private readonly ISession<DeletedCredentialsHandler> _logger;
    private readonly IFlexAudit _audit;

    #endregion

    #region Constructors

    public DeletedCredentialsHandler(
        DraravanFusionModel context,
        ISession<DeletedCredentialsHandler> logger,
        IFlexAudit audit)
    {
        _context = context;
        _logger = logger;
        _logger.Level = Level.Verbose;

        // Each handler instance gets its own child audit, and its details are saved at the end of
        // Handle.
        _audit = audit.CreateChild();
    }

    #endregion

    #region Handlers

    public async Task Handle(DeleteCredentials notification, CancellationToken cancellationToken)
    {
        using (_logger.TrackMethod(Level.Verbose, this, nameof(Handle)))
        {
            try
            {
                foreach (var cardInfo in notification.Credentials)
                {
                    // The card is read untracked. Remove then attaches it and marks it deleted, so
                    // the row is only deleted when changes are saved.
                    var card = await _context.SchindlerCards.AsNoTracking()
                        .FirstOrDefaultAsync(p => p.KeyCardId == cardInfo.KeyCardID, cancellationToken);

                    // Credentials without a Schindler card are skipped and get no download entry
                    // or audit detail.
                    if(card == null) continue;
                    
                    _context.SchindlerCards.Remove(card);

                    await _context.ExternalSystemDownloads
                        .AddAsync(new ExternalSystemDownload
                        {
                            SrcSystem = Globals.SourceSystem,
                            KeycardId = cardInfo.KeyCardID,
                            Operation = 2,
                            GroupId = 0
                        }, cancellationToken);

                    _audit.AddAuditDetail("Schindler card removed", cardInfo.KeyCardID,
                        AuditPropertyTypeCode.KeycardKeypress);

                    _logger.LogInt(Level.Message, "Deleted Schindler card", cardInfo.KeyCardID);
                }

                // One save covers every removal and queued download. If it throws, the audit save
                // below is skipped.
                if (_context.HasChanges())
                {
                    await _context.SaveChangesAsync(cancellationToken);
                }

                await _audit.SaveChangesAsync();
            }
            catch (Exception e)
            {
                _logger.LogException(e);
                throw;
            }
        }
    }

    #endregion
}
