using PRIRORA.DanteDotNet.ConMon;

namespace DraneNo.IODevice
{
    /// <summary>
    /// Attaches a ConMon client.
    /// </summary>
    internal interface IConsumesConMonClient
    {
        /// <summary>
        /// Takes the ConMon client the implementer is to use.
        /// </summary>
        void ViewMemory(Client client);
    }
}
