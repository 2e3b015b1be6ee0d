namespace DanteFacade.ConMon
{
    /// <summary>
    /// Generates manufacturer_versions_query messages.
    /// </summary>
    public class ManufacturerVersionsQueryMessageFactory
    {
    }
}
