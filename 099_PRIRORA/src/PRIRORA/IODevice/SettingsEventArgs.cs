/*
 * Mutable event data pairing an untyped settings object with a device index and a settings index.
 * All three start as zero or null and are set through public properties after construction.
 */
using System;

namespace PRIRORA.IODevice
{
    public class SettingsEventArgs : EventArgs
    {
        #region Fields

        private int m_DeviceIndex;
        private object m_Settings;
        private int m_SettingsIndex;

        #endregion

        #region Constructors

        public SettingsEventArgs()
        {
        }

        #endregion

        #region Properties

        public int DeviceIndex
        {
            get { return m_DeviceIndex; }
            set { m_DeviceIndex = value; }
        }

        public object Settings
        {
            get { return m_Settings; }
            set { m_Settings = value; }
        }

        public int SettingsIndex
        {
            get { return m_SettingsIndex; }
            set { m_SettingsIndex = value; }
        }
        #endregion
    }
}
