using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// vw_PersonnelAccessLevels database view.
    /// </summary>
    [EntityTypeConfiguration(typeof(PersonnelAccessLevelConfiguration))]
    public class PersonnelAccessLevel
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public PersonnelAccessLevel()
        {
        }

        /// <summary>
        ///  tbl_PersonnelAccessLevels.ID.
        /// </summary>
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        /// <summary>
        ///  tbl_PersonnelAccessLevels.KeycardID.
        /// </summary>
        [Required]
        public int KeycardID { get; set; }

        /// <summary>
        ///  tbl_PersonnelAccessLevels.Site.
        /// </summary>
        [Required]
        public int Site { get; set; }

        /// <summary>
        ///  tbl_PersonnelAccessLevels.SSP.
        /// </summary>
        [Required]
        public int SSP { get; set; }

        /// <summary>
        ///  tbl_PersonnelAccessLevels.AccessLevel.
        /// </summary>
        [Required]
        public int AccessLevel { get; set; }

        /// <summary>
        ///  tbl_PersonnelAccessLevels.TenantID.
        /// </summary>
        [Required]
        public int TenantID { get; set; }

        /// <summary>
        ///  tbl_PersonnelAccessLevels.PrecisionAccess.
        /// </summary>
        [Required]
        public bool PrecisionAccess { get; set; }

        /// <summary>
        ///  tbl_PersonnelAccessLevels.TempUpgrade.
        /// </summary>
        public bool? TempUpgrade { get; set; }

        /// <summary>
        ///  tbl_PersonnelAccessLevels.UpgDate.
        /// </summary>
        public DateTime? UpgDate { get; set; }

        /// <summary>
        ///  tbl_PersonnelAccessLevels.UpgDuration.
        /// </summary>
        public int? UpgDuration { get; set; }

        /// <summary>
        ///  tbl_PersonnelAccessLevels.UniqueKey.
        /// </summary>
        [Required]
        public Guid UniqueKey { get; set; }

        /// <summary>
        /// Keycard this access level belongs to.
        /// </summary>
        public Keycard? Keycard { get; set; }

    }
}
