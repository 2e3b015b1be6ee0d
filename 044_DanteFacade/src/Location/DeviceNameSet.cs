using System;

namespace DanteFacade.Location
{
    /// <summary>
    /// The names a routing device goes by: the provisional name it was opened with, and the name
    /// the device reports once open.
    /// </summary>
    public class DeviceNameSet
    {
        private IntPtr m_dapiResourceId;
        private string m_provisionalName;
        private string m_name;

        public DeviceNameSet(IntPtr dapiResourceId, string provisionalName)
        {
            m_dapiResourceId = dapiResourceId;
            m_provisionalName = provisionalName;
            m_name = provisionalName;
            Refresh();
        }

        public string ProvisionalName
        {
            get { return m_provisionalName; }
        }

        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// The name the device itself reports; the provisional name until it has reported one.
        /// </summary>
        public string ActualName
        {
            get { return m_name; }
        }

        public bool HasProvisionalName
        {
            get { return !string.IsNullOrEmpty(m_provisionalName); }
        }

        public override string ToString()
        {
            return m_name ?? m_provisionalName;
        }

        public string ToFullString()
        {
            return string.Format("provisional: \"{0}\", reported: \"{1}\"", m_provisionalName, m_name);
        }

        /// <summary>
        /// Re-reads the reported name; after Invalidate the last name is kept.
        /// </summary>
        public unsafe void Refresh()
        {
            dr_device* device = (dr_device*)m_dapiResourceId.ToPointer();
            if (device == null)
            {
                return;
            }
            sbyte* name = Module1.dr_device_get_name(device);
            if (name != null)
            {
                m_name = new string(name);
            }
        }

        public void Invalidate()
        {
            m_dapiResourceId = IntPtr.Zero;
        }
    }
}
