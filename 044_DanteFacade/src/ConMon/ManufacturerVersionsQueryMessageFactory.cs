/*
 * Builds a manufacturer versions query for the named device through AudinateMessage.Build, with
 * the matching message type and a text label.
 */
namespace DanteFacade.ConMon
{
    /// <summary>
    /// Generates manufacturer_versions_query messages.
    /// </summary>
    public class ManufacturerVersionsQueryMessageFactory
    {
        public TxMessage BuildMessage(string deviceName)
        {
            return AudinateMessage.Build(deviceName, AudinateMessage.ManufacturerVersionsQuery, "manufacturer versions query");
        }
    }
}
