using System;
using System.Collections.Generic;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// AxisControllerCardFormatFromDatabase class, for AxisControllerCardFormat
    ///</summary>
    public class AxisControllerCardFormat
    {
        public AxisControllerCardFormat()
		{
			CardFormats = new List<CardFormat>();
		}

		#region Prototypal Properties

        public virtual System.Guid UniqueKey { get; set; }

        public virtual System.Guid Controller { get; set; }

        public virtual int CardFormatID { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties


        public virtual AxisController AxisController
        {
            get; set;
        }

        public virtual IList<CardFormat> CardFormats
        {
            get; set;
        }


		#endregion

    }
}
