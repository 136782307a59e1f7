using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Limits what a personnel record may reach; Type chooses whether Value names a floor, an entry
    /// reader or an exit reader.
    /// </summary>
    public class FlexV2KeyRestriction
    {
        /// <summary>
        /// No defaults are set; Type stays 0 until assigned, which matches none of the listed
        /// kinds.
        /// </summary>
        public FlexV2KeyRestriction()
        {
        }


        /// <summary>
        /// Identity sierra key
        /// </summary>
        public virtual Guid UniqueKey { get; set; }



        /// <summary>
        /// Personnel record
        /// </summary>
        public virtual Guid Key { get; set; }



        /// <summary>
        /// 1: Floor; 2 Entry readers; 3 Exit Readers
        /// </summary>
        public virtual int Type { get; set; }



        /// <summary>
        /// GUID of the floor or reader === ArxReader::ReaderAddress
        /// </summary>
        public virtual string Value { get; set; }

    }

}
