using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#region Operational Notes
/* Project: Flex6RC1 : Direct Comand table class.
 * 
 *  Direct Command table class.
 */
#endregion

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Direct Command table class
    /// </summary>
    public class DRARAVANDirectCommand
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DRARAVANDirectCommand(){
            // PasswordMode starts at zero so a new command row has a defined mode even when the
            // caller never sets it; the int default would give the same value, so this line only
            // makes the starting state explicit. PasswordProtected and CmdPassword are left unset,
            // so a new command starts with PasswordProtected false and CmdPassword null. Code that
            // builds a password-protected command has to set all three together, because nothing
            // here keeps them consistent.
            this.PasswordMode = 0;
        }

        /// <summary>
        /// DirectCommandID property: Direct command table primary key
        /// </summary>
        public virtual int DirectCommandID { get; set; }

        /// <summary>
        /// PasswordProtected property: Command requires password protection
        /// </summary>
        public virtual bool PasswordProtected { get; set; }

        /// <summary>
        /// ProfileName property: Name of the operator profile
        /// </summary>
        public virtual string ProfileName { get; set; }

        /// <summary>
        /// ValidStation property: Station to which the command applies
        /// </summary>
        public virtual int ValidStation { get; set; }

        /// <summary>
        /// DirectCommandSize property: Size of the command
        /// </summary>
        public virtual int DirectCommandSize { get; set; }

        /// <summary>
        /// RightsMask property: Rights needed for operator to execute
        /// </summary>
        public virtual int RightsMask { get; set; }

        /// <summary>
        /// UsesParameter1 property: Command uses the first parameter
        /// </summary>
        public virtual bool UsesParameter1 { get; set; }

        /// <summary>
        /// UsesParameter2 property: Command uses the second parameter
        /// </summary>
        public virtual bool UsesParameter2 { get; set; }

        /// <summary>
        /// UsesParameter3 property: Command uses the third parameter
        /// </summary>
        public virtual bool UsesParameter3 { get; set; }

        /// <summary>
        /// UsesParameter4 property: Command uses the fourth parameter
        /// </summary>
        public virtual bool UsesParameter4 { get; set; }

        /// <summary>
        /// UsesParameter5 property: Command uses the fifth parameter
        /// </summary>
        public virtual bool UsesParameter5 { get; set; }

        /// <summary>
        /// UsesParameter6 property: Command uses the sixth parameter
        /// </summary>
        public virtual bool UsesParameter6 { get; set; }

        /// <summary>
        /// UsesLine1 property: Text line that the command uses
        /// </summary>
        public virtual bool UsesLine1 { get; set; }

        /// <summary>
        /// UsesLine2 property: Text line that the command uses
        /// </summary>
        public virtual bool UsesLine2 { get; set; }

        /// <summary>
        /// UsesLine3 property: Text line that the command uses
        /// </summary>
        public virtual bool UsesLine3 { get; set; }

        /// <summary>
        /// UsesLine4 property: Text line that the command uses
        /// </summary>
        public virtual bool UsesLine4 { get; set; }

        /// <summary>
        /// DirectComandTitle property: Name of the Direct Command
        /// </summary>
        public virtual string DirectComandTitle { get; set; }

        /// <summary>
        /// DirCmdSpareTxt1 property: Spare string field 1
        /// </summary>
        public virtual string DirCmdSpareTxt1 { get; set; }

        /// <summary>
        /// DirCmdSpareTxt2 property: Spare string field 2
        /// </summary>
        public virtual string DirCmdSpareTxt2 { get; set; }

        /// <summary>
        /// DirCmdSpareVal1 property: Spare int field 1
        /// </summary>
        public virtual int DirCmdSpareVal1 { get; set; }

        /// <summary>
        /// DirCmdSpareVal2 property: Spare int field 2
        /// </summary>
        public virtual int DirCmdSpareVal2 { get; set; }

        /// <summary>
        /// DirCmdSpareVal3 property: Spare int field 3
        /// </summary>
        public virtual int DirCmdSpareVal3 { get; set; }

        /// <summary>
        /// DirCmdSpareVal4 property: Spare int field 4
        /// </summary>
        public virtual int DirCmdSpareVal4 { get; set; }

        /// <summary>
        /// UniqueKey property: Unique Key property.
        /// </summary>
        public virtual System.Guid UniqueKey { get; set; }

        /// <summary>
        /// PasswordMode property: Password Protected Mode
        /// </summary>
        public virtual int PasswordMode { get; set; }

        /// <summary>
        /// CmdPassword property: Password to be verified if password protected
        /// </summary>
        public virtual string CmdPassword { get; set; }

        /// <summary>
        /// Category property: Flex Category
        /// </summary>
        public virtual string Category { get; set; }
    }
}
