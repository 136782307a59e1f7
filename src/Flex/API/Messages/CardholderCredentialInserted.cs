using Flex.API.DataObjects;
using MediatR;

namespace Flex.API.Messages;

/// <summary>
/// Notification that a credential was added to a cardholder.
/// </summary>
public class CardholderCredentialInserted : INotification
{
    public Cardholder Cardholder { get; set; }

    public Credential Credential { get; set; }
}
