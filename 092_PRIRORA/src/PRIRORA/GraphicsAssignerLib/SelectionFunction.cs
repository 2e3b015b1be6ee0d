using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// A button-style function whose selection state drives a bistable LED and raises OnSelect and
    /// OnSelectedChanged events.
    /// </summary>
    public class SelectionFunction : AssignerFunction
    {
        #region Constructors & Destructors

        /// <summary>
        /// Initialises a new instance of the <see cref="SelectionFunction"/> class.
        /// Creates a selection style AssignerFunction. 
        /// NOTE: This code performs no bounds or validity checking of the name/index.
        /// </summary>
        /// <param name="name">The unique Name</param>
        /// <param name="regular">The Regular</param>
        /// <param name="regularity">The regularity</param>
        /// <param name="index">The index</param>
        /// <param name="selected">The initial selection state of the function.</param>
        /// <param name="toggleSelect">if set to <c>true</c> [toggle select].</param>
        /// <param name="baseColour">The base colour.</param>
        /// <param name="allowSwitchOff">Whether a switch-off input deselects the function; defaults to <paramref name="toggleSelect"/>.</param>
        /// <param name="persisted">Whether the owner restores the selection with the project.</param>
        public SelectionFunction(string name, int regular, AssignerRegularity regularity, int index, bool selected = false,
        bool toggleSelect = false, LedColourType baseColour = LedColourType.NoDisplay, bool? allowSwitchOff = null, bool persisted = false) : base(name, regularity, regular, index, DisplayAs.BistableLed,
            selected ? (ValueEventArgs)LedValueEventArgs.On : LedValueEventArgs.Off, InputValidity.OnOff, OutputValidity.OnOff, DisplayUnits.None, baseColour, true)
        {
            m_Selected = selected;
            m_ToggleSelect = toggleSelect;

            // When allowSwitchOff is left null it follows toggleSelect, so toggle buttons accept
            // switch-off inputs by default and momentary ones ignore them.
            m_allowSwitchOff = allowSwitchOff ?? toggleSelect;
            Persisted = persisted;

        }

        #endregion

        /// <summary>
        /// Occurs when [on select].
        /// </summary>
        public event OnSelectDelegate OnSelect;

        /// <summary>
        /// Whether the owner restores the selection with the project (the focus fader path's selections).
        /// </summary>
        public bool Persisted { get; }

        /// <summary>
        /// Occurs when the selection state changes.
        /// </summary>
        public event OnSelectDelegate OnSelectedChanged;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SelectionFunction"/> is selected.
        /// </summary>
        /// <value><c>true</c> if selected; otherwise, false.</value>
        public bool Selected
        {
            get { return m_Selected; }

            set
            {
                // Setting the same value again does nothing: no LED update and no
                // OnSelectedChanged, so listeners only see real transitions.
                if (value != m_Selected)
                {
                    m_Selected = value;

                    SendToDisplays(value ? (ValueEventArgs)LedValueEventArgs.On : LedValueEventArgs.Off);

                    // The handler is copied to a local first, so an unsubscribe between the null
                    // check and the call cannot cause a null invocation.
                    OnSelectDelegate delegates = OnSelectedChanged;
                    if (delegates != null)
                    {
                        delegates(this, value);
                    }
                }
            }
        }

        internal bool PublishSymbol { get { return m_ToggleSelect; } }

        #region AssignableFunction Members

        /// <summary>
        /// Handle External Inputs from Controllers and GPIO etc.
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void Input(ValueEventArgs e)
        {
            SwitchValueEventArgs switchValueEventArgs = e as SwitchValueEventArgs;
            if (switchValueEventArgs != null)
            {
                // Only switch inputs act here; any other ValueEventArgs is ignored.
                switch ((SwitchEventType)switchValueEventArgs.SwitchValue)
                {
                    case SwitchEventType.ButtonUp:
                        break;

                    case SwitchEventType.ButtonDown:
                        // In toggle mode a press flips the state; otherwise a press always
                        // selects, and deselection must come from ButtonOff or code.
                        InputSelect(m_ToggleSelect ? !Selected : true);
                        break;

                    case SwitchEventType.ButtonOn:
                        InputSelect(true);
                        break;

                    case SwitchEventType.ButtonOff:
                        if (this.m_allowSwitchOff)
                        {
                            InputSelect(false);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Selects the specified selected.
        /// </summary>
        /// <param name="selected">if set to <c>true</c> [selected].</param>
        protected virtual void Select(bool selected)
        {
            OnSelectDelegate delegates = OnSelect;
            if (delegates != null)
            {
                delegates(this, selected);
            }
        }

        #endregion

        /// <summary>
        /// Input selection/deselection
        /// </summary>
        /// <param name="selected"></param>
        public void InputSelect(bool selected)
        {
            // OnSelect fires before Selected changes, so its handlers still read the old state;
            // OnSelectedChanged then fires with the new one. Nothing is raised when the state
            // already matches.
            if (Selected != selected)
            {
                Select(selected);
                Selected = selected;
            }
        }

        #region Private Data Members

        private bool m_Selected;
        protected bool m_ToggleSelect;
        protected readonly bool m_allowSwitchOff;

        #endregion

    } // END class SelectionFunction
} // namespace PRIRORA.GraphicsAssignerLib
