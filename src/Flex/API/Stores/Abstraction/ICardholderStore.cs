/*
 * Declares the operations on cardholders: reading, inserting, updating, deactivating and deleting
 * them, and listing their credentials, photos, groups and trace history. It also covers applying
 * or removing access levels for one cardholder, or through the ToAll calls, which take no
 * cardholder key. Queries that can grow large (HasAccessTo, TraceHistory and GetAll) return
 * IQueryable with optional where and orderBy strings. Single-record work is asynchronous and
 * wrapped in StoreResult. Personnel is aliased to the Entity Framework entity, while Photo,
 * HasAccessTo and the other aliases point to API data objects.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.DynamicLinq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.API.Messages;
using Flex.API.Services;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.EntityFrameworkCore.Composites;
using Flex.Liquid;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using LinqKit;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using HasAccessTo = Flex.API.DataObjects.HasAccessTo;
using Personnel = Flex.EntityFrameworkCore.Personnel;
using Photo = Flex.API.DataObjects.Photo;
using AccessLevelGroup = Flex.API.DataObjects.AccessLevelGroup;
using TraceHistory = Flex.API.DataObjects.TraceHistory;

namespace Flex.API.Stores.Abstraction;

/// <summary>
/// What the controllers and the other stores ask of the cardholder store.
/// </summary>
public interface ICardholderStore
{
    Task<StoreResult<int>> CountAsync(string where = null);

    Task<StoreResult<IEnumerable<Credential>>> CredentialsAsync(Guid uniqueKey);

    Task<StoreResult<IEnumerable<Credential>>> DeletedCredentialsAsync(Guid uniqueKey);

    Task<StoreResult<Cardholder>> DeleteAsync(Guid uniqueKey);

    /// <summary>
    /// Of the two InsertAsync overloads, this one takes a Cardholder. The next takes a cardholder
    /// key, a Credential and a flag named for adding default access levels.
    /// </summary>
    Task<StoreResult<Cardholder>> InsertAsync(Cardholder person);

    Task<StoreResult<Credential>> InsertAsync(Guid uniqueKey, Credential credential, bool addDefaultAccessLevels);

    Task<StoreResult<Cardholder>> LookupAsync(Guid uniqueKey);

    IQueryable<HasAccessTo> HasAccessTo(Guid uniqueKey, string where = null, string orderBy = null);

    Task<StoreResult<IEnumerable<CardholderGroup>>> MemberOfAsync(Guid uniqueKey);

    /// <summary>
    /// Besides the key, this needs an IUrlHelper from the caller.
    /// </summary>
    Task<StoreResult<IEnumerable<Photo>>> PhotosAsync(Guid uniqueKey, IUrlHelper url);

    Task<StoreResult<Cardholder>> UpdateAsync(Guid uniqueKey, Cardholder cardholder);

    IQueryable<TraceHistory> TraceHistory(Guid uniqueKey, string where = null, string orderBy = null);

    Task<StoreResult<bool>> ApplyAccessLevelGroupsAsync(Guid uniqueKey, List<Guid> groupKeys);

    Task<StoreResult<bool>> ApplyBulkAccessLevelsAsync(Guid uniqueKey, BulkAccessLevels bulkAccessLevel);

    Task<StoreResult<bool>> ApplyPrecisionAccessLevelsAsync(Guid uniqueKey, List<Guid> doorKeys, int timeScheduleId);

    Task<StoreResult<bool>> ApplyAccessLevelsAsync(Guid uniqueKey, List<Guid> accessLevelKeys);

    /// <summary>
    /// This call and the three after it take no cardholder key.
    /// </summary>
    Task<StoreResult<bool>> ApplyAccessLevelsToAllAsync(List<Guid> accessLevelKeys);

    Task<StoreResult<bool>> ApplyPrecisionAccessLevelsToAllAsync(List<Guid> doorKeys, int timeScheduleId);

    Task<StoreResult<bool>> RemoveAllAccessLevelsAsync(Guid uniqueKey);

    Task<StoreResult<bool>> RemoveAllAccessFromAllAsync();

    /// <summary>
    /// Returns a bare int, not a StoreResult, so there is no wrapper to carry a failure.
    /// </summary>
    Task<int> GetPersonnelUserIdAsync(Guid personnelKey);

    /// <summary>
    /// The result maps Guid keys to CredentialAccessLevelDetails.
    /// </summary>
    Task<StoreResult<Dictionary<Guid, CredentialAccessLevelDetails>>> GetAccessLevelsAsync(Guid uniqueKey);

    Task<StoreResult<bool>> RemoveAccessLevelsAsync(Guid uniqueKey, List<Guid> accessLevelKeys);

    Task<StoreResult<bool>> RemovePrecisionAccessLevelsAsync(Guid uniqueKey, List<Guid> doorKeys);

    /// <summary>
    /// The use limit is a plain int on the personnel key.
    /// </summary>
    Task<StoreResult<bool>> SetUseLimitAsync(Guid personnelKey, int useLimit);

    /// <summary>
    /// Takes a DeactivateCardholder object, the same type the CardholderDeactivated message carries
    /// as Data.
    /// </summary>
    Task<StoreResult<bool>> DeactivateCardholderAsync(Guid uniqueKey, DeactivateCardholder data);

    IQueryable<Cardholder> GetAll(string where = null, string orderBy = null);
}
