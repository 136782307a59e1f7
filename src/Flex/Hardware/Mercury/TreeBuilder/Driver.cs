/*
 * Defines driver nodes whose children are channels of one size class. The four sized subclasses
 * bind Driver<T> to a channel type, and the non-generic Driver gives them a common base type.
 * SetFiltering stores the request settings and passes them to every channel. Items then returns
 * either the channels themselves or all channel items merged together, depending on the channels
 * query parameter.
 */
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;

namespace Flex.Hardware.Mercury.TreeBuilder
{
    public class DriverSmall : Driver<ChannelSmall>
    {
        public DriverSmall()
        {

        }
    }

    public class DriverMedium : Driver<ChannelMedium>
    {
        public DriverMedium()
        {

        }
    }

    public class DriverLarge : Driver<ChannelLarge>
    {
        public DriverLarge()
        {

        }
    }

    public class DriverExtraLarge : Driver<ChannelExtraLarge>
    {
        public DriverExtraLarge()
        {

        }
    }

    public class Driver : HardwareTreeCollection<HardwareTreeItem>
    {
        public Driver()
        {
        }
    }

    public class Driver<T> : Driver where T : Channel
    {
        public Driver()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Driver";
        }

        [JsonIgnore]
        public IEnumerable<T> Channels { get; set; }

        public override IEnumerable<HardwareTreeItem> Items
        {
            get
            {
                // Query is read here, so SetFiltering must have run first.
                var channels = Query["channels"];

                // When the channels query value is not Empty(), the channel level is skipped. The
                // items of all channels are merged and ordered by Address with NaturalComparer.
                return channels.Empty() ? Channels : Channels.SelectMany(p => p.Items).OrderBy(p => p.Address, new NaturalComparer());
            }

            set
            {

            }
        }

        public override void SetFiltering(HashSet<string> filter, bool flatten, IQueryCollection query, IFiltering filtering)
        {
            Filter = filter;
            Flatten = flatten;
            Query = query;
            Filtering = filtering;

            if (Channels is null)
            {
                return;
            }

            foreach (T item in Channels)
            {
                item.SetFiltering(filter, flatten, query, filtering);
            }
        }

        /// <summary>
        /// A driver matches on its own text or when any channel matches. Null Channels counts as no
        /// channel match.
        /// </summary>
        public override bool Include(IEnumerable<string> filter)
        {
            bool item = base.Include(filter);
            bool childItems = Channels is not null && Channels.Any(p => p.Include(filter));

            return item || childItems;
        }
    }
}
