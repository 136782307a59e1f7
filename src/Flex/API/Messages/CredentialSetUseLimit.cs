/*
 * MediatR notification pairing a credential key with a new use limit.
 */
using System;
using MediatR;

namespace Flex.API.Messages;

public class CredentialSetUseLimit : INotification
{
    public Guid CredentialKey { get; set; }

    public int UseLimit { get; set; }
}
