/*
 * Event payload wrapping a single FormatId, with equality, hashing and text all delegated to that
 * value. An instance made with the parameterless constructor and never deserialized holds null.
 * Equals, GetHashCode, ToString and ToDisplayString then throw NullReferenceException.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes {
    /// <summary>
    /// The value wrapper for the FormatId event which is common in the edit/view use case
    /// </summary>
    [DataContract, ProtoContract]
    public class FormatIdValueEventArgs : ValueEventArgs {
        // ctors
        public FormatIdValueEventArgs(FormatId formatId)
        {
            m_formatIdValue = formatId;
        }

        public FormatIdValueEventArgs(){}


        // props

        [DataMember, ProtoMember(1)]
        private readonly FormatId m_formatIdValue;
        public FormatId FormatIdValue { get{ return m_formatIdValue; } }


        // public methods
        public bool Equals(FormatIdValueEventArgs other){

            if( other == null )
                return false;

            // An exact type match keeps a subclass instance from equaling a base one.
            if( other.GetType() != GetType() )
                return false;

            return m_formatIdValue.Equals( other.m_formatIdValue );
        }


        //  overrides
        public override bool Equals(object obj){

            if( obj == this )
                return true;

            // "as" yields null for any other type, which the typed overload reports as false.
            return Equals(obj as FormatIdValueEventArgs);
        }

        public override int GetHashCode(){
            return m_formatIdValue.GetHashCode();
        }

        public override string ToString(){
            return new System.Text.StringBuilder(base.ToString()).
                Append(" ").
                Append(m_formatIdValue.ToString()).ToString();
        }

        // returns the human readable name of the format
        public override string ToDisplayString(){
            // Returns only the name, without the component count that ToString includes.
            return m_formatIdValue.Name;
        }
    }
}
