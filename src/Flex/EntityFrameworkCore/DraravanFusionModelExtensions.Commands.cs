/*
 * Queues work for controllers by adding rows to the model's card-issue and hardware-control sets,
 * and reads operator SSP lists back as site and controller numbers. The card-issue helpers all end
 * in one full AddDraravanIssueCommand overload, and the direct-command helpers end in the long
 * AddDraravanDirectCommand overload. Both overloads fill every column and stamp RequestedBy from
 * the rights store's Username. Each add returns EF Core's AddAsync ValueTask, which only starts
 * tracking the new entity, so the caller must still save changes to write the rows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.API.DataObjects;
using Flex.API.Enumerations;
using Flex.Authorization;
using Flex.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace Flex.EntityFrameworkCore
{
    public static partial class DraravanFusionModelExtensions
    {
        public static async Task InsertIssueCommands(this DraravanFusionModel self, IOperatorRightsStore rightsStore, List<CredentialDownload> downloads)
        {
            // The items are awaited one after another because a DbContext does not allow
            // concurrent operations. A download with no CardNumber is queued with key number 0,
            // not null.
            foreach (var item in downloads)
                    await self.AddDraravanIssueCommand(rightsStore, item.AuditText, item.Site, item.SSP, item.CardNumber ?? 0, item.CredentialId);
        }
        /// <summary>
        /// Takes the key number and credential id from the keycard; site and controller default to
        /// 0.
        /// </summary>
        public static ValueTask<EntityEntry<DRARAVANIssueCommand>> AddCredentialDownload(this DraravanFusionModel self, IOperatorRightsStore rightsStore, string auditText, Keycard keyCard, int site = 0, int controller = 0)
        {
            return self.AddCredentialDownload(rightsStore, auditText, keyCard.KeyNumber, keyCard.KeycardID, site, controller);
        }
        /// <summary>
        /// Queues the card with station 0, download order 0 and point 0, spare -1, not yet
        /// downloaded, a default download date, and the current local time as the request date.
        /// </summary>
        public static ValueTask<EntityEntry<DRARAVANIssueCommand>> AddCredentialDownload(this DraravanFusionModel self, IOperatorRightsStore rightsStore, string auditText, ulong? cardNumber, int credentialId, int site = 0, int controller = 0)
        {
            return self.AddDraravanIssueCommand(rightsStore, station: 0, site: site, ssp: controller, downloadOrder: 0, commandCode: CommandCode.AdbCardI64, keyNumber: cardNumber, keyCardId: credentialId, point: 0, spare: -1, downloaded: false, dateDownloaded: Globals.DefaultDateTime, dateRequested: DateTime.Now, parameters: string.Empty, auditText: auditText);
        }
        public static ValueTask<EntityEntry<DRARAVANIssueCommand>> AddDraravanIssueCommand(this DraravanFusionModel self, IOperatorRightsStore rightsStore, string auditText, int site, int ssp, ulong? keyNumber, int keyCardId)
        {
            // The same card row as AddCredentialDownload builds, except that the station here is
            // -69.
            return self.AddDraravanIssueCommand(rightsStore, station: -69, site: site, ssp: ssp, downloadOrder: 0, commandCode: CommandCode.AdbCardI64, keyNumber: keyNumber, keyCardId: keyCardId, point: 0, spare: -1, downloaded: false, dateDownloaded: Globals.DefaultDateTime, dateRequested: DateTime.Now, parameters: string.Empty, auditText: auditText);
        }
        /// <summary>
        /// The command code is stored as its int value in CommandID, the key number goes to
        /// ObjectID and the keycard id to DNASIO. Nothing is checked, so every value reaches the
        /// row as given.
        /// </summary>
        public static ValueTask<EntityEntry<DRARAVANIssueCommand>> AddDraravanIssueCommand(this DraravanFusionModel self, IOperatorRightsStore rightsStore, int station, int site, int ssp, int downloadOrder, CommandCode commandCode, ulong? keyNumber, int keyCardId, int point, int spare, bool downloaded, DateTime dateDownloaded, DateTime dateRequested, String parameters, string auditText)
        {
            return self.DRARAVANIssueCommands.AddAsync(new DRARAVANIssueCommand
            {
                DRARAVANStation = station,
                DRARAVANSite = site,
                DNASSP = ssp,
                DownloadOrder = downloadOrder,
                CommandID = (int)commandCode,
                ObjectID = keyNumber,
                DNASIO = keyCardId,
                DRARAVANPoint = point,
                Spare1 = spare,
                Downloaded = downloaded,
                DateDownloaded = dateDownloaded,
                DateRequested = dateRequested,
                Parameters = parameters,
                RequestedBy = rightsStore.Username,
                AuditText = auditText
            });
        }
        /// <summary>
        /// A direct command that names only its controller (the first variable) and a card number.
        /// </summary>
        public static ValueTask<EntityEntry<DRARAVANHardwareControl>> AddDraravanDirectCommand(this DraravanFusionModel self, IOperatorRightsStore rightsStore, string auditText, int site, CommandCode commandCode, int variableQuantity, int draravanVariable1, ulong? states7 = null)
        {
            // Variables 2 to 8 and the packed address are set to 0 and the string data is left
            // empty. states7 is passed on as the row's KeyNumber.
            return self.AddDraravanDirectCommand(rightsStore, auditText, site, commandCode, variableQuantity, draravanVariable1, 0, 0, 0, 0, 0, 0, 0, 0, string.Empty, states7);
        }

        /// <summary>
        /// The controllers (SSPs) in the operators' SSP lists, unpacked from their addresses
        /// (site in bits 25 and up, controller in bits 17-24), each once when distinct is set.
        /// </summary>
        public static IQueryable<OperatorSspEntry> FilterOperatorSSPs(this DraravanFusionModel self, Guid credentialKey, bool distinct)
        {
            // Untracked, because the entries are only read. Example: OperatorSSP 0x20A0000
            // (34209792) gives SiteId 34209792 / 0x2000000 = 1, and SspId (34209792 / 0x20000) &
            // 0xFF = 261 & 255 = 5.
            var entries = self.DRARAVANOperatorSSPs.AsNoTracking()
                .Select(p => new OperatorSspEntry { SiteId = p.OperatorSSP / 0x2000000, SspId = (p.OperatorSSP / 0x20000) & 0xFF, OperatorSSPId = p.OperatorSSP });
            // Distinct compares all three fields, and the packed value decides the other two, so
            // it drops only rows whose whole OperatorSSP value repeats.
            return distinct ? entries.Distinct() : entries;
        }

        /// <summary>
        /// Copies variables 1 to 8 as given, puts packedAddress in Variable9, and queues the row
        /// with station, command order and status all 0.
        /// </summary>
        public static ValueTask<EntityEntry<DRARAVANHardwareControl>> AddDraravanDirectCommand(this DraravanFusionModel self, IOperatorRightsStore rightsStore, string auditText, int site, CommandCode commandCode, int variableQuantity, int draravanVariable1, int draravanVariable2, int draravanVariable3, int draravanVariable4, int draravanVariable5, int draravanVariable6, int draravanVariable7, int draravanVariable8, int packedAddress, string data, ulong? keyNumber)
        {
            // DNASSP is taken from draravanVariable1, so that variable must hold the controller number.
            // The requested and sent dates start at the default date.
            return self.DRARAVANHardwareControls.AddAsync(new DRARAVANHardwareControl
            {
                HardwareControlID = 0,
                DRARAVANSite = site,
                DNASSP = draravanVariable1,
                CommandOrder = 0,
                DRARAVANCommand = (int)commandCode,
                DRARAVANStation = 0,
                VariableQty = variableQuantity,
                DRARAVANVariable1 = draravanVariable1,
                DRARAVANVariable2 = draravanVariable2,
                DRARAVANVariable3 = draravanVariable3,
                DRARAVANVariable4 = draravanVariable4,
                DRARAVANVariable5 = draravanVariable5,
                DRARAVANVariable6 = draravanVariable6,
                DRARAVANVariable7 = draravanVariable7,
                DRARAVANVariable8 = draravanVariable8,
                DRARAVANVariable9 = packedAddress,
                DateRequested = Globals.DefaultDateTime,
                DateSent = Globals.DefaultDateTime,
                DRARAVANStringData = data,
                DRARAVANStatus = 0,
                AuditText = auditText,
                KeyNumber = keyNumber,
                RequestedBy = rightsStore.Username,
            });
        }
    }

    /// <summary>
    /// One controller of an operator SSP list.
    /// </summary>
    public class OperatorSspEntry
    {
        public int SiteId { get; set; }
        public int SspId { get; set; }
        /// <summary>
        /// The unsplit packed value from which SiteId and SspId are derived.
        /// </summary>
        public int OperatorSSPId { get; set; }
    }
}
