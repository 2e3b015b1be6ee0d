using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ProtoBuf.Meta;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ProjectLib
{
    /// <summary>   (De)serializer using Google ProtoBuf. </summary>
    public class ProtoBufSerializer : IMementoSerializer
    {
        private readonly RuntimeTypeModel typedModel;

        /// <summary>   Constructor. </summary>
        /// <param name="model">    Model to use. </param>
        public ProtoBufSerializer(RuntimeTypeModel model)
        {
            typedModel = model;

            // Every enum in an assembly that contributes a model type is passed through as its raw
            // value.
            foreach (var assembly in GetAssemblies())
                foreach (var type in assembly.GetTypes())
                    if (type.IsEnum)
                    {
                        var metaType = typedModel[type];
                        if (metaType != null) metaType.EnumPassthru = true;
                    }
        }

        /// <summary>   Serializes the given item. </summary>
        /// <param name="memento"> The item to serialize. </param>
        /// <returns>   Serialized bytes. </returns>
        public byte[] Serialize(ProjectItemMemento memento)
        {
            byte[] rtn;
            using (var stream = new MemoryStream())
            {
                typedModel.Serialize(stream, memento);
                rtn = stream.ToArray();
            }

            return rtn;
        }

        /// <summary>   (De)serializes the given bytes. </summary>
        /// <param name="data"> The serialized data bytes. </param>
        /// <returns>   Deserialized memento. </returns>
        public ProjectItemMemento Deserialize(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                // A null stream type is passed; the result is cast directly to ProjectItemMemento.
                var memento = (ProjectItemMemento)typedModel.Deserialize(stream, null, typeof(ProjectItemMemento));
                return memento;
            }
        }

        MementoSerializationScheme IMementoSerializer.Scheme => MementoSerializationScheme.ProtoBuf;

        /// <summary>   Gets the DLLs from the provided list of types. </summary>
        /// <returns>   The DLLs. </returns>
        private HashSet<Assembly> GetAssemblies()
        {
            var rtn = new HashSet<Assembly>();

            foreach (MetaType mt in typedModel.GetTypes())
            {
                // A HashSet already ignores duplicates, so this Contains check does not change the
                // result.
                if (!rtn.Contains(mt.Type.Assembly)) 
                    rtn.Add(mt.Type.Assembly);
            }

            return rtn;
        }

        /// <summary>   Convert this object into a string representation. </summary>
        /// <returns>   A string that represents this object. </returns>
        public override string ToString()
        {
            return string.Format("{0} types: {1}", ((IMementoSerializer)this).Scheme,
                typedModel.GetTypes().AsString(false, true, " "));
        }
    }
}
