/*
 * Builds the dashboard state with five operator parameters: email, name, profile name, admin level
 * and id. The values come from the rights store each time GetState is called, so the result
 * depends only on the current operator and not on which dashboard is asked for.
 */
using System;
using System.Xml.Linq;

using DevExpress.DashboardCommon;
using DevExpress.DashboardWeb;

using Flex.Authorization;

namespace Flex.Reports
{
    public class DashboardStateService : IDashboardStateService
    {
        private readonly IOperatorRightsStore _rightsStore;

        public DashboardStateService(IOperatorRightsStore rightsStore)
        {
            _rightsStore = rightsStore;
        }

        public DashboardState GetState(string dashboardId, XDocument dashboard)
        {
            return new DashboardState
            {
                Parameters =
                {
                    new DashboardParameterState("OperatorEmail", _rightsStore.Email, typeof(string)),
                    new DashboardParameterState("OperatorName", _rightsStore.Name, typeof(string)),
                    new DashboardParameterState("OperatorProfileName", _rightsStore.ProfileName, typeof(string)),
                    new DashboardParameterState("OperatorAdminLevel", _rightsStore.AdminLevel, typeof(string)),
                    new DashboardParameterState("OperatorId", _rightsStore.UserId, typeof(Guid))
                }
            };
        }
    }
}
