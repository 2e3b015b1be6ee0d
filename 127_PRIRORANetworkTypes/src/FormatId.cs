/*
 * Immutable pair of a format name and a component count, compared by value so it can be used as a
 * key or matched against formats received over the wire. NoFormatId, with an empty name and zero
 * components, is the shared "no format" value. The fields are readonly and the parameterless
 * constructor is private, so only the serializers fill them after construction.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using System.Globalization;

namespace PRIRORA.NetworkTypes {
    /// <summary>
    /// Contains information about the format of typed data.
    /// Generally one component is a mono data file; 
    /// two components are each of two channel data
    /// </summary>
    [DataContract, ProtoContract]
    public class FormatId : ICloneable {
        //statics
        public static readonly FormatId NoFormatId = new FormatId("", 0);

        // ctors
        private FormatId(){}

        public FormatId(string name, int numComponents)
        {
            m_name = name;
            m_numComponents = numComponents;
        }

        // props
        [DataMember, ProtoMember(1)]
        private readonly string m_name;
        public string Name{ get{ return m_name; }}

        [DataMember, ProtoMember(2)]
        private readonly int m_numComponents;
        public int NumComponents{ get{ return m_numComponents; }}
    

        // public methods
        public bool Equals(FormatId other){

            if( other == null )
                return false;

            // With no == overload this is a reference check, used as a shortcut before comparing
            // fields.
            if( other == this )
                return true;

            if( other.GetType() != GetType() )
                return false;

            return m_name.Equals(other.m_name, StringComparison.Ordinal) && m_numComponents == other.m_numComponents;
        }


        // overrides
        public override bool Equals(object obj){
            return Equals(obj as FormatId);
        }

        public override int GetHashCode() {
            // XOR of the name hash and the count keeps equal instances on equal hashes; a null
            // name makes both this method and Equals throw.
            return m_name.GetHashCode() ^ m_numComponents;
        }

        public object Clone(){
            return MemberwiseClone();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // For example, the name "A" with 2 components prints as "A (2)".
            sb.Append(Name).Append(" (").Append(NumComponents.ToString(CultureInfo.InvariantCulture)).Append(")");
            return sb.ToString();
        }
    }
}
