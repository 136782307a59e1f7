/*
 * Declares operations on photos, addressed either by their own key or by a personnel key plus an
 * index. It covers saving a temporary file for a user, finding paths, reindexing, swapping two
 * indexes, updating and deleting. Nullable annotations are enabled, and the path lookups return
 * string?, so callers must handle a null path.
 */
#nullable enable

using System.Linq.Expressions;
using System.Reflection;
using Gurock.SmartInspect;
using System.Net.Mime;
using AutoMapper;
using Flex.API.Helpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.Net.Http.Headers;
using System.IO.Abstractions;
using Flex.API.Stores.Abstraction;
using Flex.API.DataObjects;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.Stores;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using MediatR;
using Flex.Localization.Liquid;
using Photo = Flex.API.DataObjects.Photo;
using PhotoEntity = Flex.EntityFrameworkCore.Photo;

namespace Flex.API.Stores.Abstraction;

/// <summary>
/// What the controllers and the other stores ask of the photo store.
/// </summary>
public interface IPhotoStore
{
    /// <summary>
    /// Saves from a temporary file path for an int user id. GetPersonnelUserIdAsync turns a
    /// personnel key into that int.
    /// </summary>
    Task<StoreResult<Photo>> SaveAsync(string temporaryFile, int userId);

    Task<int> GetPersonnelUserIdAsync(Guid personnelKey);

    Task<string?> GetDefaultPathForUserAsync(int userId);

    Task<string?> GetPathForAsync(Guid uniqueKey);

    /// <summary>
    /// This overload finds the path by cardholder key and photo index rather than by the photo's
    /// own key.
    /// </summary>
    Task<string?> GetPathForAsync(Guid cardholderKey, int photoIndex);

    Task<StoreResult<IEnumerable<Photo>>> ReIndexAsync(Guid personnelKey);

    Task<StoreResult<Photo>> UpdateAsync(Guid uniqueKey, Photo photo);

    Task<StoreResult<Photo>> DeleteAsync(Guid uniqueKey);

    /// <summary>
    /// Deletes by personnel key and index, where the overload above deletes by photo key.
    /// </summary>
    Task<StoreResult<Photo>> DeleteAsync(Guid personnelKey, int photoIndex);

    /// <summary>
    /// Takes two indexes of the same person's photos and returns the resulting photo list.
    /// </summary>
    Task<StoreResult<IEnumerable<Photo>>> InterchangeIndexesAsync(Guid personnelKey, int primaryPhotoIndex, int secondaryPhotoIndex);
}
