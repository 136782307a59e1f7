/*
 * Declares how callers reach the acremobile store's mobile credential calls: confirming by phone
 * number and fetching credentials. Both calls are asynchronous and return their answer inside a
 * StoreResult, so callers read success or failure from that wrapper instead of from the bare
 * value.
 */
using AutoMapper;
using FluentValidation;
using Flex.API.DataObjects.Settings;
using Flex.API.Extensions;
using Flex.API.Integrations.Acre;
using Flex.API.Services;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.License;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Liquid;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using IdentityModel.Client;
using MediatR;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO.Abstractions;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Flurl;
using Flurl.Http;
using Z.EntityFramework.Plus;

namespace Flex.API.Stores.Abstraction;

/// <summary>
/// What the controllers and the other stores ask of the acremobile store.
/// </summary>
public interface IAcreMobileStore
{
    /// <summary>
    /// Takes the phone number as a plain string and yields one CredentialConfirm.
    /// </summary>
    Task<StoreResult<CredentialConfirm>> MobileConfirm(string phone);

    /// <summary>
    /// The query string defaults to null, so it can be left out; the result is a List of
    /// CredentialFetch, not a composable query.
    /// </summary>
    Task<StoreResult<List<CredentialFetch>>> MobileFetch(string query = null);
}
