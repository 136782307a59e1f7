using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// vw_PersonnelCustomFields database view.
    /// </summary>
    [EntityTypeConfiguration(typeof(PersonnelCustomFieldConfiguration))]
    public class PersonnelCustomField
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public PersonnelCustomField()
        {
        }

        /// <summary>
        /// tbl_PersonnelCustomFields.UniqueID.
        /// </summary>
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int UniqueID { get; set; }

        /// <summary>
        /// tbl_PersonnelCustomFields.UserID.
        /// </summary>
        [Required]
        public int UserID { get; set; }

        /// <summary>
        /// tbl_PersonnelCustomFields.Decal.
        /// </summary>
        public string? Decal { get; set; }

        /// <summary>
        /// tbl_PersonnelCustomFields.Make.
        /// </summary>
        public string? Make { get; set; }

        /// <summary>
        /// tbl_PersonnelCustomFields.Model.
        /// </summary>
        public string? Model { get; set; }

        /// <summary>
        /// tbl_PersonnelCustomFields.Year.
        /// </summary>
        public string? Year { get; set; }

        /// <summary>
        /// tbl_PersonnelCustomFields.Plate.
        /// </summary>
        public string? Plate { get; set; }

    }
}
