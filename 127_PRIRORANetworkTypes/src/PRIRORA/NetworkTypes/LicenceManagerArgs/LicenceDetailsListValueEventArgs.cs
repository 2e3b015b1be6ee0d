using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.LicenceManagerArgs
{
    /// <summary>
    /// The licences the console holds and the console's id (the "DisplayLicenceDetails" function, 196's
    /// LicenceDetailsListDisplayViewModel).
    /// </summary>
    [DataContract]
    public class LicenceDetailsListValueEventArgs : ValueEventArgs
    {
        public LicenceDetailsListValueEventArgs(string consoleId, IEnumerable<LicenceDetailDisplayValues> licenceDetailList)
        {
            ConsoleId = consoleId;
            LicenceDetailList = new List<LicenceDetailDisplayValues>(licenceDetailList);
        }

        [DataMember] public string ConsoleId { get; private set; }
        [DataMember] public List<LicenceDetailDisplayValues> LicenceDetailList { get; private set; }
    }
}
