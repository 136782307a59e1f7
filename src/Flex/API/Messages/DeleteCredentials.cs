/*
 * MediatR notification carrying credentials and a cardholder, either possibly null.
 */
using System.Collections.Generic;
using Flex.API.DataObjects;
using MediatR;

namespace Flex.API.Messages;

public class DeleteCredentials : INotification
{
    public IEnumerable<Credential>? Credentials { get; set; }

    public Cardholder? Cardholder { get; set; }
}
