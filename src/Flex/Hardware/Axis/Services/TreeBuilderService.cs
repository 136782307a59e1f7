using AutoMapper;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Flex.Hardware.Axis.TreeBuilder;
using Gurock.SmartInspect;
using ISession = Gurock.SmartInspect.ISession;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Axis.Services
{
    /// <summary>
    /// Builds a tree of AXIS nodes, loading them into a client side
    /// </summary>
    public partial class TreeBuilderService : ITreeBuilderService
    {
        private readonly ISession _logger;
        private readonly DraravanFusionModel _context;
        private readonly IMapper _mapper;
        private readonly IFiltering _filtering;
        private readonly ILicenseService _licenseService;

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeBuilderService"/> class.
        /// </summary>
        /// <param name="logger">The logger</param>
        /// <param name="context">The database context</param>
        /// <param name="mapper">The mapper we use to map items to data objects</param>
        /// <param name="filtering">The filtering service</param>
        /// <param name="licenseService">The license service</param>
        public TreeBuilderService(ISession<TreeBuilderService> logger, DraravanFusionModel context, IMapper mapper, IFiltering filtering, ILicenseService licenseService)
        {
            this._logger = logger;
            this._context = context;
            this._mapper = mapper;
            this._filtering = filtering;
            this._licenseService = licenseService;
        }

        /// <summary>
        /// True only when the license exists, has a DoorsAxis entry, and that entry is above zero.
        /// </summary>
        private bool IsLicensed()
        {
            var license = this._licenseService.GetLicense<Common.License.DRARAVANFusion>();
            // The null-conditional covers a missing license; the entry must also be present before
            // AsInt32 is read, so 0 or a missing entry both mean unlicensed.
            return license?["DoorsAxis"] != null && license["DoorsAxis"].AsInt32 > 0;
        }

        /// <inheritdoc />
        public int Order => 5;
    }
}
