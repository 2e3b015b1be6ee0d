/*
 * Holds a mutable set of scope values: regularity, a regular count, an index and a name prefix.
 * Both the copy constructor and Clone copy all four. Extend builds a child scope with a longer
 * prefix. Dispose does nothing.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public class AssignerScope : ICloneable, IDisposable
    {
        private AssignerRegularity _regularity;
        private int _regular;
        private int _index;
        private string _namePrefix;

        public AssignerScope()
        {
        }

        /// <summary>
        /// This reads from other directly, so a null argument throws.
        /// </summary>
        public AssignerScope(AssignerScope other)
        {
            Regularity = other.Regularity;
            Regular = other.Regular;
            Index = other.Index;
            NamePrefix = other.NamePrefix;
        }

        public AssignerRegularity Regularity
        {
            get => _regularity;
            set => _regularity = value;
        }

        public int Regular
        {
            get => _regular;
            set => _regular = value;
        }

        public int Index
        {
            get => _index;
            set => _index = value;
        }

        public string NamePrefix
        {
            get => _namePrefix;
            set => _namePrefix = value;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Returns a new scope and leaves this one unchanged. A prefix of "A." extended with "B"
        /// gives "A.B", and a null prefix gives just "B".
        /// </summary>
        public AssignerScope Extend(string addedNamePrefix)
        {
            var namePrefix = NamePrefix;
            return new AssignerScope
                   {
                       Regularity = Regularity,
                       Regular = Regular,
                       Index = Index,
                       NamePrefix = namePrefix != null ? namePrefix + addedNamePrefix : addedNamePrefix
                   };
        }

        /// <summary>
        /// Implemented explicitly, so it is only reachable through IDisposable, for example in a
        /// using block.
        /// </summary>
        void IDisposable.Dispose()
        {
        }
    }
}
