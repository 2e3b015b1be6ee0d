using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Class used to transport thread data up and down the chains
    /// </summary>
    [ProtoContract]
    public class ThreadData : ICloneable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ThreadData()
        {
        }

        /// <summary>
        /// Compute time
        /// </summary>
        [ProtoMember(1)]
        public float ComputesAverageTime { get; set; }

        /// <summary>
        /// Max time
        /// </summary>
        [ProtoMember(2)]
        public float ComputesMaxTime { get; set; }

        /// <summary>
        /// Total time
        /// </summary>
        [ProtoMember(3)]
        public float AllAverageTime { get; set; }

        /// <summary>
        /// Max time
        /// </summary>
        [ProtoMember(4)]
        public float AllMaxTime { get; set; }

        protected bool Equals(ThreadData other)
        {
            // float.Equals treats NaN as equal to NaN, unlike ==, so a value with NaN times still
            // equals itself and hashes consistently.
            return ComputesAverageTime.Equals(other.ComputesAverageTime) && ComputesMaxTime.Equals(other.ComputesMaxTime) && AllAverageTime.Equals(other.AllAverageTime) && AllMaxTime.Equals(other.AllMaxTime);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ThreadData)obj);
        }

        public object Clone()
        {
            // All members are value types, so a memberwise copy is a full deep copy.
            return new ThreadData { ComputesAverageTime = ComputesAverageTime, ComputesMaxTime = ComputesMaxTime, AllAverageTime = AllAverageTime, AllMaxTime = AllMaxTime };
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = ComputesAverageTime.GetHashCode();
                hashCode = (hashCode * 397) ^ ComputesMaxTime.GetHashCode();
                hashCode = (hashCode * 397) ^ AllAverageTime.GetHashCode();
                hashCode = (hashCode * 397) ^ AllMaxTime.GetHashCode();
                return hashCode;
            }
        }
    }

    /// <summary>
    /// Class used to transport function (algorithm) data up and down the chains
    /// </summary>
    [ProtoContract]
    public class FuncData : ICloneable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FuncData()
        {
        }

        /// <summary>
        /// Function type
        /// </summary>
        [ProtoMember(1)]
        public uint Func { get; set; }

        /// <summary>
        /// Function type int value
        /// </summary>
        [ProtoMember(2)]
        public int FuncType { get; set; }

        /// <summary>
        /// Number
        /// </summary>
        [ProtoMember(3)]
        public uint Num { get; set; }
        /// <summary>
        /// Size
        /// </summary>
        [ProtoMember(4)]
        public uint Size { get; set; }
        /// <summary>
        /// Thread index
        /// </summary>
        [ProtoMember(5)]
        public uint Thread { get; set; }
        /// <summary>
        /// Item
        /// </summary>
        [ProtoMember(6)]
        public uint Item { get; set; }

        /// <summary>
        /// Average time
        /// </summary>
        [ProtoMember(7)]
        public float AverageTime { get; set; }

        /// <summary>
        /// Max time
        /// </summary>
        [ProtoMember(8)]
        public float MaxTime { get; set; }

        /// <summary>
        /// Load time
        /// </summary>
        [ProtoMember(9)]
        public float Load { get; set; }

        protected bool Equals(FuncData other)
        {
            // Every field takes part, including the timing floats, so two snapshots of the same
            // function taken at different times are unequal.
            return Func == other.Func && FuncType == other.FuncType && Num == other.Num && Size == other.Size && Thread == other.Thread && Item == other.Item && AverageTime.Equals(other.AverageTime) && MaxTime.Equals(other.MaxTime) && Load.Equals(other.Load);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((FuncData)obj);
        }

        public object Clone()
        {
            return new FuncData { Func = Func, FuncType = FuncType, Num = Num, Size = Size, Thread = Thread, Item = Item, AverageTime = AverageTime, MaxTime = MaxTime, Load = Load };
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The uint casts reinterpret the bits; values above int.MaxValue become negative
                // but still hash deterministically.
                var hashCode = (int)Func;
                hashCode = (hashCode * 397) ^ FuncType;
                hashCode = (hashCode * 397) ^ (int)Num;
                hashCode = (hashCode * 397) ^ (int)Size;
                hashCode = (hashCode * 397) ^ (int)Thread;
                hashCode = (hashCode * 397) ^ (int)Item;
                hashCode = (hashCode * 397) ^ AverageTime.GetHashCode();
                hashCode = (hashCode * 397) ^ MaxTime.GetHashCode();
                hashCode = (hashCode * 397) ^ Load.GetHashCode();
                return hashCode;
            }
        }
    }

    /// <summary>
    /// Class used to transport compute (processing) data up and down the chains
    /// </summary>
    [ProtoContract]
    public class ComputeData : ICloneable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ComputeData()
        {
        }

        /// <summary>
        /// Compute index
        /// </summary>
        [ProtoMember(1)]
        public uint Compute { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        [ProtoMember(2)]
        public string ComputeName { get; set; }

        /// <summary>
        /// Compute type
        /// </summary>
        [ProtoMember(3)]
        public uint ComputeType { get; set; }

        /// <summary>
        /// List of functions (algorithms) contained this compute
        /// </summary>
        [ProtoMember(4)]
        public List<FuncData> Funcs { get; set; }

        protected bool Equals(ComputeData other)
        {
            // Equals on the lists compares references, not contents, so two ComputeData instances
            // with separately built but identical function lists are unequal.
            return Equals(Funcs, other.Funcs) && Compute == other.Compute && string.Equals(ComputeName, other.ComputeName, StringComparison.Ordinal) && ComputeType == other.ComputeType;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ComputeData)obj);
        }

        public object Clone()
        {
            // Funcs may be null; the default constructor leaves it null, unlike LoadData,
            // which creates its lists. A null list stays null in the copy.
            // Each FuncData is cloned, so the copy shares no mutable state with the source.
            var cloneFuncs = Funcs?.ConvertAll(item => (FuncData)item.Clone());

            return new ComputeData { Compute = Compute, ComputeName = ComputeName, ComputeType = ComputeType, Funcs = cloneFuncs };
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the list's reference hash, which matches the reference comparison in
                // Equals.
                var hashCode = Funcs != null ? Funcs.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (int)Compute;
                hashCode = (hashCode * 397) ^ (ComputeName != null ? ComputeName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int)ComputeType;
                return hashCode;
            }
        }
    }

    /// <summary>
    /// Class for load data used to transport load data up and down the chain
    /// </summary>
    [ProtoContract]
    public class LoadData : ICloneable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public LoadData()
        {
            // Lists start empty so Clone and GetComputeData work on a fresh instance.
            Threads = new List<ThreadData>();
            Computes = new List<ComputeData>();
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (int)DmaErrors;
                hashCode = (hashCode * 397) ^ (int)TotalDmaErrors;
                // SampleCount is a ulong; its own GetHashCode folds in the high 32 bits, which a
                // plain int cast would drop.
                hashCode = (hashCode * 397) ^ SampleCount.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)RebalanceCount;
                // The list hashes are reference-based, consistent with the reference comparison of
                // the lists in Equals.
                hashCode = (hashCode * 397) ^ (Threads != null ? Threads.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Computes != null ? Computes.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Dma errors since last callback
        /// </summary>
        [ProtoMember(1)]
        public uint DmaErrors { get; set; }

        /// <summary>
        /// Total dma errors
        /// </summary>
        [ProtoMember(2)]
        public uint TotalDmaErrors { get; set; }

        /// <summary>
        /// Sample count in time
        /// </summary>
        [ProtoMember(3)]
        public ulong SampleCount { get; set; }

        /// <summary>
        /// Rebalance count
        /// </summary>
        [ProtoMember(4)]
        public uint RebalanceCount { get; set; }

        /// <summary>
        /// List of thread data
        /// </summary>
        [ProtoMember(5)]
        public List<ThreadData> Threads { get; set; }

        /// <summary>
        /// List of compute data
        /// </summary>
        [ProtoMember(6)]
        public List<ComputeData> Computes { get; set; }

        public ComputeData GetComputeData(string name)
        {
            // Returns null when no compute matches, and the first one when several share a name.
            // Matching is case-sensitive.
            return Computes.FirstOrDefault(c => string.Equals(c.ComputeName, name, StringComparison.Ordinal));
        }

        protected bool Equals(LoadData other)
        {
            // Threads and Computes are compared by reference, so a clone never equals its source
            // unless both lists are null.
            return DmaErrors == other.DmaErrors && TotalDmaErrors == other.TotalDmaErrors && SampleCount == other.SampleCount && RebalanceCount == other.RebalanceCount && Equals(Threads, other.Threads) && Equals(Computes, other.Computes);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((LoadData)obj);
        }

        public object Clone()
        {
            // Throws if either list was set to null after construction.
            var cloneThreads = new List<ThreadData>(Threads.Count);
            var cloneComputes = new List<ComputeData>(Computes.Count);

            // Each element is cloned through its own Clone, so the result is a full deep copy.
            Threads.ForEach(item => cloneThreads.Add((ThreadData)item.Clone()));
            Computes.ForEach(item => cloneComputes.Add((ComputeData)item.Clone()));

            return new LoadData { DmaErrors = DmaErrors, TotalDmaErrors = TotalDmaErrors, SampleCount = SampleCount, RebalanceCount = RebalanceCount, Threads = cloneThreads, Computes = cloneComputes };
        }
    }
}
