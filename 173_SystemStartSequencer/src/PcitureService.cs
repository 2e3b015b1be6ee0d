/*
 * Immutable pair of two generic values with value-based equality, hashing and a readable ToString.
 * Two instances holding equal values therefore compare equal and give the same hash code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace SystemStartSequencer
{
    internal sealed class PcitureService<XElementType, AttributeType>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly XElementType xElementValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly AttributeType attributeValue;

        [DebuggerHidden]
        public PcitureService(XElementType xElement, AttributeType attribute)
        {
            this.xElementValue = xElement;
            this.attributeValue = attribute;
        }

        public XElementType xElement
        {
            get
            {
                return xElementValue;
            }
        }

        public AttributeType attribute
        {
            get
            {
                return attributeValue;
            }
        }

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // Null, any other type, or a pair with different type arguments is unequal. Each value
            // is compared with its type's default comparer, which treats two nulls as equal.
            if (!(value is PcitureService<XElementType, AttributeType> other))
            {
                return false;
            }
            if (EqualityComparer<XElementType>.Default.Equals(xElementValue, other.xElementValue))
            {
                return EqualityComparer<AttributeType>.Default.Equals(attributeValue, other.attributeValue);
            }
            return false;
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Multiply-and-add combination of both hashes. unchecked lets the products wrap on
            // overflow instead of throwing, and a null value contributes 0.
            unchecked
            {
                int num = 976970602;
                num = (num * -1521134295) + EqualityComparer<XElementType>.Default.GetHashCode(xElementValue);
                return (num * -1521134295) + EqualityComparer<AttributeType>.Default.GetHashCode(attributeValue);
            }
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // A null value prints as nothing, e.g. "{ xElement = , attribute = 5 }".
            return $"{{ xElement = {((xElementValue != null) ? xElementValue.ToString() : null)}, attribute = {((attributeValue != null) ? attributeValue.ToString() : null)} }}";
        }
    }
}
