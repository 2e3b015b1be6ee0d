using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Provides file serialization/deserialization capabilities for a generically-typed object.
    /// </summary>
    /// <typeparam name="T">The type of the data contained in the object.</typeparam>
    [Serializable]
    [DataContract]
    public class FileSerializableObject<T>
    {
        /// <summary>
        /// Buffer size in bytes (16 KiB) for the file streams opened by the file Serialize methods.
        /// </summary>
        private const int WriteBufferLen = 16 * 1024;

        /// <summary>
        ///     Serializes the passed object to a file located at the path filePath using a BinaryFormatter.
        /// </summary>
        /// <param name="theObject">The object to be serialized.</param>
        /// <param name="filePath">The path and file name where the file should be written.  Any non-existent path directories will be created.</param>
        public static void SerializeViaBinaryFormatter(T theObject, string filePath)
        {
            // Any failure is written to the console and rethrown, so callers still see the
            // exception.
            try
            {
                CheckFolderPath(filePath);

                // An existing file is truncated in place and a missing one created; either way
                // nothing of an older, longer file is left behind.
                var mode = File.Exists(filePath) ? FileMode.Truncate : FileMode.Create;
                using (var stream = new FileStream(filePath, mode, FileAccess.Write, FileShare.None, WriteBufferLen,
                    FileOptions.None))
                {
                    var formatter = new BinaryFormatter();
                    formatter.Serialize(stream, theObject);
                    // Flush(true) pushes the data through to disk before the stream is disposed,
                    // not only into the operating system cache.
                    stream.Flush(true);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to write object {0} to Binary file {1}: {2}.", typeof(T), filePath, ex);
                throw;
            }
        }

        /// <summary>
        ///     Deserializes the passed object using a BinaryFormatter.
        /// </summary>
        /// <param name="filePath">The path and file that has the serialized object data.</param>
        /// <param name="binder">An optional binder for using a different serialization structure to the default.</param>
        /// <returns>The deserialized object.</returns>
        public static T DeserializeViaBinaryFormatter(string filePath, SerializationBinder binder = null)
        {
            // A missing file throws FileNotFoundException before the try, so it is not turned into
            // a default result; every other read failure is logged and yields default(T).
            if (!File.Exists(filePath))
                throw new FileNotFoundException("The file '" + Path.GetFileName(filePath) + "' does not exist");

            try
            {
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var formatter = new BinaryFormatter();
                    // Null leaves the formatter's default type binding in place.
                    if (binder != null)
                        formatter.Binder = binder;

                    return (T) formatter.Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to read object type {0} from Binary file {1}: {2}.", typeof(T),
                    filePath, ex);
                // default(T) is null for reference types; callers must check for it because the
                // exception is not propagated.
                return default(T);
            }
        }

        /// <summary>
        ///     Serializes the passed object to a file located at the path filePath using an XmlSerializer.
        /// </summary>
        /// <param name="theObject">The object to be serialized.</param>
        /// <param name="filePath">The path and file name where the file should be written.  Any non-existent path directories will be created.</param>
        /// <param name="extraTypes">Any extra types/sub types to be added to the serialization.</param>
        public static void SerializeViaXmlSerializer(T theObject, string filePath, Type[] extraTypes = null)
        {
            try
            {
                CheckFolderPath(filePath);

                var mode = File.Exists(filePath) ? FileMode.Truncate : FileMode.Create;
                using (var stream = new FileStream(filePath, mode, FileAccess.Write, FileShare.None, WriteBufferLen,
                    FileOptions.None))
                {
                    // Null extraTypes is replaced by an empty array.
                    var serializer = new XmlSerializer(typeof(T), extraTypes ?? new Type[0]);
                    serializer.Serialize(stream, theObject);
                    stream.Flush(true);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to write object {0} to XML file {1}: {2}.", typeof(T), filePath, ex);
                throw;
            }
        }

        /// <summary>
        ///     Serializes the passed object to a file located at the path filePath using a DataContractSerializer.
        /// </summary>
        /// <param name="theObject">The object to be serialized.</param>
        /// <param name="filePath">The path and file name where the file should be written.  Any non-existent path directories will be created.</param>
        /// <param name="extraTypes">Any extra types/sub types to be added to the serialization.</param>
        public static void SerializeViaDataContractSerializer(T theObject, string filePath, Type[] extraTypes = null)
        {
            try
            {
                CheckFolderPath(filePath);

                var mode = File.Exists(filePath) ? FileMode.Truncate : FileMode.Create;
                using (var stream = new FileStream(filePath, mode, FileAccess.Write, FileShare.None, WriteBufferLen,
                    FileOptions.None))
                {
                    // Same file handling as the XmlSerializer variant; the log message also says
                    // XML because DataContractSerializer writes XML.
                    var serializer = new DataContractSerializer(typeof(T), extraTypes ?? new Type[0]);
                    serializer.WriteObject(stream, theObject);
                    stream.Flush(true);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to write object {0} to XML file {1}: {2}.", typeof(T), filePath, ex);
                throw;
            }
        }


        /// <summary>
        /// Writes to a caller-owned stream: it is neither flushed nor closed here, and failures are
        /// logged then rethrown.
        /// </summary>
        public static void SerializeToStreamViaXmlSerializer(T theObject, Stream s, Type[] extraTypes = null)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(T), extraTypes ?? new Type[0]);
                serializer.Serialize(s, theObject);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to write object {0} to Stream via XmlSerializer {1}", typeof(T), ex);
                throw;
            }
        }

        /// <summary>
        ///     Deserializes the passed object using a DataContractSerializer.
        /// </summary>
        /// <param name="filePath">The path and file that has the serialized object data.</param>
        /// <param name="extraTypes">Extra types added to the serialization.</param>
        /// <returns>The deserialized object.</returns>
        public static T DeserializeViaDataContractSerializer(string filePath, Type[] extraTypes = null)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException("The file '" + Path.GetFileName(filePath) + "' does not exist");

            try
            {
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var serialiser = new DataContractSerializer(typeof(T), extraTypes ?? new Type[0]);
                    var deserializedObject = (T) serialiser.ReadObject(stream);

                    // After reading, objects implementing IXmlDeserializationCallback get
                    // OnXmlDeserialization with the serializer that built them; the binary reader
                    // never does this.
                    if (deserializedObject is IXmlDeserializationCallback)
                        ((IXmlDeserializationCallback) deserializedObject).OnXmlDeserialization(serialiser);

                    return deserializedObject;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to read object type {0} from XML file {1}: {2}.", typeof(T), filePath, ex);
                return default(T);
            }
        }

        /// <summary>
        ///     Deserializes the passed object using an XmlSerializer.
        /// </summary>
        /// <param name="filePath">The path and file that has the serialized object data.</param>
        /// <param name="extraTypes">Extra types added to the serialization.</param>
        /// <returns>The deserialized object.</returns>
        public static T DeserializeViaXmlSerializer(string filePath, Type[] extraTypes = null)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException("The file '" + Path.GetFileName(filePath) + "' does not exist");

            try
            {
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var serialiser = new XmlSerializer(typeof(T), extraTypes ?? new Type[0]);
                    var deserializedObject = (T) serialiser.Deserialize(stream);
                    if (deserializedObject is IXmlDeserializationCallback)
                        ((IXmlDeserializationCallback) deserializedObject).OnXmlDeserialization(serialiser);

                    return deserializedObject;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to read object type {0} from XML file {1}: {2}.", typeof(T), filePath, ex);
                return default(T);
            }
        }

        /// <summary>
        /// Reads from the stream's current position and leaves it open; any failure, including
        /// malformed XML, is logged and returns default(T).
        /// </summary>
        public static T DeserializeFromStreamViaXmlSerializer(Stream s, Type[] extraTypes = null)
        {
            try
            {
                var serialiser = new XmlSerializer(typeof(T), extraTypes ?? new Type[0]);
                return (T) serialiser.Deserialize(s);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to read object type {0} vai XmlSerializer from stream {1}", typeof(T), ex);
                return default(T);
            }
        }

        private static void CheckFolderPath(string filePath)
        {
            // Nothing is created when the folder is null or empty, e.g. for a bare file name,
            // which is written to the current directory.
            var folder = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(folder) && !string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
        }
    }
}
