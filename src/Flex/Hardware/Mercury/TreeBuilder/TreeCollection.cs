using System;
using System.Collections.Generic;
using System.Linq;
using Flex.Hardware.DataObjects;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Flex.Hardware.Mercury.TreeBuilder
{
    /// <inheritdoc />
    /// <summary>
    /// Class SubcontrollerBaseIo.
    /// </summary>
    public class SubcontrollerBaseIo : HardwareTreeCollection<HardwareTreeItem>
    {
        /// <summary>
        /// Gets or sets the Inputs.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<SubcontrollerInput> Inputs { get; set; }

        /// <summary>
        /// Gets or sets the Outputs.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<SubcontrollerOutput> Outputs { get; set; }

        /// <summary>
        /// Gets or sets the Readers.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<SubcontrollerReader> Readers { get; set; }

        /// <summary>
        /// Gets or sets the child nodes.
        /// </summary>
        public override IEnumerable<HardwareTreeItem> Items
        {
            // Each child list is added whole, including items that fail the filter, but only when
            // at least one of its items passes. A list that is null or has no passing item adds
            // nothing.
            get
            {
                var childNodes = new List<HardwareTreeItem>();

                if (Inputs != null && Inputs.Any(p => p.Include(Filter)))
                {
                    childNodes.AddRange(Inputs);
                }

                if (Outputs != null && Outputs.Any(p => p.Include(Filter)))
                {
                    childNodes.AddRange(Outputs);
                }

                if (Readers != null && Readers.Any(p => p.Include(Filter)))
                {
                    childNodes.AddRange(Readers);
                }

                return childNodes;
            }
            // The setter ignores assignments because Items is always rebuilt from Inputs, Outputs
            // and Readers.
            set { }
        }

        /// <summary>
        /// Determines whether the node should be included.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns><c>true</c> if the node should be included; <c>false</c> otherwise.</returns>
        public override bool Include(IEnumerable<string> filter)
        {
            // The non-short-circuit | makes sure base.Include is always evaluated. The node is
            // included when it matches itself or when any input, output or reader matches.
            return base.Include(filter) | (Inputs != null && Inputs.Any(p => p.Include(filter))
                                         || Outputs != null && Outputs.Any(p => p.Include(filter))
                                             || Readers != null && Readers.Any(p => p.Include(filter)));
        }
    }

    /// <inheritdoc />
    /// <summary>
    /// Class BaseIo.
    /// </summary>
    public class BaseIo : HardwareTreeCollection<HardwareTreeItem>
    {
        /// <summary>
        /// Gets or sets the Inputs.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<Input> Inputs { get; set; }

        /// <summary>
        /// Gets or sets the Outputs.
        /// </summary>
        [JsonIgnore]
            public IEnumerable<Output> Outputs { get; set; }

        /// <summary>
        /// Gets or sets the Readers.
        /// </summary>
        [JsonIgnore]
            public IEnumerable<Reader> Readers { get; set; }

        /// <summary>
        /// Gets or sets the child nodes.
        /// </summary>
        public override IEnumerable<HardwareTreeItem> Items
        {
            // This works the same way as SubcontrollerBaseIo for base inputs, outputs and readers.
            // Any list with one passing item is added in full, in the order inputs, outputs,
            // readers.
            get
            {
                var childNodes = new List<HardwareTreeItem>();

                if (Inputs != null && Inputs.Any(p => p.Include(Filter)))
                {
                    childNodes.AddRange(Inputs);
                }

                if (Outputs != null && Outputs.Any(p => p.Include(Filter)))
                {
                    childNodes.AddRange(Outputs);
                }

                if (Readers != null && Readers.Any(p => p.Include(Filter)))
                {
                    childNodes.AddRange(Readers);
                }

                return childNodes;
            }
            set { }
        }

        /// <summary>
        /// Determines whether the node should be included.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns><c>true</c> if the node should be included; <c>false</c> otherwise.</returns>
        public override bool Include(IEnumerable<string> filter)
        {
            // base.Include always runs, and any matching child keeps this node in the tree.
            return base.Include(filter) | (Inputs != null && Inputs.Any(p => p.Include(filter))
                                         || Outputs != null && Outputs.Any(p => p.Include(filter))
                                             || Readers != null && Readers.Any(p => p.Include(filter)));
        }
    }

    /// <inheritdoc />
    /// <summary>
    /// Class Channel.
    /// </summary>
    /// <seealso cref="Flex.Hardware.DataObjects.HardwareTreeCollection{Flex.Hardware.DataObjects.HardwareTreeItem}" />
    /// <seealso cref="T:Flex.Hardware.Mercury.TreeBuilder.Channel&lt;T&gt;" />
    public class ChannelSmall : Channel<ControllerSmall>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Flex.Hardware.Mercury.TreeBuilder.ChannelSmall" /> class.
        /// </summary>
        public ChannelSmall() { }
    }

    /// <inheritdoc />
    /// <summary>
    /// Class Channel.
    /// </summary>
    /// <seealso cref="Flex.Hardware.DataObjects.HardwareTreeCollection{Flex.Hardware.DataObjects.HardwareTreeItem}" />
    /// <seealso cref="T:Flex.Hardware.Mercury.TreeBuilder.Channel&lt;T&gt;" />
    public class ChannelMedium : Channel<ControllerMedium>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Flex.Hardware.Mercury.TreeBuilder.ChannelMedium" /> class.
        /// </summary>
        public ChannelMedium() { }
    }

    /// <inheritdoc />
    /// <summary>
    /// Class Channel.
    /// </summary>
    /// <seealso cref="Flex.Hardware.DataObjects.HardwareTreeCollection{Flex.Hardware.DataObjects.HardwareTreeItem}" />
    /// <seealso cref="T:Flex.Hardware.Mercury.TreeBuilder.Channel&lt;T&gt;" />
    public class ChannelLarge : Channel<ControllerLarge>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Flex.Hardware.Mercury.TreeBuilder.ChannelLarge" /> class.
        /// </summary>
        public ChannelLarge() { }
    }

    /// <inheritdoc />
    /// <summary>
    /// Class Channel.
    /// </summary>
    /// <seealso cref="Flex.Hardware.DataObjects.HardwareTreeCollection{Flex.Hardware.DataObjects.HardwareTreeItem}" />
    /// <seealso cref="T:Flex.Hardware.Mercury.TreeBuilder.Channel&lt;T&gt;" />
    public class ChannelExtraLarge : Channel<ControllerExtraLarge>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Flex.Hardware.Mercury.TreeBuilder.ChannelExtraLarge" /> class.
        /// </summary>
        public ChannelExtraLarge() { }
    }

    /// <inheritdoc />
    /// <summary>
    /// Class Channel.
    /// </summary>
    /// <seealso cref="Flex.Hardware.DataObjects.HardwareTreeCollection{Flex.Hardware.DataObjects.HardwareTreeItem}" />
    /// <seealso cref="T:Flex.Hardware.Mercury.TreeBuilder.Channel&lt;T&gt;" />
    public class Channel : HardwareTreeCollection<HardwareTreeItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Channel" /> class.
        /// </summary>
        public Channel()
        {
            // Every channel size shares the source-system id and reports its hardware type as the
            // base name Channel, not the size-specific class name.
            SourceSystem = Globals.SourceSystem;
            HardwareType = nameof(Channel);
        }
    }

    /// <inheritdoc />
    /// <summary>
    /// Class Channel.
    /// </summary>
    /// <seealso cref="Flex.Hardware.DataObjects.HardwareTreeCollection{Flex.Hardware.DataObjects.HardwareTreeItem}" />
    /// <typeparam name="T">Controller type.</typeparam>
    public class Channel<T> : Channel
        where T : Controller
    {
        /// <summary>
        /// Gets or sets the controllers.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<T> Controllers { get; set; }

        /// <summary>
        /// Gets or sets the child nodes.
        /// </summary>
        public override IEnumerable<HardwareTreeItem> Items
        {
            get
            {
                // When the channel itself passes, the tree shows the controllers that pass.
                // Otherwise it shows the controllers' children flattened directly under the
                // channel, sorted in natural address order.
                if (Controllers == null)
                {
                    return Enumerable.Empty<HardwareTreeItem>();
                }

                if (Include())
                {
                    return Controllers.Where(p => p.Include());
                }

                return Controllers.SelectMany(p => p.Items)
                    .OrderBy(p => p.Address, new NaturalComparer());
            }
            set { }
        }

        /// <summary>
        /// Sets the filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="flatten">if set to <c>true</c> [flatten].</param>
        /// <param name="query">The query.</param>
        /// <param name="filtering">The filtering.</param>
        public override void SetFiltering(HashSet<string> filter, bool flatten, IQueryCollection query, Hardware.Services.Abstractions.IFiltering filtering)
        {
            // The state is stored before the null check, so a channel with no controllers still
            // keeps its filter settings.
            Filter = filter;
            Flatten = flatten;
            Query = query;
            Filtering = filtering;

            if (Controllers == null)
            {
                return;
            }

            // The same filter settings are pushed down to every controller so that their Include
            // and Items calls see identical criteria.
            foreach (var child in Controllers)
            {
                child.SetFiltering(filter, flatten, query, filtering);
            }
        }

        /// <summary>
        /// Determines whether the node should be included.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns><c>true</c> if the node should be included; <c>false</c> otherwise.</returns>
        public override bool Include(IEnumerable<string> filter)
        {
            // A channel stays in the tree if it matches or if any of its controllers match. The |
            // operator still calls base.Include when Controllers is null.
            return base.Include(filter) | (Controllers != null && Controllers.Any(p => p.Include(filter)));
        }
    }

    #region Controller
    /// <inheritdoc />
    /// <summary>
    /// Class ControllerSmall.
    /// </summary>
    /// <seealso cref="T:Flex.Hardware.Mercury.TreeBuilder.Controller" />
    public class ControllerSmall : Controller
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerSmall"/> class.
        /// </summary>
        public ControllerSmall() { }
    }

    /// <inheritdoc />
    /// <summary>
    /// Class ControllerMedium.
    /// </summary>
    /// <seealso cref="T:Flex.Hardware.Mercury.TreeBuilder.Controller" />
    public class ControllerMedium : Controller
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerMedium"/> class.
        /// </summary>
        public ControllerMedium() { }
    }

    /// <inheritdoc />
    /// <summary>
    /// Class ControllerLarge.
    /// </summary>
    /// <seealso cref="T:Flex.Hardware.Mercury.TreeBuilder.Controller" />
    public class ControllerLarge : Controller
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerLarge"/> class.
        /// </summary>
        public ControllerLarge()
        {
            // Large controllers start with empty collections, so code reading them never sees null
            // and gets no children.
            Doors = Array.Empty<BaseDoor>();
            Elevators = Array.Empty<BaseElevator>();
            TimeSchedules = Array.Empty<HardwareTreeItem>();
            MonitorPointGroups = Array.Empty<MonitorPointGroup>();
            Macros = Array.Empty<HardwareTreeItem>();
        }
    }

    /// <inheritdoc />
    /// <summary>
    /// Class ControllerExtraLarge.
    /// </summary>
    /// <seealso cref="T:Flex.Hardware.Mercury.TreeBuilder.Controller" />
    public class ControllerExtraLarge : Controller
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerExtraLarge"/> class.
        /// </summary>
        public ControllerExtraLarge()
        {
            // Extra-large controllers set these collections to null, so any reader has to check
            // for null, unlike with the large controller.
            Doors = default;
            Elevators = default;
            TimeSchedules = default;
            MonitorPointGroups = default;
            Macros = default;
        }
    }
    #endregion
}
