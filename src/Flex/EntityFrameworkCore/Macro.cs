/*
 * Holds one command step of a macro, keyed by MacroLink and CommandNumber, with a procedure
 * number, an action type, ten numeric action parameters and an action data string. The constructor
 * sets every ActionParm to -1 rather than null, so an unused parameter reads as -1 until assigned.
 * Equality and hashing look only at MacroLink and CommandNumber.
 */
namespace Flex.EntityFrameworkCore
{
    public partial class Macro
    {
        public Macro()
        {
            ActionParm1 = -1;
            ActionParm2 = -1;
            ActionParm3 = -1;
            ActionParm4 = -1;
            ActionParm5 = -1;
            ActionParm6 = -1;
            ActionParm7 = -1;
            ActionParm8 = -1;
            ActionParm9 = -1;
            ActionParm10 = -1;
        }

        public virtual int MacroLink { get; set; }
        public virtual int CommandNumber { get; set; }
        public virtual int? ProcedureNo { get; set; }
        public virtual int? ActionType { get; set; }
        public virtual int? ActionParm1 { get; set; }
        public virtual int? ActionParm2 { get; set; }
        public virtual int? ActionParm3 { get; set; }
        public virtual int? ActionParm4 { get; set; }
        public virtual int? ActionParm5 { get; set; }
        public virtual int? ActionParm6 { get; set; }
        public virtual int? ActionParm7 { get; set; }
        public virtual int? ActionParm8 { get; set; }
        public virtual int? ActionParm9 { get; set; }
        public virtual int? ActionParm10 { get; set; }
        public virtual string  ActionData { get; set; }

        /// <summary>
        /// Two steps with the same MacroLink and CommandNumber are equal even if their actions or
        /// parameters differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Macro compareTo))
            {
                return false;
            }
            if (!Equals(MacroLink, compareTo.MacroLink))
                return false;
            if (!Equals(CommandNumber, compareTo.CommandNumber))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // MacroLink 3 and CommandNumber 4 give (91+3)*7+4 = 662. Different pairs can share a
            // hash: (1,0) and (0,7) both give 644. Equals still tells them apart.
            return (13 * 7 + MacroLink.GetHashCode()) * 7 + CommandNumber.GetHashCode();
        }
    }
}
