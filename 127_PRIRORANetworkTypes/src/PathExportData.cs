/*
 * Abstract base for one path's export data: identity fields set once at construction, a format
 * width set by subclasses, and an abstract enumeration of the path's input routes.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(DualInputPathExportData))]
    public abstract class PathExportData
    {
        protected PathExportData(AssignerRegularity regularity, int displayRegular, string name)
            : this()
        {
            Regularity = regularity;
            DisplayRegular = displayRegular;
            PathName = name;
        }

        protected PathExportData()
        {
        }

        [DataMember]
        [ProtoMember(1)]
        public AssignerRegularity Regularity { get; private set; }

        [ProtoMember(2)]
        [DataMember]
        public int DisplayRegular { get; private set; }

        [DataMember]
        [ProtoMember(3)]
        public string PathName { get; private set; }

        /// <summary>
        /// Only subclasses set this value; the base constructors leave it at 0.
        /// </summary>
        [ProtoMember(4)]
        [DataMember]
        public int FormatWidth { get; protected set; }

        public override string ToString()
        {
            return string.Format("{0} {1} {2} {3}", Regularity, DisplayRegular, PathName, FormatWidth);
        }

        public abstract IEnumerable<InputRouteInfo> GetAllRouteInfos();
    }
}
