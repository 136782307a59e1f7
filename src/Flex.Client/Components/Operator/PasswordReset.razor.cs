/*
 * Declares the state behind a password-reset component marked to require authorization, with an
 * HTTP client and alert helper that the framework injects.
 */
namespace Flex.Client.Components.Operator;

using System.Net.Http;
using Flex.Client.Components.Framework;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

[Authorize]
public partial class PasswordReset : LoadableComponent
{
    /// <summary>
    /// The default! initializer only silences nullable warnings, since Blazor assigns injected
    /// properties before lifecycle methods run.
    /// </summary>
    [Inject] private IAlertMixins _mixins { get; set; } = default!;
    [Inject] private HttpClient _httpClient { get; set; } = default!;
    /// <summary>
    /// These start empty rather than null, so the component can render them without a null check.
    /// </summary>
    private string _warning { get; set; } = string.Empty;
    private string _suggestions { get; set; } = string.Empty;
    private bool _savingPassword;
}
