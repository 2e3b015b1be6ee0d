/*
 * Declares an interface that adds to IHostsSerialConnection a read-only RegistryStackPaneEditor, a
 * settable connection address and port, and a read-only debug string.
 */
using PRIRORA.DraneNo.IODevice;


namespace DraneNo.IODevice
{
    internal interface NodeTreePaneEditor: IHostsSerialConnection
    {
        RegistryStackPaneEditor RemoveBuilderAndSplitFunction
        {
            get;
        }

        string ConnectionAddress
        {
            get; set;
        }

        int ConnectionPort
        {
            get; set;
        }

        string ConnectionAllowedDebugString
        {
            get;
        }
    }
}
