using System;
using System.Collections.Generic;
using Flex.API.DataObjects;
using MediatR;

namespace Flex.API.Messages;

/// <summary>
/// Notification that a cardholder was made inactive, with the credentials the cardholder held.
/// </summary>
public class CardholderDeactivated : INotification
{
    public Guid UniqueKey { get; set; }

    public DeactivateCardholder Data { get; set; }

    public List<Credential> Credentials { get; set; }
}
