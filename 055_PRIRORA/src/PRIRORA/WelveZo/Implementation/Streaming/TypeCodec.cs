/*
 * Base for codecs that turn a value into a sequence of 32-bit words and read it back from a
 * BinaryReader. A subclass states the type it handles through a TypeAttribute or by overriding
 * EncodedType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation.Streaming
{
    public abstract class TypeCodec
    {
        public virtual Type EncodedType
        {
            get
            {
                // The attribute is read from the runtime subclass, so each annotated codec reports
                // its own type.
                var typeAttribute = AttributeHelpers.GetAttribute<TypeAttribute>(this, false);
                if (typeAttribute == null)
                {
                    throw new Exception($"Annotate with {typeof(TypeAttribute)} or override");
                }

                return typeAttribute.Type;
            }
        }

        /// <summary>
        /// By default nothing is read from the stream and null is returned.
        /// </summary>
        public virtual object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(reader != null);
            return null;
        }

        public abstract IEnumerable<uint> Encode(object obj);
    }
}
