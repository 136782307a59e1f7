using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRAPFilter.
    /// </summary>
    public class DSRAPFilter
    {
        public DSRAPFilter()
        {
        }

        /// <summary>
        /// Maps to column AccessPointID of table dbo.DSRAPFilter.
        /// </summary>
        public virtual int AccessPointID { get; set; } 
                
        /// <summary>
        /// Maps to column Target of table dbo.DSRAPFilter.
        /// </summary>
        public virtual int Target { get; set; } 
                
        /// <summary>
        /// Maps to column Cmd of table dbo.DSRAPFilter.
        /// </summary>
        public virtual int Cmd { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRAPFilter.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// Identity covers all three of AccessPointID, Target and Cmd, so the same Cmd for another
        /// Target is a separate filter. UniqueKey is not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as DSRAPFilter;

            if (compareTo == null)
            {
                return false;
            }

            if (!Object.Equals(this.AccessPointID, compareTo.AccessPointID))
            {
               return false; 
            }
            
            if (!Object.Equals(this.Target, compareTo.Target))
            {
               return false; 
            }
            
            if (!Object.Equals(this.Cmd, compareTo.Cmd))
            {
               return false; 
            }
            
            return true;
        }

        /// <summary>
        /// Each key folds in as value*7, in field order. Overflow wraps silently in the default
        /// unchecked context. Example: 1, 2, 3 gives ((91+1)*7+2)*7+3 = 4525.
        /// </summary>
        public override int GetHashCode()
        {
            int retValue = 13;
            retValue = (retValue * 7) + AccessPointID.GetHashCode();
            retValue = (retValue * 7) + Target.GetHashCode();
            retValue = (retValue * 7) + Cmd.GetHashCode();
            return retValue;
        }
    }
}
