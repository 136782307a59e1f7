/*
 * Looks up the personnel-credential members of an access level group by its key through the group
 * store and maps them with AutoMapper into AccessLevelPersonnelCredentialItem objects. Each lookup
 * is bracketed by verbose enter and leave log entries.
 */
using System.Collections.Generic;
using AutoMapper;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Hardware.Services;
using Flex.Hardware.Services.Abstractions;
using System;
using Gurock.SmartInspect;

namespace Flex.Hardware.Mercury.Services
{
    public class AccessLevelPersonnelCredentialListService : IAccessLevelPersonnelCredentialListService
    {
        private readonly ISession _logger;
        private readonly IAccessLevelGroupStore _store;
        private readonly IMapper _mapper;

        public int Order => 1;

        /// <summary>
        /// The logger comes in typed to this class and is kept through the non-generic ISession
        /// field; all three dependencies are stored as given.
        /// </summary>
        public AccessLevelPersonnelCredentialListService(ISession<AccessLevelPersonnelCredentialListService> logger, 
            IAccessLevelGroupStore store,
            IMapper mapper)
        {
            _logger = logger;
            _store   = store;
            _mapper = mapper;
        }

        /// <summary>
        /// Returns whatever sequence the mapper produces for the group's members, so an unknown key
        /// yields whatever the store reports for it.
        /// </summary>
        public IEnumerable<AccessLevelPersonnelCredentialItem> GetItems(Guid groupKey)
        {
            _logger.EnterMethod(Level.Verbose, this, "GetItems");
            try
            {
                // The store's result wrapper is unwrapped to its ReturnValue here, before mapping.
                var accessLevelPersonnelCredentialMembers = _store.LookupPersonnelCredentialMembers(groupKey).ReturnValue;
                return _mapper.Map<IEnumerable<AccessLevelPersonnelCredentialItem>>(accessLevelPersonnelCredentialMembers);
            }
            finally
            {
                // Running this in finally keeps the enter and leave entries paired even when the
                // lookup or the mapping throws.
                _logger.LeaveMethod(Level.Verbose, this, "GetItems");
            }
        }
    }
}
