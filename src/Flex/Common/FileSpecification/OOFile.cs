namespace Flex.Common.FileSpecification
{
    /// <summary>
    /// The signed data file under the name the licence code uses for it.
    /// </summary>
    public class OOFile : Flex.FileSpecification.OOFile
    {
        public OOFile()
        {
        }

        public OOFile(string path) : base(path)
        {
        }
    }
}
