using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Assigner;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	///     An adaptor class that assigns an on-screen switch (or a hardware button) to step through an enumeration so you can use it for TC enum functions.
	/// </summary>
	/// <typeparam name="TEnum">The enumeration's type.</typeparam>
	public class EnumToSwitch<TEnum> where TEnum : struct
	{
		#region Constructors

		/// <summary>
		///     Override of the Constructor allow a minimalistic definition by using the default CaptionSet ({"----"}), but requestion a CaptionSet to make the scope strictly for Displays.
		/// </summary>
		/// <param name="enumFunctionName">The Fucntion name for the target TC enum function.</param>
		/// <param name="enumFunctionRegularity">The Fucntion regularity for the target TC enum function.</param>
		/// <param name="enumFunctionRegular">The Fucntion regular for the target TC enum function.</param>
		/// <param name="enumFunctionIndex">The Fucntion index for the target TC enum function.</param>
		/// <param name="switchFunctionName">The Fucntion name for the generated switch.</param>
		/// <param name="switchFunctionLegends">The Fucntion name for the generated switch.</param>
		/// <param name="enumValue">The enumeration entry used for the Value that would enables generates the Scope option for Display only Selectors</param>
		/// <param name="enumFunctionLocation">The location the container function is to be assigned to, the default <see cref="AssignerFunctionLocation.ThisContainer" />.</param>
		/// <param name="switchFunctionBaseColour">The base colour,  null meanins the colour should come from the function prepare.</param>
		/// <param name="switchOffValue">The value to select that generates the Off Select option used for Dispaly only Selectors, null leavers choices to the lists the target TC enum function</param>
		/// <param name="allowSwitchOnOff">True if we wish to allow supplimentry On and Off actions to the Display only Selectors</param>
		/// <param name="displayOnly">True to make a switch for a displays only.</param>
		public EnumToSwitch(string enumFunctionName, AssignerRegularity enumFunctionRegularity, int enumFunctionRegular, int enumFunctionIndex, string switchFunctionName, string[] switchFunctionLegends, TEnum enumValue, AssignerFunctionLocation enumFunctionLocation = AssignerFunctionLocation.ThisContainer, LedColourType? switchFunctionBaseColour = null, TEnum? switchOffValue = null, bool allowSwitchOnOff = true, bool displayOnly = false)
			//Use FunctionId constructor.
			: this(
					new FunctionId(enumFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex), switchFunctionName, switchFunctionLegends, new List<TEnum> { enumValue }, null, enumFunctionLocation, switchFunctionBaseColour, enumValue, switchOffValue, allowSwitchOnOff, displayOnly)
		{
		}

		/// <summary>
		///     As the constructor above, for a target enum function given by its id (the screen page menus, 003 and 078):
		///     one switch that selects enumValue.
		/// </summary>
		public EnumToSwitch(FunctionId enumFunctionId, string switchFunctionName, string[] switchFunctionLegends, TEnum enumValue, AssignerFunctionLocation enumFunctionLocation = AssignerFunctionLocation.ThisContainer, LedColourType? switchFunctionBaseColour = null, TEnum? switchOffValue = null, bool allowSwitchOnOff = true, bool displayOnly = false)
			: this(enumFunctionId, switchFunctionName, switchFunctionLegends, new List<TEnum> { enumValue }, null, enumFunctionLocation, switchFunctionBaseColour, enumValue, switchOffValue, allowSwitchOnOff, displayOnly)
		{
		}

		/// <summary>
		///     Override of the Constructor allow a minimalistic definition by using the default CaptionSet ({"----"}), but requestion a CaptionSet to make the scope strictly for Displays.
		/// </summary>
		/// <param name="enumFunctionName">The Fucntion name for the target TC enum function.</param>
		/// <param name="enumFunctionRegularity">The Fucntion regularity for the target TC enum function.</param>
		/// <param name="enumFunctionRegular">The Fucntion regular for the target TC enum function.</param>
		/// <param name="enumFunctionIndex">The Fucntion index for the target TC enum function.</param>
		/// <param name="switchFunctionName">The Fucntion name for the generated switch.</param>
		/// <param name="switchFunctionLegends">The Fucntion name for the generated switch.</param>
		/// <param name="enumValues">A list of enumeration entries to select, default to null for all the enumeration entries.</param>
		/// <param name="switchLedValues">A dictionary of LedValues to display depending on selection (a.k.a. CaptionSet).</param>
		/// <param name="enumFunctionLocation">The location the container function is to be assigned to, the default <see cref="AssignerFunctionLocation.ThisContainer" />.</param>
		/// <param name="switchFunctionBaseColour">The base colour,  null meanins the colour should come from the function prepare.</param>
		/// <param name="switchOnValue">The value to select that generates the On Select option used for Dispaly only Selectors, null leavers choices to the lists the target TC enum function</param>
		/// <param name="switchOffValue">The value to select that generates the Off Select option used for Dispaly only Selectors, null leavers choices to the lists the target TC enum function</param>
		/// <param name="allowSwitchOnOff">True if we wish to allow supplimentry On and Off actions to the Display only Selectors</param>
		/// <param name="displayOnly">True to make a switch for a displays only.</param>
		public EnumToSwitch(string enumFunctionName, AssignerRegularity enumFunctionRegularity, int enumFunctionRegular, int enumFunctionIndex, string switchFunctionName, string[] switchFunctionLegends = null, List<TEnum> enumValues = null, Dictionary<TEnum, LedValueEventArgs> switchLedValues = null, AssignerFunctionLocation enumFunctionLocation = AssignerFunctionLocation.ThisContainer, LedColourType? switchFunctionBaseColour = null, TEnum? switchOnValue = null, TEnum? switchOffValue = null, bool allowSwitchOnOff = true, bool displayOnly = false) :
			//User the FunctionId constructor.
			this(
					new FunctionId(enumFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex), switchFunctionName, switchFunctionLegends, enumValues, switchLedValues, enumFunctionLocation, switchFunctionBaseColour, switchOnValue, switchOffValue, allowSwitchOnOff, displayOnly)
		{
		}

		/// <summary>
		///     Override of the Constructor allow a minimalistic definition by using the default CaptionSet ({"----"}), but requestion a CaptionSet to make the scope strictly for Displays.
		/// </summary>
		/// <param name="enumFunctionId">The Function ID for the target TC enum function.</param>
		/// <param name="switchFunctionName">The Fucntion name for the generated switch.</param>
		/// <param name="switchFunctionLegends">The Fucntion name for the generated switch.</param>
		/// <param name="enumValues">A list of enumeration entries to select, default to null for all the enumeration entries.</param>
		/// <param name="switchLedValues">A dictionary of LedValues to display depending on selection (a.k.a. CaptionSet).</param>
		/// <param name="enumFunctionLocation">The location the container function is to be assigned to, the default <see cref="AssignerFunctionLocation.ThisContainer" />.</param>
		/// <param name="switchFunctionBaseColour">The base colour,  null meanins the colour should come from the function prepare.</param>
		/// <param name="switchOnValue">The value to select that generates the On Select option used for Dispaly only Selectors, null leavers choices to the lists the target TC enum function</param>
		/// <param name="switchOffValue">The value to select that generates the Off Select option used for Dispaly only Selectors, null leavers choices to the lists the target TC enum function</param>
		/// <param name="allowSwitchOnOff">True if we wish to allow supplimentry On and Off actions to the Display only Selectors</param>
		/// <param name="displayOnly">True to make a switch for a displays only.</param>
		public EnumToSwitch(FunctionId enumFunctionId, string switchFunctionName, string[] switchFunctionLegends = null, List<TEnum> enumValues = null, Dictionary<TEnum, LedValueEventArgs> switchLedValues = null, AssignerFunctionLocation enumFunctionLocation = AssignerFunctionLocation.ThisContainer, LedColourType? switchFunctionBaseColour = null, TEnum? switchOnValue = null, TEnum? switchOffValue = null, bool allowSwitchOnOff = true, bool displayOnly = false)
		{
			//Static cached list if we didn't get our own.
			this.m_enumValues = enumValues ?? s_allEnumValues;

			// If there is no user defined CaptionSet an Display Only Switch we then provide one which will make the LED mirror the switch state.
			this.m_switchLedValues = switchLedValues;
			// A caller-supplied caption set always wins; only a display-only switch with none gets
			// a generated one, and every selectable value maps to On so the LED lights whatever is
			// selected.
			if (this.m_switchLedValues == null && displayOnly)
			{
				// ToDictionary throws if the value list holds a duplicate entry, so a caller list
				// with repeats fails here in display-only mode.
				this.m_switchLedValues = this.m_enumValues.ToDictionary(value => value, value => LedValueEventArgs.On);
			}

			// On and Off states
			//if off is turned off we need to do something
			this.m_switchOnValue = allowSwitchOnOff == false ? null : switchOnValue;
			// With allowSwitchOnOff false both targets are cleared, so Option1 and Option2 find
			// null and do nothing, whatever values were passed.
			this.m_switchOffValue = allowSwitchOnOff == false ? null : switchOffValue;

			//If we want to allow the OFF (or ON!) switch but don't have one, we need to get it from its options later
			this.m_findSwitchOnValue = !this.m_switchOnValue.HasValue & allowSwitchOnOff;
			// These flags defer the search to the first Option press; the LED map may hold no
			// usable entry yet, and the search then runs only once.
			this.m_findSwitchOffValue = !this.m_switchOffValue.HasValue & allowSwitchOnOff;

			// Create the assigner control
			var controlName = switchFunctionName + "EnumToSwitchControl";

			// The control is built before the function but assigned last, after both exist, so no
			// event can reach an adaptor that is half built.
			this.m_enumControl = new EnumControl<TEnum>(controlName, enumFunctionId.Regularity, enumFunctionId.Regular, enumFunctionId.Index, this);

			// Fill in the CaptionSet where necessary
			this.m_passOnLegends = switchFunctionLegends == null;
			// A legend set is always passed, even in display-only mode, because the function needs
			// a length; the placeholder fills in when the caller gives none.
			var captionSet = switchFunctionLegends ?? s_defaultLegends;         // We still make a CaptionSet because we'll need the length even during display only mode
			this.m_passOnBaseColour = switchFunctionBaseColour == null;
			// A display-only switch keeps its own input validity; any other switch takes it from
			// the target function on each prepare.
			this.m_passOnInputValidity = !displayOnly;

			// With no LED map the LED lights on press and goes out on release; with a map it shows
			// the entry for the value the target reports back.
			var ledMode = this.m_switchLedValues == null ? LedMode.LedFollowsPress : LedMode.LedFollowsFunction;

			// Create the assigner function
			this.m_switchFunction = new EnumSwitchFunction<TEnum>(switchFunctionName, enumFunctionId.Regularity, enumFunctionId.Regular, enumFunctionId.Index, ledMode, this, captionSet, switchFunctionBaseColour.GetValueOrDefault());

			//Actually assign the control to the function because we store the function's ID from the assignment
			Assigner.TheAssigner.AssignById(this.m_enumControl, enumFunctionId, enumFunctionLocation);
		}

		#endregion

		#region Fields

		/// <summary>
		/// Guards m_currentValue, which display updates and presses can touch from different
		/// threads.
		/// </summary>
		private readonly object m_valueLock = new object();

		private readonly EnumControl<TEnum> m_enumControl;

		private readonly EnumSwitchFunction<TEnum> m_switchFunction;

		/// <summary>
		/// Either the caller's list or the shared static list of every enum entry; neither is
		/// changed here, so sharing the static one is fine.
		/// </summary>
		private readonly List<TEnum> m_enumValues;

		private readonly Dictionary<TEnum, LedValueEventArgs> m_switchLedValues;

		/// <summary>
		/// Starts at default(TEnum), which may not be in m_enumValues; the first press then selects
		/// the first list entry.
		/// </summary>
		private TEnum m_currentValue;

		private readonly bool m_passOnLegends;

		private readonly bool m_passOnBaseColour;

		private readonly bool m_passOnInputValidity;

		private TEnum? m_switchOnValue;

		private TEnum? m_switchOffValue;

		private bool m_findSwitchOnValue;

		private bool m_findSwitchOffValue;

		private static readonly string[] s_defaultLegends = { "----" };

		/// <summary>
		/// Enum.GetValues lists entries in order of their underlying values, and duplicate-valued
		/// names appear more than once.
		/// </summary>
		private static readonly List<TEnum> s_allEnumValues = new List<TEnum>(Enum.GetValues(typeof(TEnum)).Cast<TEnum>());

		/// <summary>
		/// Per-value caches kept for the life of the process and shared by every adaptor with the
		/// same TEnum; each access takes a lock on the dictionary.
		/// </summary>
		private static readonly Dictionary<TEnum, List<TEnum>> s_singleValueLists = new Dictionary<TEnum, List<TEnum>>();

		private static readonly Dictionary<TEnum, Dictionary<TEnum, LedValueEventArgs>> s_singleValueLedValues = new Dictionary<TEnum, Dictionary<TEnum, LedValueEventArgs>>();

		#endregion

		#region Properties

		/// <summary>The AssignerFunction controlled by this adapter.</summary>
		public AssignerFunction SwitchAssignerFunction
		{
			get
			{
				return this.m_switchFunction;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		///     Returns the ON value from the available list if it is set to be automatic
		/// </summary>
		private TEnum? FindSwitchOnValue()
		{
			TEnum? ledValue = null;
			// The ON value is found only when exactly one candidate qualifies; with none or
			// several, null is returned and Option1 does nothing.
			var enumValues = this.m_enumValues.Where(this.IsValidOnValue).ToArray();

			if (enumValues.Length == 1)
			{
				ledValue = enumValues[0];
			}
			return ledValue;
		}

		/// <summary>
		///     Returns the OFF value from the available list if it is set to be automatic
		/// </summary>
		private TEnum? FindSwitchOffValue()
		{
			TEnum? ledValue = null;

			//arguments aren't allowed to be empty set
			var enumValues = this.m_enumValues.Where(this.IsValidOffValue).ToArray();

			// An OFF value is found only when exactly one candidate qualifies: a flashing entry or
			// one missing from the map. Two or more give null.
			if (enumValues.Length == 1)
			{
				ledValue = enumValues[0];
			}
			return ledValue;
		}

		/// <summary>
		///     Switch internal functionality
		/// </summary>
		/// <param name="newValue">The new value.</param>
		protected virtual void EnumValueChanged(TEnum newValue)
		{
			LedValueEventArgs ledValue;

			// If we don't have a list of LedValues, just say LedStatus.Off and then it'll be this control's role to set the LED. Otherwise, retrieve the LedValue depending on what value we've been sent
			if (this.m_switchLedValues == null || !this.m_switchLedValues.TryGetValue(newValue, out ledValue))
			{
				ledValue = LedValueEventArgs.Off;
			}

			// The lock covers only the store; the LED update below runs outside it so a slow
			// display call doesn't block presses.
			lock (this.m_valueLock)
			{
				this.m_currentValue = newValue;
			}

			// In LedFollowsPress mode this call does nothing; that mode's LED comes from presses
			// instead.
			this.m_switchFunction.SetLedValue(ledValue);
		}

		/// <summary>Select the next Entry in the enumeration.</summary>
		/// <param name="originatingSurfaceId">The SurfaceId of the key that generated this switch action.</param>
		protected void SelectNextEnumEntry(short originatingSurfaceId)
		{
			TEnum nextEnumEntry;

			lock (this.m_valueLock)
			{
				//Value isn't yet in list (or it's some weird congfiguration) so make sure we start at the beginning
				if (!this.m_enumValues.Contains(this.m_currentValue))
				{
					// First() throws if the value list is empty, so an empty caller list makes
					// every press fail here.
					nextEnumEntry = this.m_enumValues.First();
				}
				else
				{
					// Example: with 3 entries and the current one at index 2, (2 + 1) % 3 = 0, so
					// the next press wraps to the first entry.
					var i = (this.m_enumValues.IndexOf(this.m_currentValue) + 1) % this.m_enumValues.Count;	// Wraps from the end back to the beginning of the list
					nextEnumEntry = this.m_enumValues.ElementAt(i);
				}
			}

			// The selection is only sent to the target; m_currentValue changes when the target
			// reports back through Display.
			this.SelectEnumEntry(nextEnumEntry, originatingSurfaceId);
		}

		/// <summary>Select a specific Entry in the enumeration.</summary>
		/// <param name="enumEntry">The enum entry.</param>
		/// <param name="originatingSurfaceId">The SurfaceId of the key that generated this switch action.</param>
		protected void SelectEnumEntry(TEnum enumEntry, short originatingSurfaceId)
		{
			this.m_enumControl.SetEnumValue(enumEntry, originatingSurfaceId);
		}

		/// <summary>
		///     Switch internal functionality
		/// </summary>
		/// <param name="prepareData">The prepare data.</param>
		private void ApplyPrepareData(PrepareEventArgs prepareData)
		{
			// Output validity is always passed on; legends, base colour and input validity follow
			// the flags set when the adaptor was built.
			HelperFunctions.PassOnPrepareData(prepareData, this.m_switchFunction, this.m_passOnLegends, this.m_passOnBaseColour, true, this.m_passOnInputValidity);
		}

		/// <summary>
		///     Gets the value that should be on for the ON action.
		/// </summary>
		/// <returns>The value to be selected for On.</returns>
		/// <remarks>Only calculates the value if it has to, then stores the calculation.</remarks>
		public TEnum? GetSwitchOnValue()
		{
			// The result is cached after the first call, even when null, so a later change to the
			// LED map doesn't bring the search back.
			if (this.m_findSwitchOnValue)
			{
				this.m_switchOnValue = this.FindSwitchOnValue();
				this.m_findSwitchOnValue = false;
			}
			return this.m_switchOnValue;
		}

		/// <summary>
		///     Gets the value that should be set for the OFF action.
		/// </summary>
		/// <returns>The value to be selected for Off.</returns>
		/// <remarks>Only calculates the value if it has to, then stores the calculation.</remarks>
		public TEnum? GetSwitchOffValue()
		{
			if (this.m_findSwitchOffValue)
			{
				this.m_switchOffValue = this.FindSwitchOffValue();
				this.m_findSwitchOffValue = false;
			}
			return this.m_switchOffValue;
		}

		/// <summary>
		/// Return (and if necessary create) a list holding only the given value
		/// </summary>
		/// <param name="value">The key for the dictionary</param>
		/// <returns>The list</returns>
		private static List<TEnum> GetSingleValueList(TEnum value)
		{
			lock (s_singleValueLists)
			{
				// Returns the same list instance for a given value each time, so callers must not
				// change it.
				if (s_singleValueLists.TryGetValue(value, out var output))
				{
					return output;
				}

				var list = new List<TEnum> { value };
				s_singleValueLists.Add(value, list);
				return list;
			}
		}

		/// <summary>
		/// Return (and if necessary create) a dictionary of LedValues to switch between
		/// </summary>
		/// <param name="value">The key for the dictionary</param>
		/// <returns>The dictionary</returns>
		private static Dictionary<TEnum, LedValueEventArgs> GetSingleValueLedValues(TEnum value)
		{
			lock (s_singleValueLedValues)
			{
				if (s_singleValueLedValues.TryGetValue(value, out var output))
				{
					return output;
				}

				// The single value maps to On, so the LED lights only while that value is
				// selected.
				var dictionary = new Dictionary<TEnum, LedValueEventArgs> { { value, LedValueEventArgs.On } };
				s_singleValueLedValues.Add(value, dictionary);
				return dictionary;
			}
		}

		/// <summary>
		///     Works out if the value in question is acceptable for ON if AllowOnOff = true
		/// </summary>
		/// <param name="value">The value in question</param>
		/// <returns>True if it is acceptable, false otherwise</returns>
		private bool IsValidOnValue(TEnum value)
		{
			// If we know the Status and it isn't Flash, it's okay to switch by Flashing: otherwise we will want to use the first valid value (which is whatever got passed in)
			return this.m_switchLedValues != null && this.m_switchLedValues.ContainsKey(value) && this.m_switchLedValues[value].LedStatus != LedStatus.Flash;
		}

		/// <summary>
		///     Works out if the value in question is acceptable for OFF if AllowOnOff = true
		/// </summary>
		/// <param name="value">The value in question</param>
		/// <returns>True if it is acceptable, false otherwise</returns>
		private bool IsValidOffValue(TEnum value)
		{
			// If we know the Status and it's Flash, it's okay to switch by Flashing; or if we just don't have an idea what the LedStatus should be, it's okay because the last one can be off
			return this.m_switchLedValues != null && (this.m_switchLedValues.ContainsKey(value) && this.m_switchLedValues[value].LedStatus == LedStatus.Flash || !this.m_switchLedValues.ContainsKey(value));
		}

		#endregion

		#region Nested type: EnumControl

		/// <summary>
		///     A Control to generate assigner events for setting an enum to match.
		/// </summary>
		/// <typeparam name="TConEnum">The enumeration to transmit via events.</typeparam>
		// No-one needs to know about this child of EnumToSwitch, so we nest it.
		protected class EnumControl<TConEnum> : AssignerControl where TConEnum : struct
		{
			#region Constructors

			/// <summary>Constructor creating a control with dynamic ID.</summary>
			/// <param name="controlName">Name of the control.</param>
			/// <param name="controlRegularity">The control regularity.</param>
			/// <param name="controlRegular">The control regular.</param>
			/// <param name="controlIndex">Index of the control.</param>
			/// <param name="adaptor">The adaptor to which to pass all control events.</param>
			public EnumControl(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, EnumToSwitch<TConEnum> adaptor) : base(controlName, controlRegularity, controlRegular, controlIndex)
			{
				this.m_adaptor = adaptor;
			}

			#endregion

			#region Fields

			private readonly EnumToSwitch<TConEnum> m_adaptor;

			#endregion

			#region Methods

			/// <summary>
			///     Implementation of AssignerControl.Display
			/// </summary>
			/// <param name="e">The display data.</param>
			public override void Display(ValueEventArgs e)
			{
				// Don't really need to check this but let's do it anyway to double-check.
				if (!(e is EnumValueEventArgs<TConEnum> enumValue))
				{
					// The wrong type is logged and ignored, leaving the current value and LED
					// unchanged.
					global::Assigner.EnumToSwitchLogging.Trace.TraceEvent(TraceEventType.Error, 0, "EnumToSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(EnumValueEventArgs<TConEnum>));
					return;
				}
				this.m_adaptor.EnumValueChanged(enumValue.EnumValue);
			}

			/// <summary>
			///     Implementation of AssignerControl.Prepare
			/// </summary>
			/// <param name="e">The prepare data.</param>
			public override void Prepare(PrepareEventArgs e)
			{
				this.m_adaptor.ApplyPrepareData(e);
			}

			/// <summary>
			///     Sends the new enum value to the assigned function.
			/// </summary>
			/// <param name="newValue">The new value.</param>
			/// <param name="originatingSurfaceId">The SurfaceId of the key that generated this switch action.</param>
			public void SetEnumValue(TConEnum newValue, short originatingSurfaceId)
			{
				// The SurfaceId travels with the event so the surface that made the change can be
				// told apart.
				this.Send(new EnumValueEventArgs<TConEnum>(newValue, originatingSurfaceId));
			}

			#endregion
		}

		#endregion

		#region Nested type: EnumSwitchFunction

		/// <summary>
		///     A function to step forward through a selected enum, as well as Enum On and Enum Off is Null's passed in..
		/// </summary>
		/// <typeparam name="TFuncEnum">The type of the enumeration to add to.</typeparam>
		// No-one needs to know about this child of EnumToSwitch, so we nest it.
		protected class EnumSwitchFunction<TFuncEnum> : AssignerFunction
			where TFuncEnum : struct
		{
			#region Constructors

			/// <summary>
			///     Base constructor.
			/// </summary>
			/// <param name="functionToCreateName">Name of the function to create.</param>
			/// <param name="functionToCreateRegularity">The function to create regularity.</param>
			/// <param name="functionToCreateRegular">The function to create regular.</param>
			/// <param name="functionToCreateIndex">Index of the function to create.</param>
			/// <param name="ledMode">The led mode.</param>
			/// <param name="adaptor">The adaptor to which to pass all control events.</param>
			/// <param name="legends">Legends to use. 4 is recommended.</param>
			/// <param name="baseColour">The base colour.</param>
			public EnumSwitchFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, LedMode ledMode, EnumToSwitch<TFuncEnum> adaptor, string[] legends, LedColourType baseColour)
				: base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.None, LedValueEventArgs.Off, InputValidity.Accept, OutputValidity.Off, DisplayUnits.Integer, baseColour, true)
			{
				this.m_adaptor = adaptor;
				this.m_ledMode = ledMode;
				// The legends are set at construction; ApplyPrepareData may replace them later
				// when the adaptor passes legends on.
				this.AddLegends(legends);
			}

			#endregion

			#region Properties

			/// <summary>
			/// A number of chars to allow for Short Legends
			/// </summary>
			public const int ShortLegendLength = 4;

			#endregion

			#region Fields

			private readonly EnumToSwitch<TFuncEnum> m_adaptor;
			private readonly LedMode m_ledMode;

			#endregion

			#region Methods

			/// <summary>
			/// Function Handler.
			/// </summary>
			/// <param name="e">The ValueEventArgs.</param>
			protected internal override void Input(ValueEventArgs e)
			{
				// First, determine if this is really a function event
				if (!(e is SwitchValueEventArgs funcValue))
				{
					global::Assigner.EnumToSwitchLogging.Trace.TraceEvent(TraceEventType.Error, 0, "EnumToSwich.Function.Input() called, but value isn't SwitchValueEventArgs");
					return;
				}

				// We want to be able to record which surface cased this request, so surfaces can ignore commands from them
				var originatingSurfaceId = funcValue.SurfaceId;

				// Parse out what function it is. Only do anything if it's one of the four we know about.
				switch (funcValue.SwitchValue)
				{
					case SwitchEventType.Press:
						// If it was the regular press, we advance the value and send off the On LED.
						this.m_adaptor.SelectNextEnumEntry(originatingSurfaceId);
						// The value is stepped before the LED is lit; in LedFollowsFunction mode
						// the LED waits for the target to report back.
						if (this.m_ledMode == LedMode.LedFollowsPress)
						{
							this.SendToDisplays(LedValueEventArgs.On);
						}
						break;
					case SwitchEventType.Release:

						//Only if we're following the user's lead, otherwise SetLedValue will do it for us
						if (this.m_ledMode == LedMode.LedFollowsPress)
						{
							this.SendToDisplays(LedValueEventArgs.Off);
						}
						break;
					// Option1 and Option2 select the resolved ON or OFF value and do nothing when
					// it resolves to null.
					case SwitchEventType.Option1:
						var onValue = this.m_adaptor.GetSwitchOnValue();
						if (onValue != null)
						{
							this.m_adaptor.SelectEnumEntry((TFuncEnum)onValue, originatingSurfaceId);
						}
						break;
					case SwitchEventType.Option2:
						var offValue = this.m_adaptor.GetSwitchOffValue();
						if (offValue != null)
						{
							this.m_adaptor.SelectEnumEntry((TFuncEnum)offValue, originatingSurfaceId);
						}
						break;
				}
			}

			/// <summary>
			///     Handling of flash control from button depressed state
			/// </summary>
			/// <param name="ledValue">Led value from Button</param>
			public void SetLedValue(LedValueEventArgs ledValue)
			{
				// In LedFollowsPress mode the target's reported state never drives the LED, so
				// press handling keeps full control.
				if (this.m_ledMode == LedMode.LedFollowsFunction)
				{
					this.SendToDisplays(ledValue);
				}
			}

			#endregion
		}

		#endregion

		#region Nested type: LedMode

		/// <summary>
		/// Type of Led Control
		/// </summary>
		protected enum LedMode
		{
			/// <summary>
			/// This control resets it's own LED
			/// </summary>
			LedFollowsPress = 0,

			/// <summary>
			/// This control's LED follows the value reported by the assigned control
			/// </summary>
			LedFollowsFunction = 1
		};

		#endregion
	}
}
