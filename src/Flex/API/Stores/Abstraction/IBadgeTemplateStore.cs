using System.IO.Abstractions;
using System.Reflection;
using Gurock.SmartInspect;
using Flex.API.Extensions;
using Flex.API.Stores.Abstraction;
using Flex.Authorization;
using Flex.Common.Services.Abstractions;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Flex.Localization.Liquid;
using Ionic.Zip;

namespace Flex.API.Stores.Abstraction;

/// <summary>
/// What the controllers and the other stores ask of the badgetemplate store.
/// </summary>
public interface IBadgeTemplateStore
{
    Task<string[]> AvailableTemplates(bool serverSide);

    Task<StoreResult<byte[]>> GetTemplate(string templateName);

    Task<StoreResult<bool>> UpdateLastPrinted(Guid credentialKey, DateTime lastPrinted, string templateName);
}
