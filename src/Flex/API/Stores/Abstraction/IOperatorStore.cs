/*
 * Declares the operations on operators, keyed by username: count, list, lookup, insert, update and
 * delete. Nullable annotations are disabled in this file, so the null defaults on the string
 * parameters are not flagged.
 */
#nullable disable
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.API.Enumerations;
using Flex.API.Stores.Abstraction;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.FileSpecification;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Newtonsoft.Json;
using IdentityModel;
using Microsoft.Data.SqlClient;
using System.Data.Common;
using System.Linq.DynamicLinq;

namespace Flex.API.Stores.Abstraction
{

    /// <summary>
    /// What the controllers and the other stores ask of the operator store.
    /// </summary>
    public interface IOperatorStore
    {
        Task<StoreResult<int>> CountAsync(string where = null);

        Task<StoreResult<Operator>> DeleteAsync(string username);

        /// <summary>
        /// The sort parameter is named ordering, not orderBy as in the other stores, so callers
        /// passing it by name must use ordering.
        /// </summary>
        IQueryable<Operator> GetAll(string where = null, string ordering = null);

        Task<StoreResult<Operator>> InsertAsync(Operator user);

        Task<StoreResult<Operator>> LookupAsync(string username);

        /// <summary>
        /// Takes the existing username as the key alongside the new Operator data.
        /// </summary>
        Task<StoreResult<Operator>> UpdateAsync(string username, Operator user);
    }
}
