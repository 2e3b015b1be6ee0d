using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIRORA.IODevice.Parameter
{
    /// <summary>
    /// The parameter represents a named simple value (typically an enumeration or numeric).
    /// </summary>
    public abstract class DeviceParameter
        : HardwareObject
        , PRIRORA.IONet.IHasActivityState, PRIRORA.IONet.IHasEnabledState, PRIRORA.IONet.INameable, PRIRORA.IONet.IHasColour
    {

        /// <summary>
        /// Parameters are set to build a particular network object, but can be disposed (or changed) afterwards.
        /// </summary>
        /// <param name="host"></param>
        protected DeviceParameter(IHostsDeviceParameters host)
        {
            // The trace is captured once here and is never replaced, so Trace stays valid even
            // after Host is nulled by Dispose.
            PriroraAssert.Assert(host != null, "host is null");
            PriroraAssert.Assert(host.Trace != null, "host.Trace is null");
            m_trace = host.Trace;
            Host = host;
        }

        /// <summary>
        /// The parent device for this value.
        /// </summary>
        public IHostsDeviceParameters Host
        {
            get
            {
                return m_host;
            }
            private set
            {
                m_host = value;
            }
        }
     

        #region Trace

        /// <summary>
        /// The trace for this module.
        /// </summary>
        public SeverityTraceSource Trace
        { 
            get
            {
                PriroraAssert.Assert(m_trace != null);
                return m_trace;
            }
        }

        #endregion Trace

        #region INameable

        /// <summary>
        /// As <see cref="IONet.INameable.Name"/>
        /// </summary>
        public virtual string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

	    #pragma warning disable 67
        /// <summary>
        /// Add and remove are empty, so subscribers are dropped and the event is never raised, even
        /// when Name changes. Warning 67 is disabled for this reason.
        /// </summary>
        event EventHandler<IONet.NameChangedEventArgs> IONet.INameable.NameChanged
        {
            add
            {
                // This event is never triggered.
            }
            remove
            {
            }
        }
	    #pragma warning restore 67

        #endregion INameable

        #region IsSnapshottable

        /// <summary>
        /// Indicates whether values can or cannot be stored for this variable in a snapshot.
        /// </summary>
        public bool IsSnapshottable
        {
            get
            {
                return m_isSnapshottable;
            }
            set
            {
                m_isSnapshottable = value;
            }
        }

        #endregion IsSnapshottable

        #region Colour

        /// <summary>
        /// The Led colour of the status of the device.
        /// </summary>
        public LedColourType Colour
        {
            get
            {
                return m_colour;
            }
            set
            {
                m_colour = value;
            }
        }

        #endregion Colour

        #region IsActive

        /// <summary>
        /// As <see cref="IONet.IHasActivityState.IsActive"/>
        /// </summary>
        public bool IsActive
        {
            get
            {
                return m_isActive;
            }
            set
            {
                // Assigning the same value raises no event, so IsActiveChanged fires only on a
                // real transition.
                if(m_isActive == value)
                {
                    return;
                }
                m_isActive = value;
                this.OnIsActiveChanged();
            }
        }

        /// <summary>
        /// Raised when <see cref="IsActive"/> changes.
        /// </summary>
        public event EventHandler IsActiveChanged;

        private void OnIsActiveChanged()
        {
            // The delegate is copied to a local so that an unsubscribe on another thread between
            // the check and the call cannot leave it null.
            var handler = IsActiveChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion IsActive

        #region IsEnabled

        /// <summary>
        /// As <see cref="IONet.IHasEnabledState.IsEnabled"/>
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return m_isEnabled;
            }
            set
            {
                // Assigning the same value raises no event, so IsEnabledChanged fires only on a
                // real transition.
                if(m_isEnabled == value)
                {
                    return;
                }
                m_isEnabled = value;
                this.OnIsEnabledChanged();
            }
        }

        /// <summary>
        /// Raised when <see cref="IsEnabled"/> changes.
        /// </summary>
        public event EventHandler IsEnabledChanged;

        private void OnIsEnabledChanged()
        {
            var handler = IsEnabledChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion IsEnabled

        #region RequestsBlocked

        /// <summary>
        /// If set true, then RequestSetValue and RequestResetValue should be blocked.
        /// </summary>
        protected virtual bool RequestsBlocked
        {
            get
            {
                return m_requestsBlocked;
            }
            set
            {
                m_requestsBlocked = value;
            }
        }

        #endregion RequestsBlocked

        #region Propagation policy

       public IONet.PropagationPolicy PropagationPolicy
        {
            get
            {
                // ReadOnly overrides whatever policy is stored, so the getter can differ from the
                // value last set. Clearing every token brings the stored policy back.
                if (this.IsReadOnly)
                    return IONet.PropagationPolicy.ReadOnly;

                return m_propagationPolicy;
            }
            set { m_propagationPolicy = value; }
        }

        #endregion Propagation policy

        #region State Ownership

        /// <summary>
        /// Resets the value read from the device on the next call to ProcessNativeValue.
        /// This is used by some Acquisition Units to cope with the fact that the power supply
        /// in the Field unit is dealing with the event, and so the state must necessarily
        /// be temporarily unsynchronised with the underlying device.
        /// </summary>
        /// <remarks>
        /// This mechansim means that ProcessNativeValue will not notify subscribers nor
        /// the parent device's event host as usual.
        /// </remarks>
        public bool StateOwnershipIsSuspendedForOneUpdate
        {
            get
            {
                return m_stateOwnershipIsSuspendedForOneUpdate;
            }
            protected set
            {
                m_stateOwnershipIsSuspendedForOneUpdate = value;
            }
        }

        /// <summary>
        /// As <see cref="StateOwnershipIsSuspendedForOneUpdate"/>
        /// </summary>
        public void SuspendStateOwnershipForOneUpdate()
        {
            // Only this class sets the flag to true. Clearing it through the protected setter is
            // left to derived classes, which are expected to do so after the single update it
            // covers.
            this.m_stateOwnershipIsSuspendedForOneUpdate = true;
        }

        #endregion State Ownership

        #region IsReadOnly

        /// <summary>
        /// True if the host for this parameter is coupled to the device, false if it is
        /// initialisable when the device is online.
        /// </summary>
        public virtual bool CanSetValueInHost
        {
            get
            {
                IHostsDeviceParameters host = Host;
                // Host is null after Dispose, so this returns false from then on and the parameter
                // reports read-only.
                return (host != null && host.CanBeWrittenTo);
            }
        }

        /// <summary>
        /// True if the parameter cannot be changed (in the GUI etc) because it is part of
        /// setup that has been performed over the device, or because the host is read only.
        /// </summary>
        public virtual bool IsReadOnly
        {
            get
            {
                // This is the change case (isResetting false), so reset-only exemptions do not
                // apply. A null or unwritable host makes the parameter read-only even when no
                // tokens are present.
                return this.IsLocallyReadOnly(false) || !CanSetValueInHost;
            }
        }

        /// <summary>
        /// As <see cref="IONet.IHasReadOnlyState.IsReadOnlyChanged"/>
        /// </summary>
        public event EventHandler IsReadOnlyChanged;

        private void OnIsReadOnlyChanged()
        {
            EventHandler handler = this.IsReadOnlyChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #region ReadOnly tokens

        // To make things work properly with customised setup (some of which may arrive after
        // the Setup package has been downloaded) there needs to be a way to set more than
        // one "read only" token. Here we have a list of tokens, each with a flag saying
        // whether it applies during reset - when this list is empty the value is read/write.

        /// <summary>
        /// A set of tokens in nominal order used to make the parameter read only.
        /// </summary>
        private readonly List<ReadOnlyTokenEntry> m_readOnlyTokens = new List<ReadOnlyTokenEntry>(2);

        /// <summary>
        /// This pairs a read-only token with whether it also blocks resets. Both fields are fixed
        /// at construction.
        /// </summary>
        private class ReadOnlyTokenEntry
        {
            private readonly Object m_token;
            private readonly bool m_appliedDuringReset;

            internal ReadOnlyTokenEntry(Object token, bool appliedDuringReset)
            {
                m_token = token;
                m_appliedDuringReset = appliedDuringReset;
            }

            internal object Token { get { return m_token; } }

            internal bool AppliedDuringReset { get { return m_appliedDuringReset; } }
        }

        /// <summary>
        /// Returns true iff the parameter is locally read-only, regardless of whether the host
        /// is writable.
        /// </summary>
        /// <param name="isResetting">
        /// True if the status is being assessed to determine whether it is ok to reset the parameter,
        /// false if it is to determine whether it is ok to change it.
        /// </param>
        public bool IsLocallyReadOnly(bool isResetting)
        {
            // The value is writable iff no token is present.
            lock (m_readOnlyTokens)
            {
                // When there are no tokens, the parameter is writable locally whatever isResetting
                // is.
                if (m_readOnlyTokens.Count == 0)
                {
                    return false;
                }
                else if (isResetting)
                {
                    // When resetting, only tokens applied during reset make it read only.
                    return m_readOnlyTokens.Any(memberToken => memberToken.AppliedDuringReset);
                }
                else
                {
                    // For an ordinary change, any token at all makes the parameter read-only,
                    // whatever its AppliedDuringReset flag. For example, a single token added with
                    // appliedDuringReset false blocks a change but still allows a reset.
                    return true;
                }
            }
        }

        /// <summary>
        /// If state is true, adds token to the nominal order in readOnlyTokens,
        /// otherwise removes it from the list and sets the parameter's read only state corresponding
        /// to the remaining tokens in the list, or writable if it is empty.
        /// </summary>
        /// <returns>
        /// True for a successful change, false if the token is already specified in readOnlyTokens
        /// and (state==true) or if it is not in readOnlyTokens and (state==false).
        /// </returns>
        public bool UpdateReadOnly(object token, bool state, bool appliedDuringReset = true)
        {
            // A null token is rejected here. Later code calls Token.Equals and Token.ToString, so
            // a null token would throw.
            PriroraAssert.Assert(token != null);
            bool result;
            lock (m_readOnlyTokens)
            {
                // Work out the initial read only state.
                bool wasReadOnly = this.IsReadOnly;

                if (state)
                {

                    // Tokens are matched with the default Contains equality, so the same object
                    // cannot be added twice. A duplicate add returns false, and the
                    // appliedDuringReset flag of the existing entry is left unchanged.
                    if (m_readOnlyTokens.Select(x => x.Token).Contains(token))
                    {
                        // Token already asserted - do nothing.
                        return false;
                    }
                    // Set the parameter as read-only
                    m_readOnlyTokens.Add(new ReadOnlyTokenEntry(token, appliedDuringReset));
                }
                else
                {
                    // Removing a token that was never added returns false and changes nothing.
                    if (!m_readOnlyTokens.Select(x => x.Token).Contains(token))
                    {
                        // Locking protocol not obeyed - do nothing.
                        return false;
                    }
                    // Remove the token from the usage list
                    m_readOnlyTokens.Remove(m_readOnlyTokens.FirstOrDefault( tempToken=> tempToken.Token.Equals(token)));
                }

                // Computed inside the lock so that wasReadOnly and the new state are compared
                // against the same token list. The event itself is raised after the lock is
                // released, so handlers run without holding m_readOnlyTokens.
                result = wasReadOnly != this.IsReadOnly;
            }

            // If the state has changed, notify
            if (result)
            {
                // This is raised only when the overall IsReadOnly flips. Adding a second token to
                // a parameter that is already read-only returns true but raises nothing. Removing
                // a token while the host itself cannot be written to also raises nothing, because
                // IsReadOnly stays true.
                this.OnIsReadOnlyChanged();
            }

            return true;
        }

        /// <summary>
        /// A debug string giving all the current read only tokens.
        /// </summary>
        public string ReadOnlyTokensDebugString
        {
            get
            {
                ReadOnlyCollection<ReadOnlyTokenEntry> tokensCopy;
                lock (m_readOnlyTokens)
                {
                    // AsReadOnly wraps the live list rather than copying it. The enumeration below
                    // therefore runs outside the lock over the same list.
                    tokensCopy = m_readOnlyTokens.AsReadOnly();
                }
                if (tokensCopy.Count == 0)
                {
                    return "NONE";
                }
                else
                {
                    // Tokens are joined with ";". For example, tokens "A" and "B" give "A;B". An
                    // empty list is handled above because Aggregate throws on an empty sequence.
                    return tokensCopy.Select(x => x.Token.ToString()).Aggregate((x, y) => x + ";" + y);
                }
            }
        }

        #endregion ReadOnly tokens

        #endregion IsReadOnly

        #region Value

        /// <summary>
        /// The current value of the parameter.
        /// </summary>
        public abstract object Value { get; }

        /// <summary>
        /// The Parameter only exposes this method for IParameterProvider implementors to update the Value
        /// based on NOTIFY/RESPONSE packets from the EDGE POST/CONSOLE/CoRE.
        /// </summary>
        /// <param name="nativeValue">the native value type</param>
        /// <returns>true if the value changed - false if it was the same as the current value</returns>
        public virtual bool ProcessNativeValue(object nativeValue)
        {
            return this.ProcessNativeValue(nativeValue, false);
        }
        /// <summary>
        /// The Parameter only exposes this method for IParameterProvider implementors to update the Value
        /// based on NOTIFY/RESPONSE packets from the EDGE POST/CONSOLE/CoRE.
        /// </summary>
        /// <param name="nativeValue">the native value type</param>
        /// <param name="isValueFromBulkStatus">true if the value is from a bulk status packet</param>
        /// <returns>true if the value changed - false if it was the same as the current value</returns>
        public abstract bool ProcessNativeValue(object nativeValue, bool isValueFromBulkStatus);

        /// <summary>
        /// This is the Parameter abstraction of requestReset presented to the outside world.
        /// </summary>
        public abstract bool RequestResetValue();

        /// <summary>
        /// The Parameter only exposes this method so parameter implementors can poll the deciding party
        /// (EDGE POST/CONSOLE/CoRE) for the upto date value.
        /// </summary>
        public abstract bool RefreshNativeValue();

        /// <summary>
        /// This is the Parameter abstraction of requestSet presented to the outside world.
        /// </summary>
        public abstract bool RequestSetValue(object value);

        /// <summary>
        /// Builds the underlying network parameter.
        /// </summary>
        public abstract void BuildNetParameter();

        /// <summary>
        /// Confirmed "formatted" value of the parameter. Does not take account of
        /// outstanding requests for value changes.
        /// </summary>
        public event EventHandler ConfirmedValueUpdated;
        
        /// <summary>
        /// Method to invoke <see cref="ConfirmedValueUpdated"/> event
        /// <para>
        /// OnConfirmedValueUpdated must be called to indicate a change of value
        /// in the <see cref="Parameter"/>.
        /// </para>
        /// </summary>
        protected void OnConfirmedValueUpdated()
        {
            var handler = ConfirmedValueUpdated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// This invokes the GetAcceptedValues hook of the underlying parameter, to return
        /// a string representation of the parameter's accepted values.
        /// </summary>
        public abstract string AcceptedValues { get; }

        /// <summary>
        /// Raised when the formatted value is updated.
        /// </summary>
        public event EventHandler FormattedValueUpdated;
        /// <summary>
        /// Protected helper to fire <see cref="FormattedValueUpdated"/>
        /// </summary>
        protected virtual void OnFormattedValueUpdated()
        {
            var handler = FormattedValueUpdated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion Value

        #region Untype the TypedParameter

        /// <summary>
        /// Implementations of this method are expected to validate the raw data (eg from a const array) associated with
        /// their exposed 'handle' and set the value from it, typically via the <see cref="ProcessNativeValue"/> member.
        ///</summary>
        ///<exception cref="Exception">Exceptions are likely to be thrown if the param is not found in the data (but, again, yuou could just return false without throwing an exception).</exception>
        ///<returns>True iff the value could be located and unpacked.</returns>
        protected internal abstract bool SetValue( string paramValue );

        /// <summary>
        /// Type independent variant of the Parameter.
        /// </summary>
        public abstract bool CheckDataIntegrity();

        #endregion Untype the TypedParameter

        #region IDisposable Members

        /// <summary>
        /// As <see cref="IDisposable.Dispose"/>
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    lock (m_readOnlyTokens)
                    {
                        m_readOnlyTokens.Clear();
                    }

                    // Null net parameters out.
                    if (this.NetParameter != null)
                    {
                        // This runs before Host is set to null below. That ordering matters, since
                        // assigning a non-null value would read Host.
                        this.NetParameter = null;
                    }

                    // Clean up remaining support stuff.
                    this.IsActiveChanged = null;
                    this.IsEnabledChanged = null;
                    this.IsReadOnlyChanged = null;
                    this.ConfirmedValueUpdated = null;
                    this.FormattedValueUpdated = null;
                    // The handlers and the host are dropped so that the disposed parameter no
                    // longer keeps subscribers or its parent alive. ToString falls back to the
                    // base form from then on.
                    this.Host = null;
                }
            }
            finally
            {
                // The base dispose always runs, even if clearing the state above throws.
                base.Dispose(disposing);
            }
        }

        #endregion IDisposable Members

        #region ToString

        /// <summary>
        /// Helper method used to generate string representation of Parameter instance
        /// </summary>
        /// <returns>string representation of this instance</returns>
        public override string ToString()
        {
            IHostsDeviceParameters host = Host;
            if (host == null)
            {
                return base.ToString();
            }

            System.Text.StringBuilder s = new System.Text.StringBuilder();

            // Value is abstract, so this calls into the derived class. Dispose also leaves Host
            // null, which sends such instances to base.ToString above instead.
            s.Append(host).Append(".").Append(Name).Append("[")
                .Append(Value).Append("]");

            // This reports the effective policy, which shows ReadOnly whenever IsReadOnly is true,
            // rather than the stored field.
            s.Append("[").Append(PropagationPolicy).Append("]");

            if (!IsEnabled)
                s.Append("[disabled]");

            if (!IsActive)
                s.Append("[inactive]");

            if (IsReadOnly)
                s.Append("[read-only]");

            return s.ToString();
        }

        #endregion ToString

        #region Fields

        /// <summary>
        /// Indicates whether the state to be reported for this parameter is currently outdated. If
        /// true, it is the value cached in the device for this parameter that should be reported
        /// on the next update.
        /// </summary>
        bool m_stateOwnershipIsSuspendedForOneUpdate = false;

        /// <summary>
        /// The parent device.
        /// </summary>
        private IHostsDeviceParameters m_host;

        /// <summary>
        /// Trace for this module.
        /// </summary>
        private readonly SeverityTraceSource m_trace;

        /// <summary>
        /// Returns the underlying Network Parameter.
        /// </summary>
        public IONet.Parameters.Parameter NetParameter
        {
            get
            {
                return m_NetParameter;
            }
            protected set
            {
                m_NetParameter = value;
                if(m_NetParameter != null)
                {
                    // Host must be non-null whenever a non-null NetParameter is assigned,
                    // otherwise this throws. Setting null skips this line, which is what Dispose
                    // relies on after or before clearing Host.
                    m_NetParameter.Family = this.Host.Family;
                }
            }
        }


        /// <summary>
        /// A private field for the <see cref="NetParameter"/> property.
        /// </summary>
        private IONet.Parameters.Parameter m_NetParameter = null;

        /// <summary>
        /// A private field for the <see cref="IsActive"/> property.
        /// </summary>
        private bool m_isActive = true;

        /// <summary>
        /// As <see cref="IONet.INameable.Name"/>
        /// </summary>
        private string m_name = null;
        /// <summary>
        /// Parameters start out enabled and active, so the first assignment of false raises the
        /// matching change event.
        /// </summary>
        bool m_isEnabled = true;

        /// <summary>
        /// This is left at the enum's default value until it is set. The getter still reports
        /// ReadOnly whenever IsReadOnly is true.
        /// </summary>
        private IONet.PropagationPolicy m_propagationPolicy;
    
        /// <summary>
        /// Indicated whether requests are temporarily blocked (should only be set in tightly controlled circumstances)
        /// if requests are blocked, then RequestSetValue and RequestResetValue should do nothing.
        /// </summary>
        bool m_requestsBlocked = false;

        /// <summary>
        /// A private field for the <see cref="IsSnapshottable"/> property.
        /// </summary>
        bool m_isSnapshottable = false;

        /// <summary>
        /// A private field for the <see cref="Colour"/> property.
        /// </summary>
        private LedColourType m_colour = default(LedColourType);

        #endregion Fields
    }
}
