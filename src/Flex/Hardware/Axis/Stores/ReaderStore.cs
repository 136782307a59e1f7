/*
 * Lists the reader ports of a controller, which are AxisIoInfos rows whose Name is one of eight
 * reader names and whose Controller equals the controller's UniqueKey. GetAllAsync checks the
 * site, finds the controller by ID, and applies an optional filter and ordering written against
 * Reader members through the mapper configuration. It sorts by Name when no order is given and
 * returns a deferred projection to Reader. Any site other than 1, or an unknown controller, gives
 * an empty queryable.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Axis.DataObjects;
using Reader = Flex.Hardware.Axis.DataObjects.Reader;
using Flex.Hardware.Axis.Stores.Abstraction;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Linq.DynamicLinq;
using AutoMapper.QueryableExtensions;

namespace Flex.Hardware.Axis.Stores;


public class ReaderStore : IReaderStore
{
    private readonly ISession<ReaderStore> _logger;
    private readonly DraravanFusionModel _context;
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IMapper _mapper;
    private readonly IMediator _mediator;

    /// <summary>
    /// These names mark a row as a reader port; a row with any other name is never listed here.
    /// </summary>
    private readonly string[] _defaultReaders =
    {
        "Wiegand1", "Wiegand2", "Ser0fd", "Ser0hd", "Ser1hd", "Ser2fd", "Ser2hd", "Ser3hd"
    };

    public ReaderStore(ISession<ReaderStore> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator, IHttpContextAccessor httpContextAccessor)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        _logger.Level = Level.Message;
        _mediator = mediator;
        _httpContextAccessor = httpContextAccessor;
    }

    /// <summary>
    ///     Get all entities by given parameters.
    /// </summary>
    /// <param name="site">The site unique id.</param>
    /// <param name="controllerId">The ID of relevant controller.</param>
    /// <param name="where">The filters.</param>
    /// <param name="orderBy">The order by statement.</param>
    /// <returns>A collection of <see cref="Reader" /> matching the given criteria.</returns>
    public async Task<IQueryable<Reader>> GetAllAsync(int site, int controllerId, string where, string orderBy)
    {
        _logger.LogInt(Level.Message, nameof(site), site);
        _logger.LogInt(Level.Message, nameof(controllerId), controllerId);
        _logger.LogString(Level.Message, nameof(@where), @where);
        _logger.LogString(Level.Message, nameof(orderBy), orderBy);

        if (site != 1)
            return new List<Reader>().AsQueryable(); // no other site is supported at this time

        // SingleOrDefaultAsync throws if two controllers share the ID; a missing one gives an
        // empty result.
        var controller = await _context.AxisControllers.SingleOrDefaultAsync(p => p.ID == controllerId);
        if (controller == null)
            return new List<Reader>().AsQueryable();

        // The rows are read without change tracking, since they are only projected and never saved
        // here.
        IQueryable<AxisIoInfo> query = _context.AxisIoInfos.Where(p => p.Controller == controller.UniqueKey && _defaultReaders.Contains(p.Name)).AsNoTracking();

        if (!string.IsNullOrEmpty(where))
            query = query.Where<AxisIoInfo, Reader>(_mapper.ConfigurationProvider, where);

        // With no orderBy the rows are sorted by Name.
        query = !string.IsNullOrEmpty(orderBy) ? query.OrderBy<AxisIoInfo, Reader>(_mapper.ConfigurationProvider, orderBy) : query.OrderBy(p => p.Name);

        // The query runs only when the caller enumerates it, so the context has to outlive that
        // enumeration.
        return query.ProjectTo<Reader>(_mapper.ConfigurationProvider);
    }
}
