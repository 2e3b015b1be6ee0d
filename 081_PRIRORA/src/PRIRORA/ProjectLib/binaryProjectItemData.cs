using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Class intended to save/load binary project items (i.e. completely opaque data). Usually
    /// backwards compatlible items from an older SW version, but cannot be completely edited
    /// in the current project data space.
    /// </summary>
    [ProtoContract, DataContract]
    [ProtoInclude(202, typeof(LoadableBinaryItemData))]
    [ProtoInclude(203, typeof(SaveableBinaryItemData))]
    public class BinaryProjectItemData : ProjectItemFileData
    {
		#region Data members
		private byte[] _data;
		#endregion

        #region Ctor
        /// <summary>
        /// Construct this object
        /// </summary>
        public BinaryProjectItemData()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Data to save or load: always an array of bytes
        /// </summary>
        [DataMember, ProtoMember(1)]
        public byte[] Data { get { return _data; } set { _data = value; } }
		#endregion
    }
}
