namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Lets an object read from an XML file fix itself up (e.g. links between its parts) once it is read.
    /// </summary>
    public interface IXmlDeserializationCallback
    {
        /// <param name="serializer">The serializer that read the object.</param>
        void OnXmlDeserialization(object serializer);
    }
}
