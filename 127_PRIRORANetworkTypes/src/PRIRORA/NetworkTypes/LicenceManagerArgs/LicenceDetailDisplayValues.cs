using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.LicenceManagerArgs
{
    /// <summary>One licence held by the console, as the licence details table shows it (196).</summary>
    [DataContract]
    public class LicenceDetailDisplayValues
    {
        [DataMember] public string Key { get; set; }
        [DataMember] public string Feature { get; set; }
        [DataMember] public DateTime StartDate { get; set; }
        [DataMember] public DateTime ExpiryDate { get; set; }
        [DataMember] public bool Valid { get; set; }
        [DataMember] public bool Expired { get; set; }
        [DataMember] public bool IsPerpetualLicence { get; set; }
    }
}
