/*
 * Carries an equaliser graph update as a value event: a list of biquad filter sections, the audio
 * sample rate and an in-circuit flag, marked for both DataContract and protobuf-net serialisation.
 * The nested EQBiquadParams struct holds five coefficients and a frequency for one section, with
 * value equality over all six numbers. The outer class builds its own equality and hash from the
 * struct's. Equals compares the lists element by element in order, and GetHashCode folds each
 * element's hash in with XOR.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Value event args for EG graph event
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class EQGraphValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly List<EQBiquadParams> m_biquads;

        [ProtoMember(2)]
        [DataMember]
        private readonly double m_sampleRate;

        [DataMember]
        [ProtoMember(3)]
        private readonly bool m_inCircuit;
        #region Ctor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="biquads">Biquad parameters</param>
        /// <param name="sampleRate">Sample rate of audio data</param>
        public EQGraphValueEventArgs(List<EQBiquadParams> biquads, double sampleRate, bool inCircuit)
        {
            // The caller's list is stored by reference, not copied, so later changes to it show
            // through Biquads. It must be non-null because Equals, GetHashCode and ToString all
            // dereference it.
            m_biquads = biquads;
            m_sampleRate = sampleRate;
            m_inCircuit = inCircuit;
        }

        /// <summary>
        /// Leaves an empty list, a sample rate of 0 and InCircuit false, so a bare instance still
        /// compares and hashes without null errors.
        /// </summary>
        public EQGraphValueEventArgs()
        {
            m_biquads = new List<EQBiquadParams>();
        }

        #endregion Ctor

        #region Properties
        /// <summary>
        /// List of biquads
        /// </summary>
        public List<EQBiquadParams> Biquads
        {
            get { return m_biquads; }
        }

        /// <summary>
        /// Sample rate
        /// </summary>
        public double SampleRate
        {
            get
            {
                return m_sampleRate;
            }
        }

        /// <summary>
        /// In circuit
        /// </summary>
        public bool InCircuit
        {
            get
            {
                return m_inCircuit;
            }
        }
        #endregion Properties

        public override string ToString()
        {
            return base.ToString() + " "+ m_biquads.ToString();
        }

        public bool Equals(EQGraphValueEventArgs other)
        {
            // Checks null, then identity, then exact runtime type, so a derived instance never
            // equals a base one. SequenceEqual compares biquads pairwise in order using the
            // struct's Equals, so lists [a, b] and [b, a] are unequal. The sample rate uses ==, so
            // a NaN rate makes two distinct instances unequal.
            return !ReferenceEquals(null, other) && (ReferenceEquals(this, other) || other.GetType() == GetType() && m_biquads.SequenceEqual(other.m_biquads) && m_sampleRate == other.m_sampleRate && m_inCircuit == other.m_inCircuit);
        }

        public override bool Equals(object obj)
        {
            // The as cast yields null for null or any other type, and the typed overload rejects
            // that.
            return Equals(obj as EQGraphValueEventArgs);
        }

        public override int GetHashCode()
        {
            // XOR ignores order, so [a, b] and [b, a] hash alike; this stays consistent with
            // Equals because equal objects always give equal hashes.
            var hashCode = m_sampleRate.GetHashCode() ^ m_inCircuit.GetHashCode();
            foreach (var biquadParam in m_biquads)
            {
                hashCode ^= biquadParam.GetHashCode();
            }
            return hashCode;
        }
        
        /// <summary>
        /// Biquad params class
        /// </summary>
        [ProtoContract]
        [DataContract]
        public struct EQBiquadParams : IEquatable<EQBiquadParams>
        {
            [DataMember]
            [ProtoMember(1)]
            private double m_coeffA;

            [ProtoMember(2)]
            [DataMember]
            private double m_coeffB;

            [DataMember]
            [ProtoMember(3)]
            private double m_coeffC;

            [ProtoMember(4)]
            [DataMember]
            private double m_coeffD;

            [DataMember]
            [ProtoMember(5)]
            private double m_coeffE;

            [DataMember]
            [ProtoMember(6)]
            private double m_frequency;

            /// <summary>
            /// Constructor
            /// </summary>
            public EQBiquadParams(double coeffA, double coeffB, double coeffC, double coeffD, double coeffE, double frequency)
            {
                m_coeffA = coeffA;
                m_coeffB = coeffB;
                m_coeffC = coeffC;
                m_coeffD = coeffD;
                m_coeffE = coeffE;
                m_frequency = frequency;
            }

            #region Properties
            /// <summary>
            /// Coeff A
            /// </summary>
            public double CoeffA
            {
                get { return m_coeffA; }
            }
            /// <summary>
            /// Coeff B
            /// </summary>
            public double CoeffB
            {
                get { return m_coeffB; }
            }
            public double CoeffC
            {
                get { return m_coeffC; }
            }
            public double CoeffD
            {
                get { return m_coeffD; }
            }
            public double CoeffE
            {
                get { return m_coeffE; }
            }
            public double Frequency
            {
                get { return m_frequency; }
            }
            #endregion Properties


            public static bool operator ==(EQBiquadParams left, EQBiquadParams right)
            {
                return left.Equals(right);
            }

            public static bool operator !=(EQBiquadParams left, EQBiquadParams right)
            {
                return !(left == right);
            }

            /// <summary>
            /// Exact == on every double, so a NaN in any field makes the pair unequal, even against
            /// itself.
            /// </summary>
            public bool Equals(EQBiquadParams other) => m_coeffA == other.m_coeffA && m_coeffB == other.m_coeffB && m_coeffC == other.m_coeffC && m_coeffD == other.m_coeffD && m_coeffE == other.m_coeffE && m_frequency == other.m_frequency;

            public override bool Equals(object obj)
            {
                // A boxed struct is never null, so this only catches a null obj; the pattern match
                // then rejects every other type.
                if (ReferenceEquals(null, obj)) return false;
                return obj is EQBiquadParams biquadParams && Equals(biquadParams);
            }

            /// <summary>
            /// A plain XOR of six hashes: swapping two coefficient values leaves the hash
            /// unchanged, though Equals still tells them apart.
            /// </summary>
            public override int GetHashCode() => m_coeffA.GetHashCode() ^ m_coeffB.GetHashCode() ^ m_coeffC.GetHashCode() ^ m_coeffD.GetHashCode() ^ m_coeffE.GetHashCode() ^ m_frequency.GetHashCode();
        }
    }
}
