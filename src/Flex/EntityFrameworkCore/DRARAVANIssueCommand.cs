using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#region Operational Notes
/* Project: Flex6RC1 : IssueCommand table class.
 * 
 *  IssueCommand table class.
 */
#endregion

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// IssueCommand table class
    /// </summary>
    public class DRARAVANIssueCommand
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DRARAVANIssueCommand() 
        {
        }

    /// <summary>
    /// IssueCommand ID. This is the primary key.
    /// </summary>
    public virtual int IssueCommandID { get; set; }

    /// <summary>
    /// The associated station id. This is can refer back to 
    /// any other table to update generated commands.
    /// </summary>
    public virtual int DRARAVANStation { get; set; }

    /// <summary>
    /// Given command order to polling. Usually this order is followed by polling.
    /// </summary>
    public virtual int? DownloadOrder { get; set; }

    /// <summary>
    /// Command site which the issue command is assocated with.
    /// </summary>
    public virtual int? DRARAVANSite { get; set; }

    /// <summary>
    /// Hardware Command ID of the issue command.
    /// </summary>
    public virtual int? CommandID { get; set; }

    /// <summary>
    /// Command parameters in a string. This is only for canned commands.
    /// Need to reqeust additional fields as required.
    /// </summary>
    public virtual string Parameters { get; set; }

    /// <summary>
    /// Logical address. in the format Byte1.Byte2.Byte3. It can also refer to other logical address for example, door address.
    /// </summary>
    public virtual ulong? ObjectID { get; set; }

    /// <summary>
    /// Sub controller ID in reference to this Issue Command.
    /// </summary>
    public virtual int? DNASSP { get; set; }

    /// <summary>
    /// Component ID / station address in reference to this Issue Command.
    /// </summary>
    public virtual int? DNASIO { get; set; }

    /// <summary>
    /// Point ID in reference to this Issue Command.
    /// </summary>
    public virtual int? DRARAVANPoint { get; set; }

    /// <summary>
    /// Flag to indicate the Issue Command is downloaded.
    /// </summary>
    public virtual bool? Downloaded { get; set; }

    /// <summary>
    /// Date and time when the command was downloaded.
    /// </summary>
    public virtual DateTime? DateDownloaded { get; set; }

    /// <summary>
    /// Spare field #1
    /// </summary>
    public virtual int? Spare1 { get; set; }

    /// <summary>
    /// Describes action taken on Hardware - up to 200 characters. Used for Audit Trail Report.
    /// </summary>
    public virtual string AuditText { get; set; }

    /// <summary>
    /// Request Date
    /// </summary>
    public virtual DateTime? DateRequested { get; set; }

    /// <summary>
    /// Requestion initiator
    /// </summary>
    public virtual string RequestedBy { get; set; }
    }
}
