/*
 * Singleton registry of per-sub-host labellers that supply a title and short name for a sub-host.
 * Only the broadcast product family registers one, labelling EffectsLoop as "MADI Port" with short
 * name "MADI". Every other lookup returns null.
 */
using System.Collections.Generic;
using PRIRORA.IONet.Domains;
using Options;
using PRIRORA.UtilsLib;

namespace PRIRORA.ConsoleIO
{
    public sealed class SubHostLabellersRegistry : Singleton<SubHostLabellersRegistry>
    {
        private readonly Dictionary<SubHostID, ILabelsSubHost> labellers_ = new Dictionary<SubHostID, ILabelsSubHost>();

        public SubHostLabellersRegistry()
        {
            if (Options.Options.IsBroadcastFamily)
            {
                LoadConfig(new Config(SubHostID.EffectsLoop, "MADI Port", "MADI"));
            }
        }

        public ILabelsSubHost GetLabeller(SubHostID subHostId)
        {
            PriroraAssert.Assert(labellers_ != null);
            // Null means no labeller is registered for that sub-host.
            return labellers_.TryGetValueOrDefault(subHostId, null);
        }

        private void LoadConfig(ILabelsSubHost labeller)
        {
            // Each sub-host may have at most one labeller. A duplicate trips the assertion, and
            // Add would also throw ArgumentException.
            PriroraAssert.Assert(!labellers_.ContainsKey(labeller.SubHostId));
            labellers_.Add(labeller.SubHostId, labeller);
        }

        /// <summary>
        /// Immutable labeller whose values are fixed at construction.
        /// </summary>
        private class Config : ILabelsSubHost
        {
            private readonly SubHostID subHostId_;
            private readonly string title_;
            private readonly string shortName_;

            public Config(SubHostID subHostId, string title, string shortName)
            {
                subHostId_ = subHostId;
                title_ = title;
                shortName_ = shortName;
            }

            public SubHostID SubHostId
            {
                get { return subHostId_; }
            }

            public string Title
            {
                get { return title_; }
            }

            public string ShortName
            {
                get { return shortName_; }
            }
        }
    }
}
