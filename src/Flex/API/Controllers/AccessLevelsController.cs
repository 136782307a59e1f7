/*
 * Sets up an API controller under api/v2/accesslevels that receives an object mapper, a logging
 * session, the database context and a Liquid string localizer through its constructor and keeps
 * them in read-only fields for its actions. Authorization is applied through the class attribute,
 * and every response is declared as JSON.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Versioning;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects.Enumerations;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.EntityFrameworkCore;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Flex.API.DataObjects;
using Flex.API.DataObjects.Composite;
using Flex.Common.JSend.Mvc;

namespace Flex.API.Controllers
{
  /// <summary>
  /// 
  /// </summary>
  [AutoAuthorize]
  [ApiController]
  [Route("api/v2/accesslevels")]
  [Produces("application/json")]
  public class AccessLevelsController : Microsoft.AspNetCore.Mvc.Controller
  {
    private readonly IMapper _mapper;
    private readonly ISession<AccessLevelsController> _logger;
    private readonly DraravanFusionModel _context;
    private readonly ILiquidStringLocalizer _liquidLocalizer;
  
    /// <summary>
    /// 
    /// </summary>
    /// <param name="mapper"></param>
    /// <param name="logger"></param>
    /// <param name="context"></param>
    /// <param name="liquidLocalizer"></param>
    public AccessLevelsController(IMapper mapper, ISession<AccessLevelsController> logger, DraravanFusionModel context, ILiquidStringLocalizer liquidLocalizer)
    {
      _mapper = mapper;
      _logger = logger;
      _context = context;
      // The level is raised here, before any action runs, so calls logged through this session at
      // Message level are written for the life of the controller.
      _logger.Level = Level.Message;
      _liquidLocalizer = liquidLocalizer;
    }
  }
}
