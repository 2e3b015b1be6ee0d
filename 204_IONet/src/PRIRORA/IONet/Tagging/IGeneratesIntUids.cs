using System;
using System.Collections.Generic;

namespace PRIRORA.IONet.Tagging
{
    /// <summary>Hands out whole-number uids that are not used yet.</summary>
    public interface IGeneratesIntUids
    {
        /// <summary>A uid not in <paramref name="usedUids"/>.</summary>
        int GenerateNext(HashSet<int> usedUids);
    }

    /// <summary>Hands out the uids of the global tags (039's GlobalTagUidFactoryGenericFunction).</summary>
    public interface IGeneratesGlobalTagUids : IGeneratesIntUids
    {
    }

    /// <summary>Hands out positive uids picked at random among those not used yet.</summary>
    public sealed class RandomIntUidGenerator : IGeneratesIntUids
    {
        private static readonly Random Random = new Random();

        public int GenerateNext(HashSet<int> usedUids)
        {
            int uid;
            lock (Random)
            {
                do
                {
                    uid = Random.Next(1, int.MaxValue);
                }
                while (usedUids.Contains(uid));
            }
            return uid;
        }
    }
}
