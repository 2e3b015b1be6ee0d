/*
 * Holds one ushort constant, 414, read through the type name.
 */
namespace USBTiles.Broadcast
{
    internal class PcitureSerializerAssistantService
    {
        public const ushort captionSet = 414;


        public PcitureSerializerAssistantService()
        {
        }
    }
}
