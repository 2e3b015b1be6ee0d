/*
 * Serializable description of a disk drive for the navigation views, filled once from a DriveInfo
 * and otherwise a plain set of fields behind property wrappers. The serializers read and write the
 * private fields directly, and the properties add no logic of their own. Volume label and
 * free-space figures are read only from ready drives; for a drive that is not ready they stay null
 * and 0.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes {
	/// <summary>
	/// Encapsulate a system disk drive item for the various navigation pieces to share
   /// </summary>
   [DataContract, ProtoContract]
	public class DriveItem
	{
      //ctors
		public DriveItem(){}

		public DriveItem(System.IO.DriveInfo d)
		{
		    m_type = d.DriveType;
		    m_isReady = d.IsReady;
		    m_systemName = d.Name;
		    if (m_isReady)
		    {
		        m_volumeName = d.VolumeLabel;
		        m_availableFreeSpace = d.AvailableFreeSpace;
	            m_totalFreeSpace = d.TotalFreeSpace;
		    }
            // The user-facing name is the first character of the system name, so "C:\" gives "C";
            // InvariantCulture keeps this conversion independent of the current culture.
            m_userName = m_systemName[0].ToString(CultureInfo.InvariantCulture);
		}

		
		// properties
		[DataMember, ProtoMember(1)]
		private System.IO.DriveType m_type;
		public System.IO.DriveType Type
		{
			get { return m_type; }
			set { m_type = value; }
		}

		
		[DataMember, ProtoMember(2)]
		private bool m_isReady;
		public bool IsReady
		{
			get { return m_isReady; }
			set { m_isReady = value; }
		}


		[DataMember, ProtoMember(3)]
		private string m_systemName;
		public string SystemName
		{
			get { return m_systemName; }
			set { m_systemName = value; }
		}

		
		[DataMember, ProtoMember(4)]
		private string m_volumeName;
		public string VolumeName
		{
			get { return m_volumeName; }
			set { m_volumeName = value; }
		}

		
		[DataMember, ProtoMember(5)]
		private string m_userName;
		public string UserName
      {
			get { return m_userName; }
			set { m_userName = value; }
		}
      

		[DataMember, ProtoMember(6)]
		private long m_availableFreeSpace;
	   public long AvailableFreeSpace
      {
         get { return m_availableFreeSpace; }
			set { m_availableFreeSpace = value; }
		}


		[DataMember, ProtoMember(7)]
		private long m_totalFreeSpace;
	    public long TotalFreeSpace
      {
         get { return m_totalFreeSpace; }
			set { m_totalFreeSpace = value; }
		}

		
		[DataMember, ProtoMember(8)]
		private bool m_isSelected;
		/// <summary>
		/// The constructor never sets IsSelected from the DriveInfo, so it starts false until
		/// assigned.
		/// </summary>
		public bool IsSelected
      {
         get { return m_isSelected; }
			set { m_isSelected = value; }
		}


        // overrides
        public override string ToString ()
        {
            return string.Format("type:{0} name: {1} username: {2} selected: {3}", m_type, m_systemName, m_userName, m_isSelected);
        }
    }
}
