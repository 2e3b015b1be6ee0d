using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    public enum SerializerType
    {
        Binary,
        Xml,
        DataContract
    };

    public class SerializedObjectZipHelper
    {
        public class ObjectData
        {
            public string ObjectId { get; set; }
            public object TheObject { get; set; }
            public SerializerType Serializer { get; set; }
            public SerializationBinder BinSerializerBinder { get; set; }
            public string ZipEntry { get; set; }
            public Type ObjectType { get; set; }

            public ObjectData()
            {
            }

            public bool Deserialize(Stream s)
            {
                switch (Serializer)
                {
                    case SerializerType.Binary:
                    {
                        var fmt = new BinaryFormatter {Binder = BinSerializerBinder};
                        TheObject = fmt.Deserialize(s);
                        break;
                    }
                    case SerializerType.Xml:
                        TheObject = new XmlSerializer(ObjectType).Deserialize(s);
                        break;
                    case SerializerType.DataContract:
                    {
                        var ser = new DataContractSerializer(ObjectType, new List<Type> {ObjectType});
                        TheObject = ser.ReadObject(s);
                        break;
                    }
                    default:
                        throw new InvalidOperationException("No Serializer available for type " + Serializer);
                }
                if (TheObject.GetType() != ObjectType)
                {
                    _log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                                    "Deserialize: bad object type {0} for {1}", TheObject.GetType(), ObjectType);
                    TheObject = null;
                }
                return TheObject != null;
            }
        }

        private readonly Dictionary<string, ObjectData> _objectDictionary = new Dictionary<string, ObjectData>();
        private static readonly SeverityTraceSource _log = new SeverityTraceSource("SerializedObjectZipHelper");

        public void AddObjectData(ObjectData data)
        {
            _objectDictionary.Add(data.ObjectId, data);
        }

        public Dictionary<string, ObjectData> GetObjectsFromZip(string zipPath)
        {
            ClearObjects();
            List<ZipEntryStreamData> list = new List<ZipEntryStreamData>();
            // Dictionary of ObjectId, ObjectData, separated by ObjectId rather than ZipEntry
            Dictionary<string, ObjectData> idodDictionary = new Dictionary<string, ObjectData>();
            try
            {
                // For each ObjectData in _objectDictionary, open the corresponding zip entry and return a handle to the stream
                list =
                    FileSystemFuncs.TryGetZipEntryStreamDatas(zipPath, _objectDictionary.Values.Select(od => od.ZipEntry))
                                   .ToList();

                // Go through each stream and deserialize it as the object type it represents. Objects whose type differs from
                // what we expect are skipped.
                foreach (ZipEntryStreamData zesd in list)
                {
                    if (zesd.ZipEntryStream != null)
                    {
                        ObjectData od = FindObjectDataByZipEntry(zesd.ZipEntryPathName);
                        if (od != null)
                        {
                            if (od.Deserialize(zesd.ZipEntryStream))
                            {
                                if (od.TheObject.GetType() == od.ObjectType)
                                {
                                    idodDictionary.Add(od.ObjectId, od);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // dispose of all the streams returned within ziped
                foreach (ZipEntryStreamData zesd in list.Where(zesd => zesd.ZipEntryStream != null))
                {
                    zesd.ZipEntryStream.Dispose();
                }
            }
            return idodDictionary;
        }

        private void ClearObjects()
        {
            foreach (ObjectData od in _objectDictionary.Values)
            {
                od.TheObject = null;
            }
        }

        private ObjectData FindObjectDataByZipEntry(string zipEntry)
        {
            return _objectDictionary.Values.FirstOrDefault(od => od.ZipEntry == zipEntry);
        }
    }

    [Serializable]
    internal class ZipFileOpException : FileOpException
    {
        public ZipFileOpException() : base()
        {
        }

        public ZipFileOpException(string message)
            : base(message)
        {
        }

        public ZipFileOpException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
