/*
 * Turns project item mementos into DataContractSerializer XML wrapped in an LZ4 compressed stream,
 * and reverses that process. Both directions use the same known-types list, which always includes
 * ProjectItemMemento. Deserialization also uses a data contract resolver to map type names. Each
 * call logs its elapsed tick count at Information level, but the trace source is created at
 * Warning level.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using LZ4;

namespace PRIRORA.ProjectLib
{
  public class Lz4Serializer : IMementoSerializer
  {
    public Lz4Serializer(List<Type> knownTypes)
    {
      // The caller's list is kept by reference and appended to, so the caller sees
      // ProjectItemMemento added to its own list.
      this.knownTypes = knownTypes;
      this.knownTypes.Add(typeof(ProjectItemMemento));
    }

    private static readonly SeverityTraceSource trace =
        new SeverityTraceSource("Lz4Serializer", SourceLevels.Warning);

    private readonly List<Type> knownTypes;

    MementoSerializationScheme IMementoSerializer.Scheme
    {
      get { return MementoSerializationScheme.Lz4Compressed; }
    }

    public byte[] Serialize(ProjectItemMemento theMemento)
    {
      int tickCount = Environment.TickCount;
      var sz = new DataContractSerializer(typeof(ProjectMemento), knownTypes);
      using (var ms = new MemoryStream())
      {
        // The compress and decompress streams are built with the same arguments, so data written
        // here can be read back by Deserialize.
        using (var ds = new LZ4Stream(ms, CompressionMode.Compress, false, 1048576))
        {
          sz.WriteObject(ds, theMemento);
          trace.TraceEvent(TraceEventType.Information, 0,
                               "Serialize: created LZ4 compressed XML array of {0} bytes from '{1}' in {2} ticks",
                               ms.Length, theMemento, Environment.TickCount - tickCount);
          return ms.ToArray();
        }
      }
    }
    public ProjectItemMemento Deserialize(byte[] data)
    {
      var resolver = new global::Project.NetworkTypesDataContractResolver();
      int tickCount = Environment.TickCount;
      // In order, the arguments allow an unlimited object graph, keep extension data, skip
      // object-reference preservation, use no surrogate, and resolve types through the resolver.
      var sz = new DataContractSerializer(typeof(ProjectMemento), knownTypes, Int32.MaxValue,
                                          false, false, null, resolver);
      using (var ms = new MemoryStream(data))
      {
        using (var ds = new LZ4Stream(ms, CompressionMode.Decompress, false, 1048576))
        {
          var memento = sz.ReadObject(ds);
          trace.TraceEvent(TraceEventType.Information, 0,
                               "DeSerialize: deserialized LZ4 object '{0}' in {1} ticks",
                               memento, Environment.TickCount - tickCount);
          // If the root object is not a ProjectItemMemento, this returns null instead of throwing.
          return memento as ProjectItemMemento;
        }
      }
    }

    public override string ToString()
    {
      // The result shows the scheme followed by the known type list joined with spaces.
      return $"{ ((IMementoSerializer)this).Scheme } types: { knownTypes.AsString(false, true, " ") }";
    }
  }
}
