/*
 * Declares a step that writes a settings object's values into the settings table, optionally for a
 * station, tenant and operator.
 */
using Flex.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using System;

namespace Flex.API.DataObjects.Settings.Helpers
{
    internal interface ISettingsUpdater
    {
        void Execute(DbSet<DRARAVANSetting> destination, object source, string station = null, int? tenantId = null, Guid? operatorKey = null);
    }
}
