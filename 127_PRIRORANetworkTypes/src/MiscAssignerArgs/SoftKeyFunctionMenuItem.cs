namespace PRIRORA.NetworkTypes.MiscAssignerArgs
{
    using System.Runtime.Serialization;

    /// <summary>
    /// A menu item that assigns an assigner function (name, regularity, regular and extra) to a soft key.
    /// </summary>
    [DataContract]
    public class SoftKeyFunctionMenuItem
    {
        [DataMember]
        readonly string m_displayName;
        [DataMember]
        readonly string m_fnName;
        [DataMember]
        readonly AssignerRegularity m_regularity;
        [DataMember]
        readonly int m_regular;
        [DataMember]
        readonly int m_extra;
        [DataMember]
        readonly AssignerFunctionLocation m_functionLocation;
        [DataMember]
        readonly bool m_hideFromEzUi;
        [DataMember]
        readonly string m_shorthandName;

        public SoftKeyFunctionMenuItem(string displayName, string fnName, AssignerRegularity assignerRegularity, int regular, int extra,
                                       AssignerFunctionLocation functionLocation, bool hideFromEzUi, string shorthandName = "")
        {
            m_displayName = displayName;
            m_fnName = fnName;
            m_regularity = assignerRegularity;
            m_regular = regular;
            m_extra = extra;
            m_functionLocation = functionLocation;
            m_hideFromEzUi = hideFromEzUi;
            m_shorthandName = shorthandName;
        }

        public string DisplayName
        {
            get { return m_displayName; }
        }

        /// <summary>
        /// The short name shown on the key's button; empty when the item has none.
        /// </summary>
        public string ButtonDisplayName
        {
            get { return m_shorthandName; }
        }
    }
}
