using System.Data;

namespace PRIRORA.UIFramework.Assigner.Versioning
{
    /// <summary>
    ///     Contains the necessary data to uniquely identify a VersionedComponent in the context of a DataRowCollection message.
    /// </summary>
    public struct VersionedComponentSpecifier
    {
        private readonly DataRow row;

        internal VersionedComponentSpecifier( DataRow row )
        {
            this.row = row;
        }

        internal DataRow Row
        {
            get
            {
                return row;
            }
        }
    }
}
