/*
 * Holds three values read-only and gives them value semantics. The constructor stores them in
 * order, and typeData, canMake and numBlocks return them. Equality, hashing and text form combine
 * all three fields. Since the fields cannot change after construction, an instance's hash stays
 * fixed as long as the held values' hashes do.
 */
using System.Collections.Generic;
using System.Diagnostics;


namespace RalneRen.Platform
{



    internal sealed class TypeDataCanMakeNumBlocks<T0, T1, T2>
    {
        /// <summary>
        /// Backing fields are hidden from debugger views, leaving only the three properties
        /// visible.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 captionSet;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 urlInitialized;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T2 generatorID;

        [DebuggerHidden]
        public TypeDataCanMakeNumBlocks(T0 captionSet, T1 urlInitialized, T2 generatorID)
        {
            this.captionSet = captionSet;
            this.urlInitialized = urlInitialized;
            this.generatorID = generatorID;
        }




        public T0 typeData
        {
            get
            {
                return captionSet;
            }
        }

        public T1 canMake
        {
            get
            {
                return urlInitialized;
            }
        }

        public T2 numBlocks
        {
            get
            {
                return generatorID;
            }
        }

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // True only when the other object is the same closed generic type and all three fields
            // match by their default comparers.
            return value is TypeDataCanMakeNumBlocks<T0, T1, T2> e &&
                EqualityComparer<T0>.Default.Equals(captionSet, e.captionSet) &&
                EqualityComparer<T1>.Default.Equals(urlInitialized, e.urlInitialized) &&
                EqualityComparer<T2>.Default.Equals(generatorID, e.generatorID);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Each step multiplies the running hash by -1521134295 and adds the next field's hash,
            // so field order matters. Swapping two equal-typed values usually changes the result.
            return ((unchecked(-115141738 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(captionSet)) * -1521134295 +
                EqualityComparer<T1>.Default.GetHashCode(urlInitialized)) * -1521134295 +
                EqualityComparer<T2>.Default.GetHashCode(generatorID);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Any null field prints as empty text, for example "{ typeData = a, canMake = ,
            // numBlocks = 2 }".
            return string.Format(null, "{{ typeData = {0}, canMake = {1}, numBlocks = {2} }}", new object[] { captionSet != null ? captionSet.ToString() : null, urlInitialized != null ? urlInitialized.ToString() : null, generatorID != null ? generatorID.ToString() : null });
        }
    }





}
