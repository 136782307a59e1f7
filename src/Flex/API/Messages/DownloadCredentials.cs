using System.Collections.Generic;
using Flex.API.DataObjects;
using MediatR;

namespace Flex.API.Messages;

/// <summary>
/// Notification to send credentials. Reason stays Unknown when the publisher does not set it.
/// </summary>
public class DownloadCredentials : INotification
{
    public IEnumerable<Credential>? Credentials { get; set; }

    public Cardholder? Cardholder { get; set; }

    public Cause Reason { get; set; } = Flex.API.Messages.DownloadCredentials.Cause.Unknown;

    public enum Cause
    {
        AccessLevelGroupApplied,
        CredentialAdded,
        CredentialUpdated,
        Unknown,
        // The credentials came from a remote system, which has downloaded them (Mercury).
        Remote,

        // The names the elevator vendors' stores publish a changed credential profile under.
        Change = CredentialUpdated,
        CredentialUpdate = CredentialUpdated,
        Modify = CredentialUpdated,
        Update = CredentialUpdated
    }
}
