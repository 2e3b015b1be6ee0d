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

        // Members the graphics assigner's soft key managers (092) use.

        /// <summary>The assigner function's name.</summary>
        public string Name
        {
            get { return m_fnName; }
        }

        public AssignerRegularity Regularity
        {
            get { return m_regularity; }
        }

        public int Regular
        {
            get { return m_regular; }
        }

        /// <summary>
        /// The function this item assigns: its name, regularity and regular, with the extra value as index.
        /// </summary>
        public NetworkFunctionId GetFunctionId()
        {
            return new NetworkFunctionId(m_fnName, m_regularity, m_regular, m_extra, m_functionLocation);
        }

        /// <summary>The context text shown before the name, such as the path label of the item's regular.</summary>
        [DataMember]
        public string ContextDisplay { get; set; }

        /// <summary>The display name to show when a context is shown with it; empty to use DisplayName.</summary>
        [DataMember]
        public string DisplayNameWithContext { get; set; }

        /// <summary>True when the context is the path label of the item's regular rather than a text label.</summary>
        [DataMember]
        public bool IsDisplayNumber { get; set; }
    }
}
