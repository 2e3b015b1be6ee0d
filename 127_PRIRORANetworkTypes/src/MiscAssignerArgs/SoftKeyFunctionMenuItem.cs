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
        string m_displayName;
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

        /// <summary>
        /// An item of the shared view models' menus (196) that names only some of the function's
        /// address: the rest is 0, the default location, shown.
        /// </summary>
        public SoftKeyFunctionMenuItem(string displayName, string fnName, AssignerRegularity assignerRegularity, int regular = 0, int extra = 0,
                                       AssignerFunctionLocation functionLocation = AssignerFunctionLocation.Default)
            : this(displayName, fnName, assignerRegularity, regular, extra, functionLocation, false)
        {
        }

        /// <summary>
        /// An item of the shared view models' menus (196) with a description of what it sets and the
        /// label of the logical button it makes (such as "TB IN", or the path label and the function).
        /// </summary>
        public SoftKeyFunctionMenuItem(string displayName, string fnName, AssignerRegularity assignerRegularity, int regular, int extra,
                                       AssignerFunctionLocation functionLocation, bool hideFromEzUi, string shorthandName,
                                       string description = null, string logicalButtonLabel = null)
            : this(displayName, fnName, assignerRegularity, regular, extra, functionLocation, hideFromEzUi, shorthandName)
        {
            Description = description;
            LogicalButtonLabel = logicalButtonLabel;
        }

        /// <summary>What the item sets, when the menu gives it; else null.</summary>
        [DataMember]
        public string Description { get; private set; }

        /// <summary>The label of the logical button the item makes, when the menu gives it; else null.</summary>
        [DataMember]
        public string LogicalButtonLabel { get; private set; }

        public string DisplayName
        {
            get { return m_displayName; }
            // The shared view models' event menu (196) renames an event's item when its label changes.
            set { m_displayName = value; }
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
