/*
 * Declares reads and writes of settings: operator settings, the general Settings for an optional
 * station and operator key, a site driver looked up by name, and updates. The second SettingsAsync
 * overload takes DRARAVANSetting rows the caller already holds, alongside the same optional
 * station and operator key. Tenant and SiteDriver are aliased to the API settings data objects.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.API.DataObjects.Settings;
using Flex.API.DataObjects.Settings.Helpers;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Privileges;
using Gurock.SmartInspect;
using LinqKit;
using MediatR;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Acknowlegement = Flex.EntityFrameworkCore.Acknowlegement;
using Tenant = Flex.API.DataObjects.Settings.Tenant;
using SiteDriver = Flex.API.DataObjects.Settings.Station.SiteDriver;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Z.EntityFramework.Plus;
using static System.StringExtension;

namespace Flex.API.Stores.Abstraction
{

    /// <summary>
    /// What the controllers and the other stores ask of the setting store.
    /// </summary>
    public interface ISettingStore
    {
        Task<StoreResult<OperatorSettings>> OperatorSettingsAsync();

        /// <summary>
        /// The station and operatorKey both default to null, so a call without arguments is
        /// allowed.
        /// </summary>
        Task<StoreResult<Settings>> SettingsAsync(string station = null, Guid? operatorKey = null);

        Task<StoreResult<Settings>> SettingsAsync(IEnumerable<DRARAVANSetting> draravanSettings, string station = null, Guid? operatorKey = null);

        Task<StoreResult<SiteDriver>> SiteSettingsAsync(string name);

        /// <summary>
        /// Takes the Settings to write with the same optional station and operator key, and returns
        /// an int inside the StoreResult.
        /// </summary>
        Task<StoreResult<int>> UpdateSettingsAsync(Settings sourceSettings, string station = null, Guid? operatorKey = null);
    }
}
