using System.Collections.Concurrent;
using System.Runtime.Serialization;
using System.Threading;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>Names one assigner function and the location the function is looked up at.</summary>
    [DataContract, ProtoContract]
    public class NetworkFunctionId : FunctionId
    {
        private static readonly ConcurrentDictionary<NetworkFunctionId, NetworkFunctionId> s_cache = new ConcurrentDictionary<NetworkFunctionId, NetworkFunctionId>();
        private static int s_internCalls;

        public NetworkFunctionId() { }

        public NetworkFunctionId(string name, AssignerRegularity regularity = AssignerRegularity.Global, int regular = 0, int index = 0, AssignerFunctionLocation location = AssignerFunctionLocation.Default)
            : base(name, regularity, regular, index)
        {
            Location = location;
        }

        public NetworkFunctionId(FunctionId functionId, AssignerFunctionLocation location)
            : base(functionId)
        {
            Location = location;
        }

        [DataMember, ProtoMember(1)] public AssignerFunctionLocation Location { get; private set; }

        /// <summary>
        /// The one shared instance equal to this id: the first one interned is kept and handed out
        /// for every equal id after it, so long-lived groups hold one copy each.
        /// </summary>
        public static NetworkFunctionId Intern(NetworkFunctionId functionId)
        {
            Interlocked.Increment(ref s_internCalls);
            return s_cache.GetOrAdd(functionId, functionId);
        }

        /// <summary>Prints how many ids are interned and how many Intern calls found one already there.</summary>
        public static void ShowCacheStats()
        {
            var calls = s_internCalls;
            var count = s_cache.Count;
            System.Console.WriteLine("NetworkFunctionId cache: {0} ids interned, {1} Intern calls, {2} hits.", count, calls, calls - count);
        }

        public bool Equals(NetworkFunctionId other)
        {
            return base.Equals(other) && other.GetType() == GetType() && Location == other.Location;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as NetworkFunctionId);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ Location.GetHashCode();
        }

        public override string ToString()
        {
            return base.ToString() + " " + Location;
        }
    }
}
