using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UIFramework;
using AttachedCommandBehavior;
using PRIRORA.UtilsLib.Ranges;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIRORA.UIFramework
{
   /// <summary>
   /// Numeric control whose value and knob position are kept in step through Law; the position runs
   /// from MinControlPosition to MaxControlPosition and the value from Minimum to Maximum.
   /// </summary>
   public class RealValueViewModel : PropertyViewModel<double>
   {
      private static readonly SeverityTraceSource s_trace = new GuiSeverityTraceSource("RealValueVM");

      /// <summary>
      /// Gets or sets the mode of operation. If true, ControlPosition/InputValue set from the back-
      /// end will result in a change relative to the current value, rather than a new absolute one.
      /// This will usually be when the user is interacting with the control, but we want to respond
      /// to input coming from elsewhere, e.g. an external crosspoint panel.
      /// </summary>
      /// <remarks>
      /// Example: in delta mode, if a value was incremented twice due to a particular 
      /// input, then the user clicks the up arrow and the value is incremented to a third value, 
      /// this third value will be sent back to us as an input. We should treat it as a delta and 
      /// apply it on top of the existing value, otherwise we'll lose the second value.
      /// </remarks>
      public bool InDeltaMode { get; set; }

      public List<ValidationRule> ValidationRules { get; set; }

      public Action<bool> SendTouchSense { get; set; }

      public const double MinControlPosition = 0d;
      public const double MaxControlPosition = 10d;
      public const double ControlPositionRange = 10d;

      /// <summary>The steps into which a server divides a real function's travel; delta inputs are sent in them.</summary>
      public const int ServerDiscreteResolution = 1000;

      public RealValueViewModel(bool serverValueUnclamped = false)
      {
         ServerValueUnclamped = serverValueUnclamped;
         InitialiseCommands();
         InitialiseValidationRules();
      }

      /// <summary>
      /// Default false. Should generally only be set to true in cases where we need
      /// really fine control over the value. Generally prefer InDeltaMode in cases
      /// where you might otherwise be tempted to set this to true.
      /// For example, Clock Rate with our current NJ has >100Hz of precision so we
      /// need the control value to update from the back-end even while we're not
      /// changing the value ourselves, hence this is true for RO Clock Rate.
      /// </summary>
      public bool ServerValueUnclamped
      {
         get;
         private set;
      }

      public double? LatestValueFromServer
      {
         get;
         private set;
      }

      public bool IsProcessingInput
      {
         get
         {
            return isProcessingInput;
         }
         set
         {
            if (value == isProcessingInput)
               return;
            isProcessingInput = value;
            OnPropertyChanged("IsProcessingInput");
         }
      }

      public double InputValue
      {
         get
         {
            return inputValue;
         }
         set
         {
            // Only the value shown and the knob are clamped to Minimum..Maximum; Value takes the
            // unclamped input, so with a range of -10..10 an input of 15 shows 10 but records 15.
            double newRange = RangeLimitHelper.RangeLimit(value, Minimum, Maximum);
            SetInputValue(newRange);
            SetControlPosition(ValueToControlPosition(newRange));
            Value = value;
         }
      }

      public string DisplayEntryValue
      {
         get
         {
            return displayEntryValue;
         }
         set
         {
            if (displayEntryValue == value)
               return;

            // "OFF" in any case maps to Minimum; any other text has a trailing "dB" removed and goes
            // to double.Parse, which throws on text that is not a number.
            double double_value;
            if (string.Equals(value, "OFF", StringComparison.InvariantCultureIgnoreCase))
            {
               double_value = Minimum;
            }
            else
            {
               // Parsed with the current culture, matching SetDisplayString, so a decimal comma
               // round-trips on cultures that use one.
               string numberText = value.EndsWith("dB", StringComparison.OrdinalIgnoreCase) ? value.Substring(0, value.Length - 2) : value;
               double_value = double.Parse(numberText);
            }
            SetInputValue(double_value);
            SetControlPosition(ValueToControlPosition(double_value));
         }
      }

      public double Minimum
      {
         get
         {
            return minimum;
         }
         private set
         {
            if (value == minimum)
               return;
            minimum = value;
            OnPropertyChanged("Minimum");
            OnMinimumChanged();
            UpdateValidationRange(false);
         }
      }

      public double Maximum
      {
         get
         {
            return maximum;
         }
         private set
         {
            if (value == maximum)
               return;
            maximum = value;
            OnPropertyChanged("Maximum");
            OnMaximumChanged();
            UpdateValidationRange(true);
         }
      }

      public double ValueAtMinimumControlPosition
      {
         get
         {
            if (Law != null)
            {
               return Law.ControlToFunction(MinControlPosition);
            }
            else
            {
               return Minimum;
            }
         }
      }

      public double ValueAtMaximumControlPosition
      {
         get
         {
            if (Law != null)
            {
               return Law.ControlToFunction(MaxControlPosition);
            }
            else
            {
               return Maximum;
            }
         }
      }

      public double TravelMultiplier
      {
         get
         {
            return travelMultiplier;
         }
         set
         {
            if (value == travelMultiplier)
               return;
            travelMultiplier = value;
            OnPropertyChanged("TravelMultiplier");
         }
      }

      /// <summary>
      /// If InfiniteRotationMode is set to true, then the range of the control rotation wraps around. i.e. if you set the control position to a value 
      /// that is greater than its maximum or less than its minimum the control position value will be adjusted to 0 or 10 respectively.
      /// 
      /// For example if control method is set to 'AbsoluteRotation' and travel multiplier is set to '1', then a rotation value of 361% moves the control from 0% to 1%
      /// </summary>
      public bool InfiniteRotationMode
      {
         get
         {
            return infiniteRotationMode;
         }
         set
         {
            if (value == infiniteRotationMode)
               return;
            infiniteRotationMode = value;
            OnPropertyChanged("InfiniteRotationMode");
         }
      }

      public bool TopDownVerticalTravel
      {
         get
         {
            return topDownVerticalTravel;
         }
         set
         {
            if (value == topDownVerticalTravel)
               return;
            topDownVerticalTravel = value;
            OnPropertyChanged("TopDownVerticalTravel");
         }
      }

      public bool CrossesZero
      {
         get
         {
            return crossesZero;
         }
         private set
         {
            if (crossesZero == value)
               return;
            crossesZero = value;
            OnPropertyChanged("CrossesZero");
         }
      }

      /// <summary>Gets or sets the control position, clamping it to the allowable range.</summary>
      public double ControlPosition
      {
         get
         {
            return controlPosition;
         }
         set
         {
            UpdateControlPositionAndValue(value);
         }
      }

      public string DisplayUnits
      {
         get
         {
            return displayUnits;
         }
         set
         {
            if (value == displayUnits)
               return;
            displayUnits = value;
            OnPropertyChanged("DisplayUnits");
         }
      }

      public double ZeroPosition
      {
         get
         {
            return zeroPosition;
         }
         private set
         {
            if (value == zeroPosition)
               return;
            zeroPosition = value;
            OnPropertyChanged("ZeroPosition");
            OnZeroPositionChanged();
         }
      }

      public ILaw Law
      {
         get
         {
            return law;
         }
         set
         {
            //set the law
            law = value;
            // A new law moves the knob to where the last server value falls under it, but not
            // while the user is holding the control.
            double? valueFromBackEnd = LatestValueFromServer;
            if (valueFromBackEnd != null && !IsProcessingInput)
            {
               double vfbe = valueFromBackEnd.Value;
               // When the server value is unclamped it is limited to Minimum..Maximum here before
               // mapping, so the knob stays in range while the value may not.
               if (ServerValueUnclamped) vfbe = RangeLimitHelper.RangeLimit(vfbe, Minimum, Maximum);
               // dont clamp when setting control position
               SetControlPosition(ValueToControlPosition(vfbe));
            }

            OnPropertyChanged("Law");
            OnLawChanged();
            // These two depend on Law, so they are raised whenever it changes.
            OnPropertyChanged("ValueAtMinimumControlPosition");
            OnPropertyChanged("ValueAtMaximumControlPosition");
         }
      }

      public ICommand StartProcessingInputCommand
      {
         get;
         private set;
      }

      public ICommand StopProcessingInputCommand
      {
         get;
         private set;
      }

      public ICommand SetInputValueCommand
      {
         get;
         private set;
      }

      /// <summary>Sets the control position and corresponding input value.</summary>
      protected virtual void UpdateControlPositionAndValue(double newControlPosition)
      {
         // In delta mode the incoming position is a step added to the running total, which
         // StartProcessingInput resets to 0; the total is not clamped, and the input value is not
         // changed here.
         if (InDeltaMode)
         {
            Value = newControlPosition; // still record as value because some consumers depend on this
            requestedControlPosition += newControlPosition;
            SetControlPosition(requestedControlPosition);
            return;
         }

         // Outside delta mode the position is clamped to 0..10 before mapping, so a knob value of
         // 12 behaves as 10.
         double clamped = RangeLimitHelper.RangeLimit(newControlPosition, MinControlPosition, MaxControlPosition);
         double inputValue = ControlPositionToValue(clamped);
         SetInputValue(inputValue);
         SetControlPosition(clamped);
         Value = inputValue;
      }

      private void InitialiseCommands()
      {
         StartProcessingInputCommand = new SimpleCommand() { ExecuteDelegate = ExecuteStartProcessingInput };
         StopProcessingInputCommand = new SimpleCommand() { ExecuteDelegate = ExecuteStopProcessingInput };
         SetInputValueCommand = new SimpleCommand() { ExecuteDelegate = ExecuteSetInputValue };
      }

      private void InitialiseValidationRules()
      {
         ValidationRules = new List<ValidationRule>();
         inputValueValidation = new GUIUtils.Validation.MinMaxDoubleValidationRule
         {
            ValidRange = new GUIUtils.Validation.MinMaxDoubleRangeChecker { Minimum = Minimum, Maximum = Maximum }
         };
         ValidationRules.Add(inputValueValidation);
      }

      protected void SetInputValue(double inputValue)
      {
         // Equal values return early, so no InputValue or InputValueChanged notifications fire for
         // repeat updates.
         if (inputValue == this.inputValue)
            return;

         this.inputValue = inputValue;
         SetDisplayString();
         OnPropertyChanged("InputValue");
         OnInputValueChanged();
      }

      protected void SetDisplayString()
      {
         // "OFF" is shown only when the knob sits exactly at position 0, whatever the value;
         // otherwise the value is rounded to two places, so -3.456 shows as "-3.46dB".
         displayEntryValue = controlPosition == MinControlPosition ? "OFF" : Math.Round(inputValue, 2).ToString(CultureInfo.CurrentCulture) + "dB";
         OnPropertyChanged("DisplayEntryValue");
      }

      protected void SetControlPosition(double controlPosition)
      {
         if (controlPosition == this.controlPosition)
            return;

         this.controlPosition = controlPosition;
         // The display text depends on the position as well as the value, so it is rebuilt here
         // too.
         SetDisplayString();
         OnPropertyChanged("ControlPosition");
         OnControlPositionChanged();
      }

      public double ValueToControlPosition(double value)
      {
         if (Law != null)
         {
            return Law.FunctionToControl(value);
         }
         // With no law every value maps to position 0, which the display then shows as "OFF".
         s_trace.TraceEvent(TraceEventType.Error, 0, "ValueToControlPosition called, but Law is null. Returning MinControlPosition");
         return MinControlPosition;
      }

      public double ControlPositionToValue(double controlPosition)
      {
         if (Law != null)
         {
            return Law.ControlToFunction(controlPosition);
         }
         s_trace.TraceEvent(TraceEventType.Error, 0, "ControlPositionToValue called, but Law is null. Returning Minimum");
         return Minimum;
      }

      public void SetMinimumAndMaximum(double minimum, double maximum)
      {
         Minimum = minimum;
         Maximum = maximum;
         // Called after both bounds are set, because the zero position depends on both.
         UpdateZeroPosition();
      }

      private void UpdateZeroPosition()
      {
         // ZeroPosition is the knob position nearest to 0 dB: the minimum for an all-positive
         // range, the maximum for an all-negative one, and 0 itself when the range spans zero.
         if (Minimum >= 0)
         {
            // Both min and max values are positive
            CrossesZero = false;
            ZeroPosition = ValueToControlPosition(Minimum);
         }
         else if (Maximum <= 0)
         {
            // Both min and max values are negative
            CrossesZero = false;
            ZeroPosition = ValueToControlPosition(Maximum);
         }
         else
         {
            // Min value negative. Max value positive.
            CrossesZero = true;
            ZeroPosition = ValueToControlPosition(0);
         }
      }

      private void UpdateValidationRange(bool maximumChanged)
      {
         // Only the bound that changed is copied into the validation rule, so Minimum and Maximum
         // each update their own side.
         if (maximumChanged)
            inputValueValidation.ValidRange.Maximum = Maximum;
         else
            inputValueValidation.ValidRange.Minimum = Minimum;
      }

      /// <summary>
      /// Called when we receive an event reporting that the post-coerced value is
      /// different from what we are requesting, possibly due to a change in the
      /// available gain steps (eg when toggling a trim) that didn't otherwise
      /// generate a value at our current position. We update ourselves to the value
      /// returned. Note that we can't use this (at least not in its current form)
      /// to respond to calls using an external crosspoint panel.
      /// </summary>
      public void StoreLatestValueFromServer(double valueFromServer)
      {
         LatestValueFromServer = valueFromServer;
         ApplyLatestValueFromServer();
      }

      private void ApplyLatestValueFromServer()
      {
         // Server updates are stored but not applied while the user is holding the control;
         // StopProcessingInput applies the latest one on release.
         if (IsProcessingInput)
            return;

         double? nullableServerValue = LatestValueFromServer;
         if (nullableServerValue == null)
            return;

         SetInputValue(nullableServerValue.Value);
         double controlValue = nullableServerValue.Value;
         if (ServerValueUnclamped) controlValue = RangeLimitHelper.RangeLimit(controlValue, Minimum, Maximum);
         // dont clamp when setting control position
         SetControlPosition(ValueToControlPosition(controlValue));
         Display(InputValue);
      }

      public virtual void StartProcessingInput()
      {
         // Input is not started while the model's InputValidity is InvalidInput, so touch sense is
         // never sent then.
         if (InputValidity != NetworkTypes.InputValidity.InvalidInput)
         {
            requestedControlPosition = 0;
            IsProcessingInput = true;
            SendTouchSense?.Invoke(true);
         }
      }

      public virtual void StopProcessingInput()
      {
         if (IsProcessingInput)
         {
            // Touch sense is released before the held server value is applied, and only if input
            // had started.
            SendTouchSense?.Invoke(false);
            IsProcessingInput = false;
            ApplyLatestValueFromServer();
         }
      }

      public void Reset()
      {
         // Clearing the server value first means that setting Law to null does not move the knob.
         LatestValueFromServer = null;
         Law = null;
         DisplayUnits = string.Empty;
      }

      public event EventHandler MinimumChanged;
      protected virtual void OnMinimumChanged()
      {
         if (MinimumChanged != null)
            MinimumChanged(this, EventArgs.Empty);
      }

      public event EventHandler MaximumChanged;
      protected virtual void OnMaximumChanged()
      {
         if (MaximumChanged != null)
            MaximumChanged(this, EventArgs.Empty);
      }

      public event EventHandler InputValueChanged;
      protected virtual void OnInputValueChanged()
      {
         if (InputValueChanged != null)
            InputValueChanged(this, EventArgs.Empty);
      }

      public event EventHandler ControlPositionChanged;
      protected virtual void OnControlPositionChanged()
      {
         if (ControlPositionChanged != null)
            ControlPositionChanged(this, EventArgs.Empty);
      }

      public event EventHandler ZeroPositionChanged;
      protected virtual void OnZeroPositionChanged()
      {
         if (ZeroPositionChanged != null)
            ZeroPositionChanged(this, EventArgs.Empty);
      }

      public event EventHandler LawChanged;
      protected virtual void OnLawChanged()
      {
         if (LawChanged != null)
            LawChanged(this, EventArgs.Empty);
      }

      private void ExecuteStartProcessingInput(object parameter)
      {
         StartProcessingInput();
      }

      private void ExecuteStopProcessingInput(object parameter)
      {
         StopProcessingInput();
      }

      private void ExecuteSetInputValue(object parameter)
      {
         // Parameters that are not boxed doubles are ignored.
         if (parameter is double)
            InputValue = (double)parameter;
      }

      private double requestedControlPosition = 0;
      private double inputValue;
      private double controlPosition;
      private double zeroPosition;
      private bool isProcessingInput;
      private string displayEntryValue;
      private string displayUnits = string.Empty;
      private double minimum;
      private double maximum;
      private GUIUtils.Validation.MinMaxDoubleValidationRule inputValueValidation;
      private bool infiniteRotationMode;
      private bool topDownVerticalTravel;
      private double travelMultiplier = 1;
      private bool crossesZero;
      private ILaw law;
   }
}
