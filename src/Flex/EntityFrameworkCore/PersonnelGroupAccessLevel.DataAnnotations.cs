using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// vw_PersonnelGroupAccessLevels database view.
    /// </summary>
    [EntityTypeConfiguration(typeof(PersonnelGroupAccessLevelConfiguration))]
    public class PersonnelGroupAccessLevel
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public PersonnelGroupAccessLevel()
        {
        }

        /// <summary>
        ///  tbl_PersonnelGropusAccessLevels.GroupID.
        /// </summary>
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int GroupID { get; set; }

        /// <summary>
        ///  tbl_PersonnelGropusAccessLevels.KeyCardID.
        /// </summary>
        [Required]
        public int KeyCardID { get; set; }

        /// <summary>
        ///  tbl_PersonnelGropusAccessLevels.LastDownload.
        /// </summary>
        public DateTime? LastDownload { get; set; }

        /// <summary>
        ///  tbl_PersonnelGropusAccessLevels.DateAdded.
        /// </summary>
        [Required]
        public DateTime DateAdded { get; set; }

        /// <summary>
        /// Keycard this group access level belongs to.
        /// </summary>
        public Keycard? Keycard { get; set; }

    }
}
