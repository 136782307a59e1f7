/*
 * Exposes an integer Order and a synchronous GetItems that returns
 * AccessLevelPersonnelCredentialItem values for one group key.
 */
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Interop;
using Flex.Localization;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;

namespace Flex.Hardware.Services.Abstractions
{
    public interface IAccessLevelPersonnelCredentialListService
    {
        int Order { get; }

        IEnumerable<AccessLevelPersonnelCredentialItem> GetItems(Guid groupKey);

    }
}
