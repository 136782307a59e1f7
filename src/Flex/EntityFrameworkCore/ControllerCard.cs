/*
 * Links one controller, named by Site and Controller, to one card format by CardFormatID, and
 * holds references to both objects. Its UniqueKey is an int, not a Guid.
 */
namespace Flex.EntityFrameworkCore
{
    public class ControllerCard
    {
        public ControllerCard()
        {

        }

        public virtual int UniqueKey { get; set; }
        public virtual int Site { get; set; }
        public virtual int Controller { get; set; }
        public virtual int CardFormatID { get; set; }
        public virtual Controller ControllerRecord { get; set; }
        public virtual CardFormat CardFormat { get; set; }
    }
}
