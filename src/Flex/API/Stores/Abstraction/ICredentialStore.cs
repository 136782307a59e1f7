/*
 * Declares the operations on credentials: lookup, count, update and delete, and a search for
 * existing credentials by card number, facility code or PIN. It also covers the access level work:
 * applying, copying, removing and limiting use. Calls that write access into a credential name it
 * destinationCredentialKey, and CopyAccessLevelsAsync also reads from a source credential. Lists
 * and trace history return IQueryable with optional where and orderBy strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.API.DataObjects.Composite;
using Flex.API.DataObjects.Enumerations;
using Flex.EntityFrameworkCore;
using Flex.API.Enumerations;
using Flex.API.Messages;
using Flex.API.Services;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.Stores;
using Flex.Privileges;
using FlashReflection;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Gurock.SmartInspect;
using MediatR;
using Flex.EntityFrameworkCore.Composites;
using Flex.Liquid;
using Microsoft.Extensions.Primitives;
using LinqKit;
using Flex.Localization;
using Flex.Localization.Liquid;
using System.Data.Common;
using Flex.Privileges.Enumerators;
using Flex.Privileges.Extensions;
using Flex.Audit;
using Flex.API.DataObjects.Settings;
using System.Linq.DynamicLinq;
using Z.EntityFramework.Plus;

namespace Flex.API.Stores.Abstraction
{

    /// <summary>
    /// What the controllers and the other stores ask of the credential store.
    /// </summary>
    public interface ICredentialStore
    {
        Task<StoreResult<CredentialAccessLevelDetails>> AccessLevelsAsync(Guid credentialKey);

        Task<StoreResult<int>> CountAsync(string where = null);

        Task<StoreResult<Credential>> DeleteAsync(Guid uniqueKey);

        /// <summary>
        /// cardNumber is a nullable ulong, facilityCode a nullable int and pinCode a string. The
        /// result is a collection, so it can hold more than one matching credential.
        /// </summary>
        Task<StoreResult<IEnumerable<Credential>>> DoesExistAsync(ulong? cardNumber, int? facilityCode, string pinCode);

        Task<StoreResult<Credential>> LookupAsync(Guid uniqueKey);

        IQueryable<DataObjects.HasAccessTo> HasAccessTo(Guid credentialKey, string where = null, string orderBy = null);

        Task<StoreResult<bool>> ApplyAccessLevelGroupsAsync(Guid credentialKey, List<Guid> groupKeys);

        /// <summary>
        /// Takes a CredentialAccessLevelDetails, the same type AccessLevelsAsync returns. Details
        /// read from one credential can therefore be passed in for another.
        /// </summary>
        Task<StoreResult<bool>> ApplyCardAccessLevelsAsync(Guid destinationCredentialKey, CredentialAccessLevelDetails credentialAccessLevelDetails);

        Task<StoreResult<bool>> ApplyPrecisionAccessLevelsAsync(Guid destinationCredentialKey, List<Guid> doors, int timeScheduleId);

        Task<StoreResult<bool>> ApplyAccessLevelsAsync(Guid destinationCredentialKey, List<Guid> accessLevelKeys);

        /// <summary>
        /// Source comes first and destination second, so swapping the two Guid arguments reverses
        /// the direction of the copy.
        /// </summary>
        Task<StoreResult<bool>> CopyAccessLevelsAsync(Guid sourceCredentialKey, Guid destinationCredentialKey);

        Task<StoreResult<bool>> RemoveAccessLevelsAsync(Guid credentialKey, List<Guid> accessLevels);

        Task<StoreResult<bool>> RemovePrecisionAccessLevelsAsync(Guid credentialKey, List<Guid> doors);

        Task<StoreResult<bool>> RemoveAllAccessLevelsAsync(Guid credentialKey);

        /// <summary>
        /// The use limit is an int set on one credential key.
        /// </summary>
        Task<StoreResult<bool>> SetUseLimitAsync(Guid credentialKey, int useLimit);

        IQueryable<Credential> GetAll(string where = null, string orderBy = null);

        IQueryable<DataObjects.TraceHistory> TraceHistory(Guid uniqueKey, string where = null, string orderBy = null);

        Task<StoreResult<Credential>> UpdateAsync(Guid uniqueKey, Credential credential);

        /// <summary>
        /// Takes the same BulkAccessLevels type that ICardholderStore.ApplyBulkAccessLevelsAsync
        /// takes.
        /// </summary>
        Task<StoreResult<bool>> ApplyBulkAccessLevelsAsync(Guid credentialKey, BulkAccessLevels bulkAccessLevels);
    }
}
