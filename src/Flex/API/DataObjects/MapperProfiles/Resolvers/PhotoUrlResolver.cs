/*
 * Turns a stored photo into an absolute URL for the route named PhotoGet, using the photo's
 * UniqueKey as the id route value. The URL helper is built from the action context of the request
 * being handled, so the link takes the current request's scheme and host.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Routing;

namespace Flex.API.DataObjects.MapperProfiles.Resolvers
{
  /// <summary>
  /// 
  /// </summary>
  public class PhotoUrlResolver : IValueResolver<Flex.EntityFrameworkCore.Photo, DataObjects.Photo, string>
  {
    private readonly IActionContextAccessor _actionContextAccessor;
    private readonly IUrlHelperFactory _urlHelperFactory;

    /// <summary>
    /// 
    /// </summary>
    /// <param name="actionContextAccessor"></param>
    /// <param name="urlHelperFactory"></param>
    public PhotoUrlResolver(IActionContextAccessor actionContextAccessor, IUrlHelperFactory urlHelperFactory)
    {
      _actionContextAccessor = actionContextAccessor;
      _urlHelperFactory = urlHelperFactory;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="source"></param>
    /// <param name="destination"></param>
    /// <param name="destMember"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    public string Resolve(Flex.EntityFrameworkCore.Photo source, DataObjects.Photo destination, string destMember, ResolutionContext context)
    {
      // A fresh helper is built on each call from the current action context, because a resolver
      // instance is not tied to a single request.
      IUrlHelper urlHelper = _urlHelperFactory.GetUrlHelper(_actionContextAccessor.ActionContext);
      if (urlHelper == null)
      {
        return null;
      }
      // Link builds an absolute URL from the named route; for a key of 42 it yields the PhotoGet
      // route's address with 42 in place of id.
      return urlHelper.Link("PhotoGet", new { id = source.UniqueKey });
    }
  }
}
