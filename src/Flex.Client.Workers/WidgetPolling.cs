/*
 * Polls the widget endpoint in a loop and posts to the page only the widgets whose hash differs
 * from the one last seen in that loop. StartPolling cancels any running loop and starts a new one
 * with its own token, and StopPolling and Dispose cancel it. Each loop keeps its own name-to-hash
 * map, so a new loop posts every named widget on its first successful poll.
 */
namespace Flex.Client.Workers
{
    using BlazorWorker.WorkerCore;
    using Flex.Client.Workers.DataObjects.Dashboard.Widgets;
    using Flex.Client.Workers.DataObjects.Responses;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Polls the dashboard widgets in the web worker and posts the widgets that changed to the page,
    /// as the JSON of a widget event ({ hardwareType, uniqueKey, widgets }).
    /// </summary>
    public class WidgetPolling : IDisposable
    {
        /// <summary>
        /// Time between polls; the first poll runs at once, before any wait.
        /// </summary>
        private static readonly TimeSpan Period = TimeSpan.FromSeconds(5);
        private readonly IWorkerMessageService _messageService;
        private CancellationTokenSource _cancellation;

        public WidgetPolling(IWorkerMessageService messageService)
        {
            _messageService = messageService;
        }

        /// <summary>
        /// Starts a new polling loop (ending the one before) for all widgets, or for the widgets of
        /// one hardware item when a type and key are given.
        /// </summary>
        public void StartPolling(string baseUri, string hardwareType, Guid? uniqueKey, Guid? parentKey)
        {
            // Cancelling first makes the earlier loop stop at its next await of its token.
            StopPolling();
            _cancellation = new CancellationTokenSource();
            // The task is not awaited; the loop ends by itself once the token is cancelled.
            _ = PollAsync(baseUri, hardwareType, uniqueKey, parentKey, _cancellation.Token);
        }

        public void StopPolling() => _cancellation?.Cancel();

        private async Task PollAsync(string baseUri, string hardwareType, Guid? uniqueKey, Guid? parentKey, CancellationToken token)
        {
            // Without both a type and a key, all widgets are fetched; e.g. type "Door", a key and
            // no parent give ui/dashboard/widgets/Door/{key}?settingsOnly=false, and a non-empty
            // parent key appends &parentKey={parent}.
            var url = string.IsNullOrEmpty(hardwareType) || uniqueKey == null
                ? "ui/dashboard/widgets?settingsOnly=false"
                : $"ui/dashboard/widgets/{hardwareType}/{uniqueKey}?settingsOnly=false"
                  + (parentKey == null || parentKey == Guid.Empty ? string.Empty : $"&parentKey={parentKey}");
            var hashes = new Dictionary<string, string>();
            using var httpClient = new HttpClient { BaseAddress = new Uri(baseUri) };
            // If a poll outlasts the period, the next wait returns at once, since the timer keeps
            // at most one missed tick.
            using var timer = new PeriodicTimer(Period);
            // Only cancellation is caught; any other exception from the request or parsing ends
            // this loop.
            try
            {
                do
                {
                    var response = JsonConvert.DeserializeObject<JSendResponse>(await httpClient.GetStringAsync(url, token));
                    // In a do-while, continue jumps to the timer wait, so a null or unsuccessful
                    // response only skips this round.
                    if (response?.IsSuccess() != true || token.IsCancellationRequested) continue;

                    var changed = new List<JToken>();
                    foreach (var widget in response.Data.Children<JObject>())
                    {
                        var name = (string)widget["name"];
                        // Known names are hashed through their typed copy; other names fall back
                        // to the compact JSON text.
                        var hash = ToWidget(widget)?.GetHash() ?? widget.ToString(Formatting.None);
                        // Unnamed widgets are never posted; e.g. if round one posts A and B and
                        // only A then changes, round two posts only A.
                        if (name == null || (hashes.TryGetValue(name, out var known) && known == hash)) continue;
                        hashes[name] = hash;
                        changed.Add(widget);
                    }

                    // A null type and key are sent as an empty string and the empty Guid.
                    if (changed.Count > 0)
                        await _messageService.PostMessageAsync(JsonConvert.SerializeObject(new
                        {
                            hardwareType = hardwareType ?? string.Empty,
                            uniqueKey = uniqueKey ?? Guid.Empty,
                            widgets = changed
                        }));
                } while (await timer.WaitForNextTickAsync(token));
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>The worker's copy of a widget, by its name; null for widgets it does not know.</summary>
        private static IDashboardWidget ToWidget(JObject widget)
        {
            Type type = (string)widget["name"] switch
            {
                "AccessAreaTimeframe" => typeof(AccessAreaTimeframe),
                "ControllerTimeframe" => typeof(ControllerTimeframe),
                "DirectCommands" => typeof(DirectCommands),
                "DoorTimeframe" => typeof(DoorTimeframe),
                "EventsTimeframe" => typeof(EventsTimeframe),
                "InputPointTimeframe" => typeof(InputPointTimeframe),
                "MacrosTimeframe" => typeof(MacrosTimeframe),
                "MonitorPointGroupTimeframe" => typeof(MonitorPointGroupTimeframe),
                "OutputPointTimeframe" => typeof(OutputPointTimeframe),
                "RecentAccess" => typeof(RecentAccess),
                _ => null
            };
            return type == null ? null : (IDashboardWidget)widget.ToObject(type);
        }

        /// <summary>
        /// Only cancels; the loop disposes its client and timer when it exits.
        /// </summary>
        public void Dispose() => StopPolling();
    }
}
