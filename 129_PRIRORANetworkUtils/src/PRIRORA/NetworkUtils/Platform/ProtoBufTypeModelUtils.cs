using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf.Meta;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Subtypes of the network types that live in assemblies above NetworkTypes, so no ProtoInclude
    /// there can name them. They are registered here and added to the default protobuf model before
    /// a service or client starts to serialise.
    /// </summary>
    public class ProtoBufTypeModelUtils
    {
        private readonly List<KeyValuePair<Type, Type>> extraSubTypes = new List<KeyValuePair<Type, Type>>();
        private int includedCount;

        public void AddExtraSubType(Type baseType, Type subType)
        {
            lock (extraSubTypes)
            {
                var pair = new KeyValuePair<Type, Type>(baseType, subType);
                if (!extraSubTypes.Contains(pair))
                    extraSubTypes.Add(pair);
            }
        }

        /// <summary>
        /// Adds each subtype registered since the last call under the next field number free on its
        /// base type, so two processes that register the same types in the same order number them
        /// alike.
        /// </summary>
        public void IncludeExtraTypesInModel()
        {
            lock (extraSubTypes)
            {
                for (; includedCount < extraSubTypes.Count; includedCount++)
                {
                    var metaType = RuntimeTypeModel.Default[extraSubTypes[includedCount].Key];
                    int fieldNumber = metaType.GetSubtypes().Select(s => s.FieldNumber)
                        .Concat(metaType.GetFields().Select(f => f.FieldNumber)).DefaultIfEmpty(0).Max() + 1;
                    metaType.AddSubType(fieldNumber, extraSubTypes[includedCount].Value);
                }
            }
        }
    }
}
