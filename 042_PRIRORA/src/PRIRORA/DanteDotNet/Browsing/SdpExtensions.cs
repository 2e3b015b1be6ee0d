/*
 * Reads the connection address of the second media in an SDP, returning IPAddress.None unless
 * there are exactly two medias; one or three medias both give None.
 */
using System.Net;
using DanteFacade.Browsing;

namespace PRIRORA.DanteDotNet.Browsing
{
    public static class SdpExtensions
    {
        public static IPAddress GetSecondaryConnectionAddress(this Sdp sdp)
        {
            if (sdp.Medias.Count != 2)
            {
                return IPAddress.None;
            }

            return sdp.Medias[1].ConnectionAddress;
        }
    }
}
