using System;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework
{
    /// <summary>
    /// An abstract IPropertyViewModel class for providing generic behavior for IPropertyViewModel.
    /// </summary>
    /// <typeparam name="TValue">Value prop of this property.</typeparam>
    public abstract class PropertyViewModel<TValue> : ServerStateViewModel
    {
        /// <summary>
        /// The action to take when someone wants to change this property.
        /// </summary>
        private Action<TValue> requestSetValue;

        /// <summary>
        /// Gets the default value.
        /// </summary>
        private Func<TValue> defaultValueGetter;

        /// <summary>
        /// Our underlying value.
        /// </summary>
        private TValue m_value;

        //The command to use to set the value back to the default value.
        private ICommand m_setToDefault;

        /// <summary>
        /// The legend text.
        /// </summary>
        private string _legend;

        private string _longLegend;

        /// <summary>
        /// Constructs an instance.
        /// </summary>
        protected PropertyViewModel()
        {
            // Until a default getter is supplied, the reset command is always non-executable.
            SetToDefault = CommandHelper.DoNothingCommand;
            // Virtual call from a base constructor: a derived override runs before the derived
            // constructor body has initialised its fields.
            RefreshProperties();
        }

        #region Properties

        /// <summary>
        /// Settable property that provides the method to call to set this property's value.
        /// </summary>
        public Action<TValue> RequestSetValue
        {
            get { return requestSetValue; }
            set
            {
                // Reassigning the same delegate does not rebuild SetToDefault or recompute
                // validity.
                if (requestSetValue != value)
                {
                    requestSetValue = value;
                    RefreshProperties();
                }
            }
        }

        /// <summary>
        /// Settable property that provides the method to call to obtain this property's default value.
        /// </summary>
        public Func<TValue> GetDefaultValue
        {
            get { return defaultValueGetter; }
            set
            {
                if (defaultValueGetter != value)
                {
                    defaultValueGetter = value;
                    RefreshProperties();
                }
            }
        }

        /// <summary>
        /// The current value of the property.
        /// </summary>
        public virtual TValue Value
        {
            get { return m_value; }
            set
            {
                // Copied to a local so a concurrent reset to null cannot cause a null call between
                // the check and the call.
                var setValue = RequestSetValue;
                // Setting Value never writes m_value; it only asks RequestSetValue. The shown
                // value changes only when Display is called, so a request that is ignored leaves
                // the display as it was.
                if (setValue != null && InputValidity == InputValidity.Valid)
                {
                    setValue(value);
                }
            }
        }

        /// <summary>
        /// The default value of the property.
        /// </summary>
        public virtual TValue DefaultValue
        {
            get
            {
                var getDefault = GetDefaultValue;
                // Without a getter the default is default(TValue), e.g. 0 for numbers and null for
                // references.
                return getDefault != null ? getDefault() : default(TValue);
            }
        }

        /// <summary>
        /// Gets or sets the set to default.
        /// </summary>
        /// <value>The set to default.</value>
        public ICommand SetToDefault
        {
            get { return m_setToDefault; }
            protected set
            {
                if (value != m_setToDefault)
                {
                    m_setToDefault = value;
                    OnPropertyChanged("SetToDefault");
                }
            }
        }

        public string Legend
        {
            get { return _legend; }
            set { _legend = value; }
        }

        public string LongLegend
        {
            get { return _longLegend; }
            set { _longLegend = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Safely calls RequestSetValue and GetDefaultValue set whether our Default/Set Commands can execute.
        /// </summary>
        protected virtual void RefreshProperties()
        {
            // Having no setter makes local input validity Unknown, which blocks both Value writes
            // and the reset command.
            LocalInputValidity = RequestSetValue == null ? InputValidity.Unknown : InputValidity.Valid;

            var getDefaultValue = GetDefaultValue;
            if (getDefaultValue == null)
            {
                SetToDefault = CommandHelper.DoNothingCommand;
            }
            else
            {
                // The getter is captured at refresh time; a new GetDefaultValue triggers another
                // refresh and a new command.
                SetToDefault = new SimpleCommand
                {
                    CanExecuteDelegate = _ => InputValidity == InputValidity.Valid,
                    ExecuteDelegate = _ => { Value = getDefaultValue(); }
                };
            }
        }

        #endregion

        #region value

        /// <summary>
        /// Notifies the property is changed.
        /// </summary>
        /// <param name="value">value.</param>
        public virtual bool Display(TValue value)
        {
            // Equals avoids a NullReferenceException for null reference values; equal values raise
            // no events.
            if (!Equals(m_value, value))
            {
                m_value = value;
                // ValueChanged fires before PropertyChanged("Value"), so event handlers run before
                // bindings refresh.
                OnValueChanged();
                OnPropertyChanged("Value");
            }
            // Always returns true, whether or not the value changed.
            return true;
        }

        /// <summary>
        /// Occurs when [value changed].
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Called when [value changed].
        /// </summary>
        protected virtual void OnValueChanged()
        {
            EventHandler eventHandler = ValueChanged;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Dispose of managed resources.
                if (disposing)
                {
                    // Setting these to null triggers RefreshProperties, which leaves validity
                    // Unknown and installs DoNothingCommand before SetToDefault is cleared.
                    RequestSetValue = null;
                    GetDefaultValue = null;
                    SetToDefault = null;
                    ValueChanged = null;
                }
            }
            finally
            {
                // Call base method.
                base.Dispose(disposing);
            }
        }

        #endregion IDisposable Implementation
    }
}
