using System;

namespace PRIRORA.NetworkTypes.Constants
{
    public static class LicenceConstants
    {
        /// <summary>
        /// The start date of a licence that carries none (the default date); the licence details table
        /// (196) shows no start for it.
        /// </summary>
        public static readonly DateTime LicenceBaseLineDate = default(DateTime);
    }
}
