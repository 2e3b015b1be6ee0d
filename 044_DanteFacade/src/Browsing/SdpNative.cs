using System;

namespace DanteFacade.Browsing
{
    public partial class Sdp
    {
        private unsafe dante_sdp_descriptor* GetDanteSdpDescriptor()
        {
            return (dante_sdp_descriptor*)m_dapiResourceId.ToPointer();
        }

        /// <summary>
        /// A session with a known GUID keeps its Sdp, valid or invalidated, under the new handle;
        /// an unknown one is built. built is true only for a new Sdp.
        /// </summary>
        internal static unsafe Sdp RevalidateOrBuild(IntPtr dapiResourceId, ref bool built)
        {
            built = false;
            string guid = GetGuid((dante_sdp_descriptor*)dapiResourceId.ToPointer());
            Sdp sdp = Get(guid);
            if (sdp == null)
            {
                lock (InvalidatedInstances)
                {
                    sdp = InvalidatedInstances.Find(s => s.m_guid.Equals(guid));
                    if (sdp != null)
                    {
                        InvalidatedInstances.Remove(sdp);
                    }
                }
            }
            if (sdp != null)
            {
                sdp.ReplaceDapiResourceId(dapiResourceId);
                return sdp;
            }
            built = true;
            return new Sdp(dapiResourceId);
        }
    }
}
