using AutoMapper;
using Flex.Hardware.Axis.Stores.Abstraction;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Gurock.SmartInspect;
using System;
using System.Collections.Generic;

namespace Flex.Hardware.Axis.Services
{
    /// <summary>
    /// Lists the credential holders that belong to an access group, mapped from the store's lookup
    /// result into data objects.
    /// </summary>
    public class AccessLevelPersonnelCredentialListService : IAccessLevelPersonnelCredentialListService
    {
        private readonly ISession<AccessLevelPersonnelCredentialListService> _logger;
        private readonly IAccessLevelStore _store;
        private readonly IMapper _mapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessLevelPersonnelCredentialListService"/> class.
        /// </summary>
        /// <param name="logger">Injected <see cref="ISession{T}"/> for this class.</param>
        /// <param name="store">Injected <see cref="IAccessLevelStore"/> for this class.</param>
        /// <param name="mapper">Injected <see cref="IMapper"/> for this class.</param>
        public AccessLevelPersonnelCredentialListService(ISession<AccessLevelPersonnelCredentialListService> logger, IAccessLevelStore store, IMapper mapper)
        {
            this._logger = logger;
            this._store = store;
            this._mapper = mapper;
        }

        /// <summary>
        /// This service is for drivers has items.
        /// </summary>
        public int Order => 2;

        /// <summary>
        /// Returns whatever the mapper produces from the store's ReturnValue; no filtering or
        /// ordering is applied here.
        /// </summary>
        public IEnumerable<AccessLevelPersonnelCredentialItem> GetItems(Guid groupKey)
        {
            this._logger.EnterMethod();
            try
            {
                // The lookup result is read through ReturnValue only, so any status it carries is
                // not checked before mapping.
                var categories = this._store.LookupPersonnelCredentialMembers(groupKey);
                return this._mapper.Map<IEnumerable<AccessLevelPersonnelCredentialItem>>(categories.ReturnValue);
            }
            finally
            {
                // LeaveMethod sits in finally so the trace stays balanced when the lookup or
                // mapping throws.
                this._logger.LeaveMethod();
            }
        }
    }
}
