/*
 * Records one download entry for a keycard from a SrcSystem, with a required CreateDate, a
 * nullable ProcessedDate, an optional Operation code and a Processed int. It links to a Group and
 * a Keycard; GroupId and Processed both start at 0.
 */
using System;
namespace Flex.EntityFrameworkCore
{
    public class ExternalSystemDownload
    {
        public virtual int UniqueKey { get; set; }
        public virtual int SrcSystem { get; set; }
        public virtual int KeycardId { get; set; }
        public virtual DateTime CreateDate { get; set; }
        public virtual DateTime? ProcessedDate { get; set; }
        public virtual int? Operation { get; set; }
        public virtual int GroupId { get; set; }
        public virtual int Processed { get; set; }
        public virtual Group? Group { get; set; }
        public virtual Keycard? Keycard { get; set; }

        public ExternalSystemDownload()
        {
            GroupId = 0;
            Processed = 0;
        }
    }
}
