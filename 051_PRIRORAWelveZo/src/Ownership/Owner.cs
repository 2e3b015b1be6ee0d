/*
 * Identifies an owner by id, name and level, with a shared None instance for "no owner". The
 * public constructor asserts that id and name are non-null. The private constructor builds None
 * from OwnerId.None and OwnerName.None at level 0. Equality and hashing combine all three values.
 */
using System;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Ownership
{
    [VersionOneFeature]
    public sealed class Owner : IEquatable<Owner>
    {
        /// <summary>
        /// This is also the default level in the public constructor.
        /// </summary>
        public const uint NoLevel = 0;

        private readonly OwnerId m_Id;
        private readonly OwnerName m_Name;
        private readonly uint m_Level;

        public Owner(OwnerId id, OwnerName name, uint level = NoLevel)
        {
            PriroraAssert.Assert(id != null);
            PriroraAssert.Assert(name != null);
            m_Id = id;
            m_Name = name;
            m_Level = level;
        }

        public static readonly Owner None = new Owner();

        private Owner()
        {
            m_Id = OwnerId.None;
            m_Name = OwnerName.None;
            m_Level = 0;
        }

        public OwnerId Id => m_Id;
        public OwnerName Name => m_Name;
        public uint Level => m_Level;

        public bool Equals(Owner other)
        {
            if (other == null)
            {
                return false;
            }

            if (other == this)
            {
                return true;
            }

            return Id.Equals(other.Id) && Name.Equals(other.Name) && Level == other.Level;
        }

        public override bool Equals(object obj) => Equals(obj as Owner);

        public override int GetHashCode() => (Id.GetHashCode() * 397 ^ Name.GetHashCode()) * 397 ^ (int)Level;

        /// <summary>
        /// The check is by value, so any owner built with the same fields as None also prints
        /// "None".
        /// </summary>
        public override string ToString() => Equals(None) ? "None" : $"{Id} {Name} [level {Level}]";
    }
}
