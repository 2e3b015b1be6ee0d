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

        /// <summary>
        /// A function with its regular and index as the main screen's function panel groups (026) name them: the
        /// position (xPos, yPos).
        /// </summary>
        public NetworkFunctionId(string name, AssignerRegularity regularity, int? xPos, int? yPos, AssignerFunctionLocation location = AssignerFunctionLocation.Default)
            : this(name, regularity, xPos ?? 0, yPos ?? 0, location)
        {
        }

        /// <summary>
        /// A function at a location, as the main screen's monitor groups (026) name it (assignerFunctionLocation), or at
        /// the default location (026's selection groups).
        /// </summary>
        public NetworkFunctionId(FunctionId functionId, AssignerFunctionLocation? assignerFunctionLocation = null)
            : this(functionId, assignerFunctionLocation ?? AssignerFunctionLocation.Default)
        {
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
