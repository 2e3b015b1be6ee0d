using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.GpiIO;
using PRIRORA.MidiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;
using PRIRORA.TalbeVik.TimecodeLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.IOActionManagement
{
    /// <summary>
    /// This class is solely used by the <see cref="IOActionManager"/> class.
    /// The class holds an instance of <see cref="ActionHost{TInputAction,TInputActionSettings}"/> tied to a certain index.
    /// </summary>
    /// <typeparam name="THost">The type of the action host.</typeparam>
    /// <typeparam name="TIndex">The type of the index.</typeparam>
    internal sealed class IndexedActionHost<THost, TIndex>
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="IndexedActionHost{THost,TIndex}"/> class with the given parameters.
        /// </summary>
        /// <param name="actionHost">An instance of type <see cref="ActionHost{TInputAction,TInputActionSettings}"/>.</param>
        /// <param name="index">The index.</param>
        public IndexedActionHost(THost actionHost, TIndex index)
        {
            this.actionHost = actionHost;
            this.index = index;
        }

        /// <summary>
        /// Gets the action host.
        /// </summary>
        /// <value>The action host.</value>
        public THost actionHost { get; }

        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>The index.</value>
        public TIndex index { get; }

        /// <summary>
        /// Determines whether the given object holds the same action host and index.
        /// </summary>
        /// <param name="value">The object to compare with.</param>
        /// <returns><c>true</c> if both values are equal; otherwise, <c>false</c>.</returns>
        public override bool Equals(object value)
        {
            // A null or differently typed object fails the cast and compares unequal rather than
            // throwing.
            var other = value as IndexedActionHost<THost, TIndex>;
            return other != null
                   && EqualityComparer<THost>.Default.Equals(actionHost, other.actionHost)
                   && EqualityComparer<TIndex>.Default.Equals(index, other.index);
        }

        /// <summary>
        /// Returns a hash code built from the action host and the index.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // Unchecked lets the multiply-and-add wrap on overflow instead of throwing, which is
            // expected for hash mixing.
            unchecked
            {
                // Combines both members with a fixed seed and multiplier so that two instances
                // equal under Equals always give the same hash; null members hash through the
                // default comparer.
                return (-146302206 * -1521134295 + EqualityComparer<THost>.Default.GetHashCode(actionHost)) * -1521134295
                       + EqualityComparer<TIndex>.Default.GetHashCode(index);
            }
        }

        /// <summary>
        /// Returns a string describing the action host and the index.
        /// </summary>
        /// <returns>The description.</returns>
        public override string ToString()
        {
            // The null-conditional calls let a null host or index print as an empty slot instead
            // of throwing.
            return string.Format((IFormatProvider)null, "{{ actionHost = {0}, index = {1} }}",
                actionHost?.ToString(), index?.ToString());
        }
    }

}
