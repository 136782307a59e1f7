/*
 * Reads every access level group without change tracking and projects each row into InternalGroups
 * through the AutoMapper configuration, returning them as a list.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;

using Flex.API.Services;

using Microsoft.EntityFrameworkCore;

using System.Data.Common;

namespace Flex.Hardware.Stores;

public partial class AccessLevelGroupStore : IAccessLevelGroupStore, IAccessLevelRemover
{
private async Task<IEnumerable<InternalGroups>> GetAccessLevelGroups()
{
return await _draravanFusionEntities.AccessLevelGroups
.AsNoTracking()
.ProjectTo<InternalGroups>(_mapper.ConfigurationProvider)
.ToListAsync();
}

}
