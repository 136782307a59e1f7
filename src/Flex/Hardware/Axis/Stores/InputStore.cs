/*
 * Reads and updates a controller's hardware input points. These are AxisIoInfos rows whose Name is
 * in a fixed input list and whose Controller equals the controller's UniqueKey. GetAllAsync
 * resolves the controller by ID, keeps only those rows, applies an optional text filter and
 * ordering written against InputPoint members, and returns a deferred projection to InputPoint.
 * UpdateAsync loads one such row with its Configurations, copies the mapped fields and named
 * configuration entries from the incoming InputPoint, and saves only when the context reports
 * changes. Failures become StoreResult codes, and only site 1 is served.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.DynamicLinq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Axis.DataObjects;
using InputPoint = Flex.Hardware.Axis.DataObjects.InputPoint;
using Flex.Hardware.Axis.Extensions;
using Flex.Hardware.Axis.Stores.Abstraction;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Axis.Stores;


public class InputStore : IInputStore
{
    private readonly DraravanFusionModel _context;
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly ISession<InputStore> _logger;
    private readonly IMapper _mapper;
    private readonly IMediator _mediator;

    /// <summary>
    /// Only rows with one of these four names count as inputs, so both queries ignore every other
    /// AxisIoInfo row of the controller.
    /// </summary>
    private readonly string[] _defaultInputs =
    {
        "IN1", "IN2", "IN3", "IN4"
    };

    private readonly string[] _defaultOutputs = 
    {
        "IO1", "IO2", "IO3", "IO4", "IO5", "IO6", "IO7", "IO8", "IO9", "IO10", "relay1", "H1", "H2", 
    };

    private readonly string[] _defaultReaders =
    {
        "Wiegand1", "Wiegand2", "Ser0fd", "Ser0hd", "Ser1hd", "Ser2fd", "Ser2hd", "Ser3hd"
    };

    public InputStore(ISession<InputStore> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator, IHttpContextAccessor httpContextAccessor)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        // Sets the session level to Message, the level that every log call in this class uses.
        _logger.Level = Level.Message;
        _mediator = mediator;
        _httpContextAccessor = httpContextAccessor;
    }

    /// <summary>
    ///     Gets the collection of <see cref="InputPoint" /> based on specified parameters.
    /// </summary>
    /// <param name="site">The site ID of the relevant entity.</param>
    /// <param name="controllerId">The ID of relevant controller.</param>
    /// <param name="where">The filter.</param>
    /// <param name="orderBy">The order by statement to apply.</param>
    /// <returns></returns>
    public async Task<IQueryable<InputPoint>> GetAllAsync(int site, int controllerId, string where, string orderBy)
    {
        _logger.LogInt(Level.Message, nameof(site), site);
        _logger.LogInt(Level.Message, nameof(controllerId), controllerId);
        _logger.LogString(Level.Message, nameof(where), where);
        _logger.LogString(Level.Message, nameof(orderBy), orderBy);

        // Returns an empty queryable rather than null, so callers can still compose and enumerate
        // the result.
        if (site != 1)
            return new List<InputPoint>().AsQueryable(); // no other site is supported at this time

        // An unknown ID yields null and an empty result; two controllers sharing an ID make
        // SingleOrDefaultAsync throw.
        var controller = await _context.AxisControllers.SingleOrDefaultAsync(p => p.ID == controllerId);
        if (controller == null)
            return new List<InputPoint>().AsQueryable();

        // Rows are matched on the controller's UniqueKey, not its ID; nothing is executed yet, the
        // query is only composed.
        IQueryable<AxisIoInfo> query = _context.AxisIoInfos.Where(p => p.Controller == controller.UniqueKey && _defaultInputs.Contains(p.Name)).AsNoTracking();

        // The filter and ordering helpers take InputPoint as target type and the mapper
        // configuration, so their text names InputPoint members.
        if (!string.IsNullOrEmpty(where))
            query = query.Where<AxisIoInfo, InputPoint>(_mapper.ConfigurationProvider, where);

        // With no orderBy the rows are sorted by Name.
        query = !string.IsNullOrEmpty(orderBy) ? query.OrderBy<AxisIoInfo, InputPoint>(_mapper.ConfigurationProvider, orderBy) : query.OrderBy(p => p.Name);

        // The projection is deferred and runs when the caller enumerates it, so the context must
        // still be alive then.
        return query.ProjectTo<InputPoint>(_mapper.ConfigurationProvider );
    }

    public async Task<StoreResult<InputPoint>> UpdateAsync(int site, int controllerId, string name, InputPoint inputPoint)
    {
        // This check runs before logging and the site check, so a null point throws even for an
        // unsupported site.
        if (inputPoint == null)
            throw new ArgumentNullException(nameof(inputPoint));

        _logger.LogInt(Level.Message, nameof(site), site);
        _logger.LogInt(Level.Message, nameof(controllerId), controllerId);
        _logger.LogString(Level.Message, nameof(name), name);

        // Unlike GetAllAsync, an unsupported site gives null rather than a StoreResult, and
        // callers must handle that.
        if (site != 1)
            return null;

        try
        {
            // The name must be unique within the controller, or SingleOrDefaultAsync throws. That
            // throw is reported as OperationFailed. This lookup limits the name to the
            // input list, so it can match only input rows of the controller.
            var existing = await _context.AxisIoInfos.Include(p => p.Configurations).SingleOrDefaultAsync(p => p.Name == name && _defaultInputs.Contains(p.Name) && _context.AxisControllers.Any(c => c.ID == controllerId && c.UniqueKey == p.Controller));

            // This covers an unknown controller, a name outside the input list, or no such row;
            // for example, site 1, controller 5 and name IN2 report the address 1.5.IN2.
            if (existing == null)
                return new StoreResult<InputPoint>(StoreOperationResult.Conflict, $"Unable to locate input point with the address of {site}.{controllerId}.{name}");

            // Copies the incoming values onto the tracked entity in place, so the context sees
            // them as changes.
            var i = _mapper.Map(inputPoint, existing);

            existing.Configurations.Update("Action", inputPoint.Action);
            existing.Configurations.Update("Area", inputPoint.Area);
            existing.Configurations.Update("Location", inputPoint.Location);
            // Timeout is stored as the string from ToSoapDuration, not as a TimeSpan value.
            existing.Configurations.Update("Timeout", inputPoint.Timeout.ToSoapDuration());

            // A null Tamper throws here, and the general catch reports it as OperationFailed.
            existing.Configurations.Update("IdPoint.Tampering.SupervisedCut", inputPoint.Tamper.SupervisedCut);
            existing.Configurations.Update("IdPoint.Tampering.SupervisedShort", inputPoint.Tamper.SupervisedShort);
            existing.Configurations.Update("IdPoint.Tampering.SupervisedHigh", inputPoint.Tamper.SupervisedHigh);
            existing.Configurations.Update("IdPoint.Tampering.SupervisedLow", inputPoint.Tamper.SupervisedLow);

            // If the mapping and the configuration updates changed nothing, the save is skipped.
            if (!_context.HasChanges())
                return new StoreResult<InputPoint>(StoreOperationResult.NotModified);

            await _context.SaveChangesAsync();

            // Maps back from the saved entity, so the result shows the stored values.
            var result = _mapper.Map<InputPoint>(existing);
            return new StoreResult<InputPoint>(StoreOperationResult.Updated, result);
        }
        catch (SqlException ex)
        {
            // SqlException derives from DbException, so its catch has to come first; both database
            // cases return Error.
            var msg = "Operation 'Execute' failed with error: '" + ex.Message + "'";
            _logger.LogException(msg, ex);
            return new StoreResult<InputPoint>(StoreOperationResult.Error, msg);
        }
        catch (DbException ex)
        {
            var msg = "Operation 'Execute' failed with error: '" + ex.Message + "'.";
            _logger.LogException(msg, ex);
            return new StoreResult<InputPoint>(StoreOperationResult.Error, msg);

        }
        catch (Exception ex)
        {
            // Any other exception, including the lookup finding duplicate names, returns
            // OperationFailed instead of Error.
            var msg = "General error during 'Execute' operation: '" + ex.Message + "'.";
            _logger.LogException(msg, ex);
            return new StoreResult<InputPoint>(StoreOperationResult.OperationFailed, msg);
        }
    }
}
