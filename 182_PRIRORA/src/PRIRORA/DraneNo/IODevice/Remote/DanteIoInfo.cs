using System.Runtime.Serialization;

namespace PRIRORA.DraneNo.IODevice.Remote
{
    /// <summary>An IO collection of a Dante device, as the query service reports it: its name and channel counts.</summary>
    [DataContract]
    public class DanteIoInfo
    {
        public DanteIoInfo(string name, int inputCount, int outputCount)
        {
            Name = name;
            InputCount = inputCount;
            OutputCount = outputCount;
        }

        [DataMember] public string Name { get; private set; }
        [DataMember] public int InputCount { get; private set; }
        [DataMember] public int OutputCount { get; private set; }
    }
}
