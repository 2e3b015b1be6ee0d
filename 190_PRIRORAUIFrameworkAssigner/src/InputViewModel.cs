/*
 * Carries a single value of varying type between the UI and an event assigner control. Writes go
 * out through Send, which picks the ValueEventArgs subclass matching the value's runtime type. A
 * write does not change the stored OutputValue; it only updates when HandleDisplay receives a
 * display event back. HandleDisplay unpacks each known event type into a plain value or keeps the
 * args object itself, and raises a change notification only when the new value differs from the
 * stored one.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Assigner {
    public class InputViewModel : AssignerControlViewModel {
        private static readonly SeverityTraceSource tracer = new SeverityTraceSource("InputViewModel");
        /// <summary>
        /// Holds whatever HandleDisplay last stored: an int, bool, double, string, enum, enum name,
        /// or a whole event args object, depending on the event type received.
        /// </summary>
        private object outputValue;

        public InputViewModel()
        { }

        public object OutputValue {
            get { return outputValue; }
            set {
                // Binding writes go out as a request; the getter keeps returning the previous
                // value until the control echoes a display event.
                Send(value);
            }
        }

        public void Send(object value) {
            // Without an attached assigner control there is nowhere to send, so the value is
            // dropped.
            if (EventAssignerControl == null) {
                return;
            }
            if (value is int) {
                EventAssignerControl.Send(new IntValueEventArgs((int)value));
            } else if (value is bool) {
                EventAssignerControl.Send(new BoolValueEventArgs((bool)value));
            } else if (value is double) {
                EventAssignerControl.Send(new RealValueEventArgs((double)value));
            } else if (value is PathMainSoloFeedPoint) {
                EventAssignerControl.Send(new EnumValueEventArgs<PathMainSoloFeedPoint>((PathMainSoloFeedPoint)value));
            } else if (value is SoloBusToFeed) {
                EventAssignerControl.Send(new EnumValueEventArgs<SoloBusToFeed>((SoloBusToFeed)value));
            } else if (value is SwitchEventType) {
                // Switch events and LED statuses are converted by extension methods rather than
                // wrapped by a constructor.
                EventAssignerControl.Send(((SwitchEventType)value).ToSwitchValueEventArgs());
            } else if (value is LedStatus) {
                EventAssignerControl.Send(((LedStatus)value).ToLedValueEventArgs());
            } else if (value is BankCopyContainer) {
                EventAssignerControl.Send(new BankCopyContainerValueEventArgs((BankCopyContainer)value));
            } else if (value is TileDeleteContainer) {
                EventAssignerControl.Send(new TileDeleteContainerValueEventArgs((TileDeleteContainer)value));
            } else if (value is RegularityRegularValueEventArgs) {
                EventAssignerControl.Send((RegularityRegularValueEventArgs)value);
            } else if (value is MatrixInputValueEventArgs) {
                EventAssignerControl.Send((MatrixInputValueEventArgs)value);
            } else if (value is PhaseScopeMeterType) {
                EventAssignerControl.Send(new EnumValueEventArgs<PhaseScopeMeterType>((PhaseScopeMeterType)value));
            } else if (value is PhaseScopePeakHoldTime) {
                EventAssignerControl.Send(new EnumValueEventArgs<PhaseScopePeakHoldTime>((PhaseScopePeakHoldTime)value));
            } else if (value is PhaseScopeLeqIntegration) {
                EventAssignerControl.Send(new EnumValueEventArgs<PhaseScopeLeqIntegration>((PhaseScopeLeqIntegration)value));
            } else if (value is string) {
                EventAssignerControl.Send(new TextValueEventArgs((string)value));
            } else {
                // Any other runtime type is logged as an error and then fails an assertion.
                tracer.TraceEvent(TraceEventType.Error, 0, "Send asked to send value of unknown type {0}", value.GetType());
                PriroraAssert.Assert(false);
            }
        }

        protected override void HandleDisplay(ValueEventArgs e) {
            var intVa = e as IntValueEventArgs;
            if (intVa != null) {
                var intValue = intVa.IntValue;
                // Equals is called on the boxed int against the stored object, so it is true only
                // when the stored value is also an int of the same value; a previous bool or
                // string always counts as a change and notifies.
                if (!intValue.Equals(outputValue)) {
                    outputValue = intValue;
                    OnPropertyChanged("OutputValue");
                }
            }
            else if (e is BoolValueEventArgs) {
                var boolValue = ((BoolValueEventArgs)e).BoolValue;
                if (!boolValue.Equals(outputValue)) {
                    outputValue = boolValue;
                    OnPropertyChanged("OutputValue");
                }
            }
            else if (e is MatrixBankValueEventArgs) {
                // Matrix bank, regularity, layer position and matrix input events are stored as
                // the args objects themselves, so change detection depends on how those types
                // implement Equals.
                var matrixBankValue = (MatrixBankValueEventArgs)e;
                if (!matrixBankValue.Equals(outputValue)) {
                    outputValue = matrixBankValue;
                    OnPropertyChanged("OutputValue");
                }
            }
            else if (e is RealValueEventArgs) {
                var realValue = ((RealValueEventArgs)e).RealValue;
                if (!realValue.Equals(outputValue)) {
                    outputValue = realValue;
                    OnPropertyChanged("OutputValue");
                }
            }
            else if (e is RegularityRegularValueEventArgs) {
                var regValue = (RegularityRegularValueEventArgs)e;
                if (!regValue.Equals(outputValue)) {
                    outputValue = regValue;
                    OnPropertyChanged("OutputValue");
                }
            }
            else if (e is LedValueEventArgs) {
                // The LED status is reduced to a bool: any status other than Off stores true, so
                // switching between two different lit statuses raises no change.
                var ledValue = ((LedValueEventArgs)e).LedStatus != LedStatus.Off;
                if (!ledValue.Equals(outputValue)) {
                    outputValue = ledValue;
                    OnPropertyChanged("OutputValue");
                }
            }
            else if (e is EnumValueEventArgs<PathMainSoloFeedPoint>) {
                // The typed enum branches keep the enum value itself, so a bound control receives
                // the enum rather than its name.
                var enumValue = ((EnumValueEventArgs<PathMainSoloFeedPoint>)e).EnumValue;
                if (!enumValue.Equals(outputValue)) {
                    outputValue = enumValue;
                    OnPropertyChanged("OutputValue");
                }
            }
            else if (e is EnumValueEventArgs<SoloBusToFeed>) {
                var enumValue = ((EnumValueEventArgs<SoloBusToFeed>)e).EnumValue;
                if (!enumValue.Equals(outputValue)) {
                    outputValue = enumValue;
                    OnPropertyChanged("OutputValue");
                }
            }
            else if (e is EnumValueEventArgs<PhaseScopeMeterType>) {
                var enumValue = ((EnumValueEventArgs<PhaseScopeMeterType>)e).EnumValue;
                if (!enumValue.Equals(outputValue)) {
                    outputValue = enumValue;
                    OnPropertyChanged("OutputValue");
                }
            }
            else if (e is EnumValueEventArgs<PhaseScopePeakHoldTime>) {
                var enumValue = ((EnumValueEventArgs<PhaseScopePeakHoldTime>)e).EnumValue;
                if (!enumValue.Equals(outputValue)) {
                    outputValue = enumValue;
                    OnPropertyChanged("OutputValue");
                }
            }
            else if (e is EnumValueEventArgs<PhaseScopeLeqIntegration>) {
                var enumValue = ((EnumValueEventArgs<PhaseScopeLeqIntegration>)e).EnumValue;
                if (!enumValue.Equals(outputValue)) {
                    outputValue = enumValue;
                    OnPropertyChanged("OutputValue");
                }
            }
            else if (e is LayerPositionValueEventArgs) {
                var layerPositionValue = (LayerPositionValueEventArgs)e;
                if (!layerPositionValue.Equals(outputValue)) {
                    outputValue = layerPositionValue;
                    OnPropertyChanged("OutputValue");
                }
            }
            else if (e is TextValueEventArgs) {
                // Text is compared by calling Equals on the new string, so an equal string already
                // stored raises no notification.
                var textValue = ((TextValueEventArgs)e).TxtValue;
                if (!textValue.Equals(outputValue)) {
                    outputValue = textValue;
                    OnPropertyChanged("OutputValue");
                }
            }
            else if (e is MatrixInputValueEventArgs) {
                var matrixInputValue = (MatrixInputValueEventArgs)e;
                if (!matrixInputValue.Equals(outputValue)) {
                    outputValue = matrixInputValue;
                    OnPropertyChanged("OutputValue");
                }
            }
            else if (e is EnumValueEventArgs) {
                // Enum events not matched by the typed branches above are stored by their
                // EnumValueName string.
                var enumValue = ((EnumValueEventArgs)e).EnumValueName;
                if (!enumValue.Equals(outputValue)) {
                    outputValue = enumValue;
                    OnPropertyChanged("OutputValue");
                }
            }
            else {
                // Unlike an unknown type in Send, an unknown display type is only logged, with no
                // assertion, and OutputValue stays as it was.
                tracer.TraceEvent(TraceEventType.Error, 0, "Display asked to display value of unknown type {0}", e.GetType());
            }
        }

    }
}
