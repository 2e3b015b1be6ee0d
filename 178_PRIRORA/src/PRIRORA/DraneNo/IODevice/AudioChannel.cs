/*
 * Keeps a device channel's name and label parameters in step with its routing channel and pushes a
 * combined display name. A label edit raises ValueUpdated on LabelParameter; the handler asks a
 * subclass to set or remove the label, and on failure it feeds the old value back into the
 * parameter. RefreshLabel pulls the current name and label from GenerateName and GenerateLabel,
 * which subclasses override. Edits are handled only between calls to RegisterForLabelChanges and
 * UnregisterForLabelChanges.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PRIRORA.IONet;
using PRIRORA.IONet.Parameters;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;

namespace PRIRORA.DraneNo.IODevice
{
    public abstract class AudioChannel : DanteDeviceIO, INamed, IMeterable
    {
        public abstract StringDeviceParameter NameParameter { get; }

        public abstract StringDeviceParameter LabelParameter { get; }

        public abstract bool RequestSetLabel( string newLabel, Action actionOnFailure );

        public abstract bool RequestRemoveLabel( Action actionOnFailure );

        protected AudioChannel( IProvidesChannelDomains domainsProvider )
            : base( domainsProvider )
        {
            // The base constructor has already filled DeviceParameters, so the first meter slot
            // and overload flag parameters can be picked here; either is null when none exists.
            this.MeterSlotParameter = this.DeviceParameters.OfType<MeterSlotDeviceParameter>().FirstOrDefault();
            this.SignalOverloadFlagParameter = this.DeviceParameters.OfType<SignalOverloadFlagDeviceParameter>().FirstOrDefault();

            // Links the overload flag to the meter slot just found, so it has to run after both
            // lookups.
            this.OnMeterSlotParameterSet();
        }

        public virtual void RegisterForLabelChanges()
        {
            var labelParameter = this.LabelParameter;

            if( labelParameter != null )
                labelParameter.ValueUpdated += this.LabelParameter_ValueUpdated;
        }

        public virtual void UnregisterForLabelChanges()
        {
            var labelParameter = this.LabelParameter;

            if( labelParameter != null )
                labelParameter.ValueUpdated -= this.LabelParameter_ValueUpdated;
        }

        private void LabelParameter_ValueUpdated( object sender, ParameterValueUpdatedEventArgs<string> e )
        {
            Action actionOnFailure = () => this.LabelChangeRequestFailed( e.OldValue );

            if( e?.Value != null )
            {
                // An empty string removes the label and any other string sets it. If no request
                // could be issued, the old value is restored about 25 ms later on a continuation
                // instead of inline. Failures reported later arrive through the request callback.
                if( !( e.Value.Length == 0 ? this.RequestRemoveLabel( actionOnFailure ) : this.RequestSetLabel( e.Value, actionOnFailure ) ) )
                    Task.Delay( 25 ).ContinueWith( _ => actionOnFailure() );
            }
        }

        protected void LabelChangeRequestFailed( string oldValue )
        {
            this.LabelParameter?.ProcessNativeValue( oldValue );
        }

        public void RefreshName()
        {
            this.NameParameter?.ProcessNativeValue( this.GenerateName() );
        }

        public void RefreshLabel()
        {
            if( this.LabelParameter != null )
            {
                var name = this.GenerateName();
                var label = this.GenerateLabel();

                LabelParameter.ProcessNativeValue( label );

                // The label is appended only when it adds something. With Number 3, a label of "",
                // "3" or the name itself pushes "3", while "Kick" pushes "3: Kick".
                if( string.IsNullOrEmpty( label ) || ( uint.TryParse( label, out var intLabel ) && intLabel == this.Number ) || label.Equals( name ) )
                    PushComponentName( name );
                else
                    PushComponentName( $"{name}: {label}" );
            }
        }

        protected virtual string GenerateName()
        {
            return this.Number.ToString( CultureInfo.InvariantCulture );
        }

        protected virtual string GenerateLabel()
        {
            return string.Empty;
        }

        public MeterSlotDeviceParameter MeterSlotParameter { get; protected set; }

        public SignalOverloadFlagDeviceParameter SignalOverloadFlagParameter { get; protected set; }

        private void OnMeterSlotParameterSet()
        {
            var flagParam = this.SignalOverloadFlagParameter;

            if( flagParam != null )
                flagParam.MeterSlotParameter = this.MeterSlotParameter;
        }
    }
}
