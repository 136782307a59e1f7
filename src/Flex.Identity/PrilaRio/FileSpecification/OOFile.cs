namespace PrilaRio.FileSpecification
{
    /// <summary>
    /// The signed data file under the name the sign-in server uses for it.
    /// </summary>
    public class OOFile : Flex.FileSpecification.OOFile
    {
    }
}
