/*
 * Event data carrying a single client data type, which ClientScopeButtonsViewModel sets when it
 * announces the current client scope to its listeners.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig.OfflineConfig
{
    public class ClientDataTypeEventArgs : EventArgs
    {
        private ClientDataType _dataType;

        public ClientDataTypeEventArgs()
        {
        }

        public ClientDataType DataType
        {
            get
            {
                return _dataType;
            }
            set
            {
                _dataType = value;
            }
        }
    }
}
