namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using System.Collections.Generic;
    using NetworkTypes;

    /// <summary>
    /// Represents a view model that holds a collection of values that may be selected by the user.
    /// </summary>
    public abstract class SelectablePanelViewModel : ContainerViewModel
    {
        /// <summary>
        /// Defaults to Dynamic; subclasses may change it.
        /// </summary>
        protected AssignerRegularity m_rootRegularity = AssignerRegularity.Dynamic;
        private Dictionary<string, LedSwitchAssignerControlViewModel> m_selectableViewControls;

        public event EventHandler DidBecomeSelected;

        /// <summary>
        /// Gets or sets a <see cref="Dictionary{TKey,TValue}"/> of <see cref="LedSwitchAssignerControlViewModel"/>
        /// in this view model that are backed by server state and may be selected.
        /// </summary>
        protected Dictionary<string, LedSwitchAssignerControlViewModel> SelectableViewControls
        {
            get => this.m_selectableViewControls;
            set
            {
                this.m_selectableViewControls = value;
                if (this.m_selectableViewControls != null)
                {
                    // Setting null on dispose leaves the existing children in place; only a
                    // non-null dictionary adds children.
                    this.AddChildren(this.m_selectableViewControls.Values);
                }
            }
        }

        protected virtual void OnDidBecomeSelected()
        {
            this.DidBecomeSelected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises DidBecomeSelected only when an LED switch turns on; turning off raises nothing.
        /// </summary>
        protected virtual void LedSwitch_OnBoolLedStateChanged(object sender, EventArgs e)
        {
            LedSwitchAssignerControlViewModel viewModel = (LedSwitchAssignerControlViewModel)sender;
            if (!viewModel.BoolLedState)
            {
                // Ignore if not turning on
                return;
            }

            this.OnDidBecomeSelected();
        }

        /// <summary>
        /// Must be called after construction, initializes the internal selectable assigner controls
        /// </summary>
        /// <param name="selectablePanelAssignerScope">The <see cref="AssignerScope"/> used to create the
        /// selectable assigner controls</param>
        public virtual void LoadSelectionComponents(AssignerScope selectablePanelAssignerScope)
        {
            // Subclasses must set SelectableViewControls before this call, otherwise nothing is
            // built.
            if (this.SelectableViewControls == null)
            {
                return;
            }

            foreach (KeyValuePair<string, LedSwitchAssignerControlViewModel> kvp in this.SelectableViewControls)
            {
                // The handler is attached before the control is built, so a state change raised
                // during the build is not missed.
                kvp.Value.BoolLedStateChanged += this.LedSwitch_OnBoolLedStateChanged;
                kvp.Value.BuildAssignerControl(selectablePanelAssignerScope, kvp.Key);
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    this.DidBecomeSelected = null;
                    this.SelectableViewControls = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
