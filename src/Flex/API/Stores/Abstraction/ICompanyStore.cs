/*
 * Declares the operations on companies, which are keyed by int ids rather than Guids. It covers
 * counting, listing, lookup, insert, update and delete, counting a company's cardholders and
 * listing its members. The list calls return IQueryable filtered by optional where and orderBy
 * strings. Company is aliased to the API data object.
 */
using Flex.API.DataObjects;
using Flex.API.Stores.Abstraction;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Flex.Authorization;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO.Compression;
using System.Linq;
using System.Linq.DynamicLinq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using AutoMapper.QueryableExtensions;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Localization;
using Company = Flex.API.DataObjects.Company;

namespace Flex.API.Stores.Abstraction
{

    /// <summary>
    /// What the controllers and the other stores ask of the company store.
    /// </summary>
    public interface ICompanyStore
    {
        Task<StoreResult<int>> CountAsync(string where = null);

        /// <summary>
        /// Takes the company's int id and returns a count inside a StoreResult.
        /// </summary>
        Task<StoreResult<int>> CardholderCountAsync(int uniqueId);

        Task<StoreResult<Company>> DeleteAsync(int uniqueId);

        IQueryable<Company> GetAll(string where = null, string orderBy = null);

        Task<StoreResult<Company>> LookupAsync(int uniqueId);

        Task<StoreResult<Company>> InsertAsync(Company company);

        Task<StoreResult<Company>> UpdateAsync(int uniqueId, Company company);

        /// <summary>
        /// Gives a company's members as a composable CompanyMember query, with the same optional
        /// where and orderBy strings.
        /// </summary>
        IQueryable<CompanyMember> LookupMembers(int uniqueId, string where = null, string orderBy = null);
    }
}
