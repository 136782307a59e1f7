/*
 * Test doubles for the client tests. FakeHandler plugs into HttpClient, answers every request from
 * a caller-supplied function and records each request with its body text. FakeStorage implements
 * the client's IStorageCaching as one value per type that is filled up front; its write and
 * removal members do nothing. ClientProgram calls the client Program's private static
 * ConfigureServices by reflection, with a throwaway service collection and a fixed host
 * environment.
 */
extern alias client;
using System.Net;
using System.Reflection;
using System.Text;
using client::Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace Flex.Client.Tests;

/// <summary>Answers each request with the JSON its function gives, and keeps the requests.</summary>
public class FakeHandler : HttpMessageHandler
{
    private readonly Func<HttpRequestMessage, (HttpStatusCode, string)> _answer;

    public FakeHandler(Func<HttpRequestMessage, (HttpStatusCode, string)> answer) => _answer = answer;

    public List<(HttpRequestMessage Request, string Body)> Requests { get; } = new();

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The body is read into a string before answering, so tests can assert on it after the
        // request content is gone; a request with no content is recorded as null.
        Requests.Add((request, request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken)));
        var (status, body) = _answer(request);
        // A null body becomes empty content. Every reply is labelled application/json, even when
        // its text is not JSON, such as an HTML error page.
        return new HttpResponseMessage(status) { Content = new StringContent(body ?? string.Empty, Encoding.UTF8, "application/json") };
    }

    /// <summary>
    /// The data text is inserted as is, so it must already be JSON: Success("[1]") gives
    /// {"status":"success","data":[1]}.
    /// </summary>
    public static string Success(string data) => $"{{\"status\":\"success\",\"data\":{data}}}";
}

/// <summary>The reference data a page asks the cache for, by type.</summary>
public class FakeStorage : IStorageCaching
{
    private readonly Dictionary<Type, object> _items = new();

    public FakeStorage With<T>(T value)
    {
        // The key is the static type T, so a value is found only when Retrieve asks with the same
        // T it was stored under. A second With of the same T replaces the first.
        _items[typeof(T)] = value;
        return this;
    }

    public Task<T> Retrieve<T>(T defaultValue) where T : class => Retrieve(false, defaultValue);

    /// <summary>
    /// forceFetch is ignored; an unknown type returns defaultValue.
    /// </summary>
    public Task<T> Retrieve<T>(bool forceFetch = false, T defaultValue = null) where T : class =>
        Task.FromResult(_items.TryGetValue(typeof(T), out var value) ? (T)value : defaultValue);

    public Task Remove<T>() => Task.CompletedTask;
    public Task Clear() => Task.CompletedTask;
    public void Register<T>(string url, TimeSpan span, bool paged) { }
    public Task Store(Type type, object value) => Task.CompletedTask;
    public Task Store<T>(T value) => Task.CompletedTask;
}

public static class ClientProgram
{
    private sealed class HostEnvironment : IWebAssemblyHostEnvironment
    {
        public string Environment => "Production";
        public string BaseAddress => "http://127.0.0.1:5000/";
    }

    /// <summary>
    /// Runs the client's own service registrations once, for their process-wide JSON defaults that
    /// the data objects read.
    /// </summary>
    public static void Configure()
    {
        // The service collection is discarded after the call; only the process-wide defaults it
        // sets matter. If the method is not found, the null-forgiving call throws
        // NullReferenceException.
        typeof(client::Flex.Client.Program).GetMethod("ConfigureServices", BindingFlags.NonPublic | BindingFlags.Static)!
            .Invoke(null, new object[] { new ServiceCollection(), new HostEnvironment(), new WebAssemblyHostConfiguration() });
    }
}
