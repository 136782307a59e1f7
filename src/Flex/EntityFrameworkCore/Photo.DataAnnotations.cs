using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// vw_Photos database view.
    /// </summary>
    [EntityTypeConfiguration(typeof(PhotoConfiguration))]
    public class Photo
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public Photo()
        {
        }

        /// <summary>
        ///  tbl_Photos.PhotoID.
        /// </summary>
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int PhotoID { get; set; }

        /// <summary>
        ///  tbl_Photos.TenantID.
        /// </summary>
        [Required]
        public int TenantID { get; set; }

        /// <summary>
        ///  tbl_Photos.UserID.
        /// </summary>
        [Required]
        public int UserID { get; set; }

        /// <summary>
        ///  tbl_Photos.PhotoIndex.
        /// </summary>
        [Required]
        public int PhotoIndex { get; set; }

        /// <summary>
        ///  tbl_Photos.PhotoName.
        /// </summary>
        public string? PhotoName { get; set; }

        /// <summary>
        ///  tbl_Photos.Description.
        /// </summary>
        public string? Description { get; set; }

        /// <summary>
        ///  tbl_Photos.Flags.
        /// </summary>
        public int? Flags { get; set; }

        /// <summary>
        ///  tbl_Photos.RightsMask.
        /// </summary>
        public int? RightsMask { get; set; }

        /// <summary>
        ///  tbl_Photos.UniqueKey.
        /// </summary>
        [Required]
        public Guid UniqueKey { get; set; }

        /// <summary>
        /// Person this photo belongs to.
        /// </summary>
        public Personnel? Personnel { get; set; }

    }
}
