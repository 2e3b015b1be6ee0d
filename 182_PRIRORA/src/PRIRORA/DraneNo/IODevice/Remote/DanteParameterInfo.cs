using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DraneNo.IODevice.Remote
{
    /// <summary>A parameter of a Dante device or of one of its IOs, as the query service reports it.</summary>
    [DataContract]
    public class DanteParameterInfo
    {
        /// <param name="key">The name of the parameter's mapping key on the I/O network.</param>
        public DanteParameterInfo(string key, string name, bool isEnabled, bool isReadOnly, DisplayAs displayAs)
        {
            Key = key;
            Name = name;
            IsEnabled = isEnabled;
            IsReadOnly = isReadOnly;
            DisplayAs = displayAs;
        }

        [DataMember] public string Key { get; private set; }
        [DataMember] public string Name { get; private set; }
        [DataMember] public bool IsEnabled { get; private set; }
        [DataMember] public bool IsReadOnly { get; private set; }
        [DataMember] public DisplayAs DisplayAs { get; private set; }
    }
}
