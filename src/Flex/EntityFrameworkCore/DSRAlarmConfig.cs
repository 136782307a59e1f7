using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRAlarmConfig.
    /// </summary>
    public class DSRAlarmConfig
    {
        /// <summary>
        /// The constructor sets nothing, so every int column starts at 0 and UniqueKey starts as
        /// the empty Guid until a value is assigned or loaded.
        /// </summary>
        public DSRAlarmConfig()
        {
        }

        /// <summary>
        /// Maps to column AccessPointID of table dbo.DSRAlarmConfig.
        /// </summary>
        public virtual int AccessPointID { get; set; } 
                
        /// <summary>
        /// Maps to column AlarmID of table dbo.DSRAlarmConfig.
        /// </summary>
        public virtual int AlarmID { get; set; } 
                
        /// <summary>
        /// Maps to column Secured of table dbo.DSRAlarmConfig.
        /// </summary>
        public virtual int Secured { get; set; } 
                
        /// <summary>
        /// Maps to column Passage of table dbo.DSRAlarmConfig.
        /// </summary>
        public virtual int Passage { get; set; } 
                
        /// <summary>
        /// Maps to column RXHeld of table dbo.DSRAlarmConfig.
        /// </summary>
        public virtual int RXHeld { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRAlarmConfig.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// Two rows are equal when AccessPointID and AlarmID match. Secured, Passage, RXHeld and
        /// UniqueKey are ignored, so rows with different settings still count as duplicates.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Any other type, including null, fails the cast and compares unequal.
            var compareTo = obj as DSRAlarmConfig;

            if (compareTo == null)
            {
                return false;
            }

            if (!Object.Equals(this.AccessPointID, compareTo.AccessPointID))
            {
               return false; 
            }
            
            if (!Object.Equals(this.AlarmID, compareTo.AlarmID))
            {
               return false; 
            }
            
            return true;
        }

        /// <summary>
        /// The hash uses only the two key columns, matching Equals. Changing either key while the
        /// object sits in a HashSet or dictionary strands it under its old hash. Example:
        /// AccessPointID 2 and AlarmID 5 give (13*7+2)*7+5 = 656.
        /// </summary>
        public override int GetHashCode()
        {
            int retValue = 13;
            retValue = (retValue * 7) + AccessPointID.GetHashCode();
            retValue = (retValue * 7) + AlarmID.GetHashCode();
            return retValue;
        }
    }
}
