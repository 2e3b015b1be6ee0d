/*
 * Binds two meter colour break points, held in the shared settings viewer, to the UI. Entry 0 of
 * MeterBreakPoints is the upper break and entry 1 the lower; Item1 of each is its enabled flag and
 * Item2 its real value. The properties read and write those settings directly, so this view model
 * keeps no copy of the values. ValueChanged handlers subscribed in the constructor turn setting
 * changes into property notifications, and one validation rule per break keeps the upper break
 * strictly above the lower one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.RalneRen.Platform.SettingsViewer;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
	public class MeterColourBreakViewModel : ContainerViewModel
	{
		private List<ValidationRule> upperBreakValidationRules;
		private List<ValidationRule> lowerBreakValidationRules;
		/// <summary>
		/// Each generator formats the display string for one break and is built from that break's
		/// own real-value setting.
		/// </summary>
		private readonly ValueDisplayStringGenerator upperBreakDisplayGenerator;
		private readonly ValueDisplayStringGenerator lowerBreakDisplayGenerator;

		public MeterColourBreakViewModel()
		{
			// In the designer the constructor stops here, so no rules, display generators or
			// setting subscriptions are created and the related fields stay null.
			if (ProcessUtil.IsInDesignMode)
			{
				return;
			}

			UpperBreakValidationRules = new List<ValidationRule>();
			LowerBreakValidationRules = new List<ValidationRule>();

			var upperRule = new DelegateValidationRule();
			upperRule.SetValidator(ValidateUpperBreak);
			UpperBreakValidationRules.Add(upperRule);
			var lowerRule = new DelegateValidationRule();
			lowerRule.SetValidator(ValidateLowerBreak);
			LowerBreakValidationRules.Add(lowerRule);

			upperBreakDisplayGenerator = new ValueDisplayStringGenerator(SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[0].Item2, false);
			lowerBreakDisplayGenerator = new ValueDisplayStringGenerator(SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[1].Item2, false);

			// These subscriptions are the only route by which property notifications reach the
			// view; this class never removes them.
			SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[0].Item1.ValueChanged += OnUpperBreakEnabledChanged;
			SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[0].Item2.ValueChanged += OnUpperBreakChanged;

			SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[1].Item1.ValueChanged += OnLowerBreakEnabledChanged;
			SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[1].Item2.ValueChanged += OnLowerBreakChanged;
		}

		public bool UpperBreakEnabled
		{
			get { return SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[0].Item1.GetBoolValue(); }
			// The setter only sends the value to the setting and raises no notification itself;
			// the view refreshes through OnUpperBreakEnabledChanged when the setting reports the
			// change.
			set
			{
				SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[0].Item1.Send(new BoolValueEventArgs(value));
			}
		}
		public double UpperBreak
		{
			get { return SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[0].Item2.GetRealValue(); }
			set
			{
				SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[0].Item2.Send(new RealValueEventArgs(value));
			}
		}
		public string UpperBreakDisplay
		{
			get
			{
				// Formats the current setting value with the setting's last prepare arguments, so
				// the string follows whatever format the setting last announced.
				return upperBreakDisplayGenerator.FullDisplayString(SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[0].Item2.Value, SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[0].Item2.LastPrepareArgs, null, false);
			}
			set
			{
				// Text that does not parse against the last prepare arguments is dropped without
				// error and the setting is left unchanged; parsed args are sent exactly as the
				// parser returned them.
				if (ValueDisplayStringParser.ParseString(value, SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[0].Item2.LastPrepareArgs, out var parsedValue))
				{
					SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[0].Item2.Send(parsedValue);
				}
			}
		}

		public bool LowerBreakEnabled
		{
			get { return SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[1].Item1.GetBoolValue(); }
			set
			{
				SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[1].Item1.Send(new BoolValueEventArgs(value));
			}
		}
		public double LowerBreak
		{
			get { return SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[1].Item2.GetRealValue(); }
			set
			{
				SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[1].Item2.Send(new RealValueEventArgs(value));
			}
		}
		public string LowerBreakDisplay
		{
			get
			{
				return lowerBreakDisplayGenerator.FullDisplayString(SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[1].Item2.Value,
					SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[1].Item2.LastPrepareArgs, null, false);
			}
			set
			{
				if (ValueDisplayStringParser.ParseString(value, SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[1].Item2.LastPrepareArgs, out var parsedValue))
				{
					SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[1].Item2.Send(parsedValue);
				}
			}
		}

		public List<ValidationRule> UpperBreakValidationRules
		{
			get => upperBreakValidationRules;
			private set => upperBreakValidationRules = value;
		}

		public List<ValidationRule> LowerBreakValidationRules
		{
			get => lowerBreakValidationRules;
			private set => lowerBreakValidationRules = value;
		}

		/// <summary>
		/// The numeric and display properties both derive from the same setting, so both are
		/// announced together.
		/// </summary>
		private void OnUpperBreakChanged(object sender, EventArgs e)
		{
			OnPropertyChanged(nameof(UpperBreak));
			OnPropertyChanged(nameof(UpperBreakDisplay));
		}

		private void OnUpperBreakEnabledChanged(object sender, EventArgs e)
		{
			OnPropertyChanged(nameof(UpperBreakEnabled));
		}

		private void OnLowerBreakChanged(object sender, EventArgs e)
		{
			OnPropertyChanged(nameof(LowerBreak));
			OnPropertyChanged(nameof(LowerBreakDisplay));
		}

		private void OnLowerBreakEnabledChanged(object sender, EventArgs e)
		{
			OnPropertyChanged(nameof(LowerBreakEnabled));
		}

		/// <summary>
		/// Returns null when the text is acceptable and an error message otherwise. The candidate
		/// is parsed with the upper break's current prepare arguments and accepted only if it
		/// yields a real value strictly greater than the current LowerBreak. For example, with
		/// LowerBreak at -20, "-20" is refused and "-19.5" is accepted, provided it parses as a
		/// real value.
		/// </summary>
		private string ValidateUpperBreak(object value)
		{
			var priorValue = SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[0].Item2.LastPrepareArgs as RealPrepareEventArgs;

			// A null value, or prepare arguments that are not RealPrepareEventArgs, falls through
			// to the error message.
			if (null != value && null != priorValue)
			{
				if (ValueDisplayStringParser.ParseString(value.ToString(), priorValue, out var candidate))
				{
					if (candidate is RealValueEventArgs && (candidate as RealValueEventArgs).RealValue > LowerBreak)
						return null;
				}
			}
			return "Not a usable value";
		}

		/// <summary>
		/// Mirrors ValidateUpperBreak: the candidate must parse as a real value strictly below the
		/// current UpperBreak, so two equal breaks are refused by both rules.
		/// </summary>
		private string ValidateLowerBreak(object value)
		{
			var priorValue = SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[1].Item2.LastPrepareArgs as RealPrepareEventArgs;

			if (null != value && null != priorValue)
			{
				if (ValueDisplayStringParser.ParseString(value.ToString(), priorValue, out var candidate))
				{
					if (candidate is RealValueEventArgs && (candidate as RealValueEventArgs).RealValue < UpperBreak)
						return null;
				}
			}
			return "Not a usable value";
		}

		/// <summary>
		/// Adapts a string-returning function to WPF validation: null means valid and any other
		/// string becomes the error content. SetValidator must be called before Validate runs.
		/// </summary>
		private class DelegateValidationRule : ValidationRule
		{
			private Func<object, string> validator;

			public override ValidationResult Validate(object value, CultureInfo cultureInfo)
			{
				var text = validator(value);

				if (null != text)
				{
					return new ValidationResult(false, text);
				}

				return ValidationResult.ValidResult;
			}

			public void SetValidator(Func<object, string> validator)
			{
				this.validator = validator;
			}
		}
	}
}
