/*
 * Receives interop messages from the named-pipe layer through MediatR, logs them, and turns driver
 * traffic into MQTT publications. Status messages are merged into the shared status provider, and
 * only the entries it reports as updated are published, as retained topics. Events are enriched
 * with a hardware type and a cardholder key, then published as events and, for some alarm types,
 * also as alarms. A connection reported by the pipe server triggers a full status request unless
 * statuses are already held. Cardholder keys come from a memory-cached map of the personnel table,
 * and hardware types come from the packed address or the hardware cache.
 */
using System.Collections.Concurrent;
using System.Transactions;

using AutoMapper;

using Flex.Common;
using Flex.Common.Extensions;
using Flex.EntityFrameworkCore;
using Flex.Messaging.Specification;
using Flex.Mqtt;
using Flex.NamedPipe.Interfaces;
using Flex.NamedPipe.Messages;
using Flex.Relay.Interop;
using Flex.Relay.Services.Abstractions;

using Gurock.SmartInspect;

using MediatR;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;

using MQTTnet.Extensions.ManagedClient;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Event = Flex.Relay.Interop.Event;
using MQTTnet;

namespace Flex.Relay.Handlers;
public class InteropMessageHandler : INotificationHandler<InteropMessage>
{
    private static readonly TimeSpan DefaultStorageTimeout = TimeSpan.MaxValue;

    private readonly ISession _logger;
    private readonly IManagedMqttClient _client;
    private readonly IStatusProvider _statusProvider;
    private readonly IMapper _mapper;
    private readonly IMemoryCache _memory;
    private readonly IDbContextFactory<DraravanFusionModel> _factory;
    private readonly IPipeServer<InteropMessage> _pipeServer;
    private readonly IHardwareCache _hardwareCache;
    /// <summary>
    /// The cached user-id to cardholder-key map uses a sliding expiration of TimeSpan.MaxValue, so
    /// the entry is not dropped for being idle.
    /// </summary>
    private readonly MemoryCacheEntryOptions _options = new MemoryCacheEntryOptions().SetSlidingExpiration(DefaultStorageTimeout);

    public InteropMessageHandler(ISession<InteropMessageHandler> logger, IMapper mapper, IManagedMqttClient client, IStatusProvider statusProvider, IDbContextFactory<DraravanFusionModel> factory, IMemoryCache memory, IPipeServer<InteropMessage> pipeServer, IHardwareCache hardwareCache)
    {
        _logger = logger;
        _client = client;
        _statusProvider = statusProvider;
        _factory = factory;
        _memory = memory;
        _mapper = mapper;
        _pipeServer = pipeServer;
        _hardwareCache = hardwareCache;
    }

    public async Task Handle(InteropMessage? notification, CancellationToken cancellationToken)
    {
        // Only version 1 messages that carry data are handled; anything else, including null,
        // returns without logging.
        if (notification is not null && notification.Version == 1 && notification.Data is not null)
        {
            _logger.LogSource($"{notification.Message} [{notification.Source}]", notification.Data.ToString(), SourceId.JavaScript); // Inbound InteropMessage
            // Each message name is acted on only when it comes from its expected source; unknown
            // names or other sources fall through and are ignored.
            switch (notification.Message)
            {
                case "Connected":
                    if (notification.Source == "PipeServer")
                        HandleDriverConnected(notification);
                    break;
                case "Status":
                    if (notification.Source == "DRARAVANDrvr32")
                        await HandleDriverStatus(notification.Data, cancellationToken);
                    break;
                case "Event":
                    if (notification.Source == "DRARAVANDrvr32")
                        await HandleDriverEvent(notification.Data, cancellationToken);
                    break;
                case "Notification":
                    if (notification.Source == "DRARAVANDrvr32")
                        await HandleDriverNotification(notification.Data, cancellationToken);
                    break;
            }
        }
    }

    private void HandleDriverConnected(InteropMessage notification)
    {
        try
        {
            // If the status provider already holds any status, no request is sent, so a reconnect
            // does not ask for the full status set again.
            if (_statusProvider.GetAll().Any())
                return;

            _logger.LogMessage("Requesting all status messages from the DRARAVAN driver");
            Message request = new Message { Params = new { from = 0, count = 0 }, MessageType = "ControllerStatus" };

            // A missing or empty ClientId sends the request to every pipe client; otherwise it
            // goes only to the client that connected.
            var clientId = notification.Data["ClientId"]?.Value<string>();
            if (string.IsNullOrEmpty(clientId))
                _pipeServer.SendAll(request);
            else
                _pipeServer.Send(clientId, request);
        }
        catch (Exception ex)
        {
            _logger.LogException(nameof(HandleDriverConnected), ex);
        }
    }

    private async Task HandleDriverEvent(JToken data, CancellationToken cancellationToken)
    {
        try
        {
            // Data may be a single event object or an array; both become a sequence so the loop
            // below treats them alike.
            IEnumerable<Event> events = data.Type == JTokenType.Array ? data.ToObject<Event[]>() : new Event[] { data.ToObject<Event>() };
            if (events is null)
                return;

            foreach (Event @event in events)
            {
                // A header pack value that does not parse as an integer becomes 0 and is still
                // passed to the hardware-type lookup.
                int pack; if (!int.TryParse(@event.Header.Pack, out pack)) pack = 0;
                // The lookups run unless both a hardware type and a non-empty cardholder key are
                // present; when they run, both fields are overwritten, even one that was already
                // set.
                if (!string.IsNullOrEmpty(@event.HardwareType) && @event.CardholderKey is not null && @event.CardholderKey != Guid.Empty)
                {
                    // Nothing to do.  Data values already exist.
                }
                else
                {
                    @event.HardwareType = await HardwareType(pack, @event.Header.SourceSystem, @event.HardwareUniqueKey);
                    @event.CardholderKey = await CardholderKey(@event.UserId);
                }

                // An alarm is published in addition to the event only when AlarmEvent is nonzero
                // and the notify type is neither 0 nor 0x400000.
                if (@event.AlarmDisplay.AlarmEvent != 0)
                {
                    switch (@event.AlarmNotifyType)
                    {
                        case 0x0:
                        case 0x400000:
                            break;
                        default:
                            try
                            {
                                var alarm = _mapper.Map<DataObjects.Alarm>(@event);
                                await Publish(alarm, cancellationToken);
                            }
                            catch (AutoMapperMappingException ex)
                            {
                                // An alarm mapping failure is logged, and the event below is still
                                // published.
                                _logger.LogException("Unable to map alarm", ex);
                            }
                            break;
                    }
                }

                // Every event is published regardless of its alarm; a mapping failure skips only
                // this event and the loop continues.
                try
                {
                    var item = _mapper.Map<DataObjects.Event>(@event);
                    await Publish(item, cancellationToken);
                }
                catch (AutoMapperMappingException ex)
                {
                    _logger.LogException("Unable to map event", ex);
                }
            }
        }
        catch (Exception ex)
        {
            // Any other failure, such as a payload that cannot be deserialized, ends the loop, so
            // later events in the same message are not published.
            _logger.LogException(nameof(HandleDriverEvent), ex);
        }
    }

    private async Task HandleDriverStatus(JToken data, CancellationToken cancellationToken)
    {
        try
        {
            IEnumerable<Status> updated;
            if (data.Type == JTokenType.Array)
            {
                Status[] statuses = data.ToObject<Status[]>();
                // AddOrUpdate decides which statuses count as updated; only what it returns is
                // published.
                updated = _statusProvider.AddOrUpdate(statuses);
            }
            else
            {
                Status status = data.ToObject<Status>();
                updated = _statusProvider.AddOrUpdate(new Status[] { status });
            }

            // Nothing is sent when no status was reported as updated.
            if (updated.Any())
                await Publish(updated, cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogException(nameof(HandleDriverStatus), ex);
        }
    }

    private Task HandleDriverNotification(JToken data, CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    private async Task Publish(IEnumerable<Status> data, CancellationToken cancellationToken)
    {
        foreach (Status item in data)
        {
            // A status without a hardware type is never published, and a missing unique key is
            // allowed only when the hardware type is Driver.
            if (string.IsNullOrEmpty(item.HardwareType))
            {
                _logger.LogObject("Will not publish status due to missing HardwareType", item);
                continue;
            }
            else if (string.IsNullOrEmpty(item.UniqueKey) && item.HardwareType != "Driver")
            {
                _logger.LogObject("Will not publish status due to missing UniqueKey", item);
                continue;
            }

            // Empty segments are dropped. For example, a Driver status with no unique key whose
            // SourceSystem renders as 2 gives flex/2/Driver/status.
            var topic = string.Join('/', new string[] { "flex", item.SourceSystem.ToString(), item.HardwareType, item.UniqueKey, "status" }.Where(p => !string.IsNullOrEmpty(p)));
            try
            {
                // The retain flag makes a subscriber that connects later receive the last status
                // for each topic.
                await _client.EnqueueAsync(p => p.WithTopic(topic).WithRetainFlag(true).WithJsonPayload(item));
            }
            catch (Exception ex)
            {
                // A failure is logged with its topic and item, and the loop moves on to the next
                // status.
                _logger.LogObject(topic, item);
                _logger.LogException("Unable to publish status to MQTT broker", ex);
            }
        }
    }

    private async Task Publish(DataObjects.Event data, CancellationToken cancellationToken)
    {
        // Colons in the hardware type become topic levels: type A:B with key k gives
        // flex/A/B/k/event, and a null key drops that segment. Events are not retained.
        var topic = string.Join('/', new string[] { "flex", data.HardwareType.Replace(':', '/'), data.HardwareUniqueKey?.ToString(), "event" }.Where(p => !string.IsNullOrEmpty(p)));
        try
        {
            await _client.EnqueueAsync(p => p.WithTopic(topic).WithJsonPayload(data));
        }
        catch (Exception ex)
        {
            _logger.LogObject(topic, data);
            _logger.LogException("Unable to publish event to MQTT broker", ex);
        }
    }

    private async Task Publish(DataObjects.Alarm data, CancellationToken cancellationToken)
    {
        // Uses the same topic scheme as events, ending in alarm instead of event.
        var topic = string.Join('/', new string[] { "flex", data.HardwareType.Replace(':', '/'), data.HardwareUniqueKey?.ToString(), "alarm" }.Where(p => !string.IsNullOrEmpty(p)));
        try
        {
            await _client.EnqueueAsync(p => p.WithTopic(topic).WithJsonPayload(data));
        }
        catch (Exception ex)
        {
            _logger.LogObject(topic, data);
            _logger.LogException("Unable to publish alarm to MQTT broker", ex);
        }
    }

    private async Task<Guid?> CardholderKey(int userId)
    {
        try
        {
            // User ids of zero or below return null without touching the cache or the database.
            if (userId <= 0)
                return default;

            // Either a cache miss or a user id that is absent from the cached map reloads the
            // whole personnel map.
            if (!_memory.TryGetValue("InteropMessageHandler:CardholderKey", out IDictionary<int, Guid> members) || !members.TryGetValue(userId, out Guid cardholderKey))
            {
                var scopeOptions = new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted };
                // Suppress runs the query outside any ambient transaction.
                using var scope = new TransactionScope(TransactionScopeOption.Suppress, scopeOptions, TransactionScopeAsyncFlowOption.Enabled);
                using var dbc = await _factory.CreateDbContextAsync(default);
                // Only user id and unique key are read, without change tracking, and the result
                // replaces the cached map. A duplicate UserID makes ToDictionaryAsync throw, which
                // the catch below turns into null.
                members = new ConcurrentDictionary<int, Guid>(await dbc.Personnels.AsNoTracking().Select(p => new { p.UserID, p.UniqueKey }).ToDictionaryAsync(p => p.UserID, p => p.UniqueKey, default));
                _memory.Set("InteropMessageHandler:CardholderKey", members, _options);
                scope.Complete();

                // A user that is still absent after the reload gets null.
                return members.TryGetValue(userId, out cardholderKey) ? cardholderKey : null;
            }

            return cardholderKey;
        }
        catch (Exception ex)
        {
            // On any failure the user id is logged and null is returned, so the event goes on
            // without a cardholder key.
            _logger.LogInt(nameof(userId), userId);
            _logger.LogException(nameof(CardholderKey), ex);
            return default;
        }
    }

    private Task<string> HardwareType(int packedAddress, int sourceSystem, string? hardwareKey)
    {
        // Only ONLINE sources derive a type from the packed address; every other source, whether
        // listed or not, yields null here.
        string? type = (Interop.EventSource)sourceSystem switch
        {
            Interop.EventSource.ONLINE => packedAddress.ToFlexHardwareType(),
            Interop.EventSource.ALARMDISPLAY => null,
            Interop.EventSource.DIRECT => null,
            Interop.EventSource.SYSTEM => null,
            Interop.EventSource.DATABASE => null,
            Interop.EventSource.MORPHO => null,
            Interop.EventSource.TIME => null,
            Interop.EventSource.SENSOR => null,
            Interop.EventSource.SMS => null,
            Interop.EventSource.IEXIMPORT => null,
            Interop.EventSource.BioVerification => null,
            Interop.EventSource.BioIdentification => null,
            Interop.EventSource.GenericInput => null,
            Interop.EventSource.HESPSPMonitor => null,
            Interop.EventSource.Integrator => null,
            Interop.EventSource.LRDMonitor => null,
            Interop.EventSource.Unknown => null,
            Interop.EventSource.EventReporter => null,
            _ => null,
        };

        // When no type was found yet, a hardware key that parses as a GUID is looked up in the
        // hardware cache.
        if (string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(hardwareKey) && Guid.TryParse(hardwareKey, out Guid uniqueKey))
        {
            var hardware = _hardwareCache.GetByUniqueKey(uniqueKey);
            if (hardware is not null)
                type = hardware.Type;
        }

        // Falls back to Unknown, for example for a TIME-source event whose hardware key is not a
        // GUID. The work runs synchronously and is wrapped in a completed task.
        return Task.FromResult(string.IsNullOrEmpty(type) ? "Unknown" : type);
    }
}
