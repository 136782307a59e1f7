/*
 * Declares the controller contract: reads and edits of controller rows addressed by site and
 * numeric id, and sends that map a command object to a message type and return the send's string
 * result. Four download commands have two overloads, one with no id for a message aimed at no
 * single controller, and one with an id that names the target.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.Axis.DataObjects;
using Flex.Hardware.Axis.Messages;
using Controller = Flex.Hardware.Axis.DataObjects.Controller;

namespace Flex.Hardware.Axis.Stores.Abstraction;

/// <summary>
/// The AXIS controllers (site 1) and the commands sent to them on the "axis-system" queue.
/// </summary>
public interface IControllerStore
{
    Task<string> ConnectAsync(int site, int id, ConnectCommand command);
    Task<int> CountAsync(int site);
    Task<StoreResult<Controller>> DeleteAsync(int site, int id);
    Task<string> DisconnectAsync(int site, int id, DisconnectCommand command);
    Task<string> DownloadAsync(int site, DownloadCommand command);
    Task<string> DownloadAsync(int site, int id, DownloadCommand command);
    Task<string> DownloadAccessLevelsAsync(int site, int id, DownloadAccessLevelsCommand command);
    Task<string> DownloadActionsAndRulesAsync(int site, int id, DownloadActionsAndRulesCommand command);
    Task<string> DownloadCardFormatsAsync(int site, DownloadCardFormatsCommand command);
    Task<string> DownloadCardFormatsAsync(int site, int id, DownloadCardFormatsCommand command);
    Task<string> DownloadCredentialAsync(int site, DownloadCredentialCommand command);
    Task<string> DownloadCredentialAsync(int site, int id, DownloadCredentialCommand command);
    Task<string> DownloadCredentialsAsync(int site, DownloadCredentialsCommand command);
    Task<string> DownloadCredentialsAsync(int site, int id, DownloadCredentialsCommand command);
    Task<string> DownloadDoorsAsync(int site, int id, DownloadDoorsCommand command);
    Task<string> DownloadTimeSchedulesAsync(int site, int id, DownloadTimeSchedulesCommand command);
    /// <summary>
    /// The where and orderBy strings are dynamic expressions; ControllerStore applies them over the
    /// Controller shape and orders by name when orderBy is empty.
    /// </summary>
    IQueryable<Controller> GetAll(int site, string where, string orderBy);
    Task<StoreResult<Controller>> InsertAsync(Controller controller);
    Task<Controller> LookupAsync(int site, int id);
    Task<string> SendMessageAsync<TMessage>(int site, object command, Action<MessageQueue> options = null) where TMessage : Relay.IMessage;
    /// <summary>
    /// In ControllerStore, options run after the default request is built, so they can replace its
    /// values.
    /// </summary>
    Task<string> SendMessageAsync<TMessage>(int site, int id, object command, Action<MessageQueue> options = null) where TMessage : Relay.IMessage;
    Task<StoreResult<Controller>> UpdateAsync(int site, int id, Controller controller);
}
