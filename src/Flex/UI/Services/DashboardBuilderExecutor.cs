/*
 * Chooses dashboard widget builders and runs them on the current operator's saved dashboard rows.
 * Each entry point loads those rows untracked, matched on the rights store's user id. It hands
 * them to builders whose HardwareTypes contain the requested type or whose MultiUse is true. The
 * single-widget path also matches by name and reports any failure as null. The all-widgets path
 * gathers failures and rethrows them together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Flex.Authorization;

namespace Flex.UI.Services
{
	public class DashboardBuilderExecutor : IDashboardBuilderExecutor
	{
		private readonly IEnumerable<IDashboardBuilder> _services;
		private readonly DraravanFusionModel _context;
		private readonly IOperatorRightsStore _rightsStore;
		private readonly ISession<DashboardBuilderExecutor> _logger;

		public DashboardBuilderExecutor(IEnumerable<IDashboardBuilder> services, DraravanFusionModel context, IOperatorRightsStore rightsStore, ISession<DashboardBuilderExecutor> logger)
		{
			_services = services;
			_context = context;
			_rightsStore = rightsStore;
			_logger = logger;
		}
		/// <summary>
		/// Uses the first qualifying builder whose Name matches case-insensitively. It returns null
		/// both when none matches and when anything throws, so callers cannot tell the two apart.
		/// </summary>
		public async Task<IDashboardWidget> BuildWidgetAsync(string name, string hardwareType, Guid uniqueKey, Guid parentKey, bool settingsOnly)
		{
			_logger.EnterMethod(Level.Debug, this, nameof(BuildWidgetAsync));
			try
			{
				_logger.LogString(Level.Debug, "hardwareType", hardwareType);
				_logger.LogGuid(Level.Debug, "uniqueKey", uniqueKey);
				_logger.LogGuid(Level.Debug, "parentKey", parentKey);
				_logger.LogBool(Level.Debug, "settingsOnly", settingsOnly);

				try
				{
					// Only this operator's rows for the named widget are loaded. AsNoTracking
					// keeps them out of the change tracker because they are only read.
					var dashboards = await _context.FlexV2Dashboards
						.AsNoTracking()
						.Where(p => p.OperatorKey == _rightsStore.UserId && p.Widget == name)
						.ToListAsync();
					var service = _services.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && (p.HardwareTypes.Contains(hardwareType) || p.MultiUse == true));
					if (service == null)
						return null;
					return await service.BuildWidgetAsync(dashboards, hardwareType, uniqueKey, parentKey, settingsOnly);
				}
				catch (Exception exc)
				{
				  // The exception is logged and swallowed; the finally block still writes the
				  // leave-method entry.
				  _logger.LogException(exc);
				  return null;
				}
			}
			finally
			{
				_logger.LeaveMethod(Level.Debug, this, nameof(BuildWidgetAsync));
			}
	  }
		public async Task<IEnumerable<IDashboardWidget>> BuildWidgetsAsync(string hardwareType, Guid uniqueKey, Guid parentKey, bool settingsOnly)
		{
			_logger.EnterMethod(Level.Verbose, this, nameof(BuildWidgetsAsync));
			try
			{
				_logger.LogString(Level.Debug, "hardwareType", hardwareType);
				_logger.LogGuid(Level.Debug, "uniqueKey", uniqueKey);
				_logger.LogGuid(Level.Debug, "parentKey", parentKey);
				_logger.LogBool(Level.Debug, "settingsOnly", settingsOnly);
				var exceptions = new List<Exception>();
				var result = new List<IDashboardWidget>();
				// All of the operator's rows are loaded once, and every builder receives the same
				// list.
				var dashboards = await _context.FlexV2Dashboards
					.AsNoTracking()
					.Where(p => p.OperatorKey == _rightsStore.UserId)
					.ToListAsync();
				foreach (var service in _services)
				{
					try
					{
						if (service.HardwareTypes.Contains(hardwareType) || service.MultiUse == true)
						{
							var widget = await service.BuildWidgetAsync(dashboards, hardwareType, uniqueKey, parentKey, settingsOnly);
							if (widget != null)
								result.Add(widget);
						}
					}
					catch (Exception exc)
					{
						// One failing builder does not stop the rest: with three qualifying
						// builders where the second throws, the third still runs.
						exceptions.Add(exc);
					}
				}
				// If any builder failed, the widgets already built are discarded and every failure
				// surfaces in a single AggregateException.
				if (exceptions.Any())
					throw new AggregateException(exceptions);
				return result;
			}
			finally
			{
				_logger.LeaveMethod(Level.Verbose, this, nameof(BuildWidgetsAsync));
			}
		}
	}
}
