using Flex.Common.Stores;
using Flex.Common;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Microsoft.EntityFrameworkCore;
using System.Linq.DynamicLinq;
using AutoMapper.QueryableExtensions;

using AutoMapper;
using Flex.Authorization;
using Flex.Hardware.Mercury.Operator.Queries.Filter;
using LinqKit;
using Flex.Hardware.Mercury.DataObjects.HardwareTreeItems;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Flex.Hardware.Mercury.DataObjects.HardwareTreeItems.GroupItems;
using Flex.Localization.Liquid;
using Microsoft.Data.SqlClient;
using Flex.Localization;
using Flex.Hardware.Services.Abstractions;
using Flex.API.Services;

namespace Flex.Hardware.Mercury.Stores
{
    /// <summary>
    /// Holds settings, operator rights and filtering services for access level groups; no queries
    /// are defined on it.
    /// </summary>
    public class AccessLevelGroupStore : IAccessLevelGroupStore
    {
        private readonly Gurock.SmartInspect.ISession<AccessLevelGroupStore> _logger;
        private readonly DraravanFusionModel _context;
        private readonly IMapper _mapper;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly ISettingsService _settings;
        private readonly IOperatorRightsStore _operatorRights;
        private readonly IFiltering _filtering;

        public AccessLevelGroupStore(Gurock.SmartInspect.ISession<AccessLevelGroupStore> logger, DraravanFusionModel context, IMapper mapper,
            ILiquidStringLocalizer liquidLocalizer, ISettingsService settings, IOperatorRightsStore operatorRights, IFiltering filtering)
        {
            _logger = logger;
            // Debug level is forced on the injected session so every debug call here is logged.
            _logger.Level = Gurock.SmartInspect.Level.Debug;
            _context = context;
            _mapper = mapper;
            _liquidLocalizer = liquidLocalizer;
            _settings = settings;
            _operatorRights = operatorRights;
            _filtering = filtering;
        }
    }
}
