/*
 * MediatR notification pairing a personnel key with a new use limit.
 */
using System;
using MediatR;

namespace Flex.API.Messages;

public class PersonnelSetUseLimit : INotification
{
    public Guid PersonnelKey { get; set; }

    public int UseLimit { get; set; }
}
