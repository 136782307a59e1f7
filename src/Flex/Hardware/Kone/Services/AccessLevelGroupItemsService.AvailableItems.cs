/*
 * Lists every KONE kiosk record as an access-level-group item, left-joined to a door with a
 * matching packed address, then withholds assignment where the operator lacks the right for the
 * item's security level or where filtering excludes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Microsoft.EntityFrameworkCore;
using Linq = System.Linq.Expressions;
using Flex.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Flex.Privileges;
using Flex.Privileges.Enumerators;
using Flex.Privileges.Extensions;

namespace Flex.Hardware.Kone.Services
{
	public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
	{
		public async Task<IEnumerable<AccessLevelGroupAvailableItem>> AvailableItems()
		{
			// The GroupJoin with DefaultIfEmpty is a left join, so a kiosk with no matching door
			// still appears, with its own description, no parent key and an unassigned level. Only
			// the low four bits of DistributionMask set the level: for example, a mask of 28 gives
			// 12, which matches none of 8, 4 or 2 and so counts as unassigned.
			List<AccessLevelGroupAvailableItem> items = await _context.KoneDOPs.AsNoTracking()
				.GroupJoin(_context.Doors.AsNoTracking(),
					k => (decimal?)k.DoorId,
					d => d.PackedAddress,
					(k, dOuter) => new { k, dOuter })
				.SelectMany(h => h.dOuter.DefaultIfEmpty(),
					(h, d) => new AccessLevelGroupAvailableItem
					{
						Type = Globals.KioskType,
						Address = d == null
							? string.Format("{0}.{1}.{2}",
								h.k.GroupId,
								h.k.FloorId,
								h.k.Id)
							: string.Format("{0}.{1}.{2} ({3}.{4}.D{5})", new object[] {
								h.k.GroupId,
								h.k.FloorId,
								h.k.Id,
								d.Site,
								d.SSP,
								d.DoorID }),
						Description = d == null ? h.k.Description : d.Description,
						UniqueKey = h.k.UniqueKey,
						ParentKey = d == null ? (Guid?)null : (Guid?)d.UniqueKey,
						SecurityLevel = d == null ? SecurityLevel.UnAssigned : (
							(d.DistributionMask & 15) == 8 ? SecurityLevel.AssignedEffective :
								(d.DistributionMask & 15) == 4 ? SecurityLevel.AssignedPending :
								(d.DistributionMask & 15) == 2 ? SecurityLevel.AssignedExpired : SecurityLevel.UnAssigned
							),
						CanAssign = true
					})
				.ToListAsync();

			//-- Check that the account has rights to this item
			foreach (AccessLevelGroupAvailableItem p in items.Where(p => p.CanAssign == true))
			{
				// The right checked depends on the item's security level, so one item can pass
				// while another is refused.
				var right = UserRights.SpecialAccessLevelAssigned.ToSecurityLevel(null, p.SecurityLevel);
				if (!_operatorRights[right].HasPermission()) p.CanAssign = false;
			}

			//-- If the account has filtered items then mark other items as cannot assign
			FilteringOptions options = await _filtering.RetrieveOptionsAsync();

			// Filtering applies when operator filtering is on, or when tenants are both enabled
			// and filtered.
			if ((options.Operator || (options.TenantsEnabled && options.TenantsFiltering)))
			{
				FilteredItem[] allowed = await _filtering.AllowedItemsAsync(null);

				// An item stays assignable only if its own key or its door's key is allowed; an
				// empty allowed list blocks every item.
				foreach (AccessLevelGroupAvailableItem item in items)
					if (allowed.All(p => p.UniqueKey != item.UniqueKey && p.UniqueKey != item.ParentKey))
						item.CanAssign = false;
			}

			return items;
		}
	}
}
