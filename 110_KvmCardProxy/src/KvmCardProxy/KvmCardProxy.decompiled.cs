/*
 * Keeps track of which video source is on a KVM's left and right screens, and of which external
 * switching option is selected, if any. Trigger buttons change that state: a CallExternalFunction
 * for each switching option and a ReturnToInternalFunction for each internal screen type. Nearly
 * every state change ends in UpdateTheKvm. UpdateTheKvm turns the screen pair into one
 * KvmFunctions command, sends it through the command function and then refreshes the button LEDs.
 * A connection function carries the KVM's connection flags in. Those flags enable or disable the
 * external buttons and fall back to the default internal layout when a displayed external source
 * disappears.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace KvmCardProxy
{
	internal class StreamProviderPaneEditor
	{
		/// <summary>
		/// Output-only function that carries KvmFunctions commands to the KVM. It is built with
		/// TwoInternalInputs1AtLeft2AtRight, the same command that UpdateTheKvm uses when no screen
		/// pair matches.
		/// </summary>
		private class KvmCommandFunction : AssignerFunction
		{
			public KvmCommandFunction(AssignerRegularity regularity, int regular)
				: base("KVM Command Function", regularity, regular, 0, DisplayAs.KvmFunctionsFirst, new EnumValueEventArgs<KvmFunctions>(KvmFunctions.TwoInternalInputs1AtLeft2AtRight), InputValidity.OnlyOneInput, OutputValidity.AllOutputs, DisplayUnits.Teranet, LedColourType.Independent, paintToCanvas: true)
			{
			}

			protected override void Input(ValueEventArgs e)
			{
				// Nothing should arrive on this function, so any input is only logged as an error
				// and is otherwise ignored.
				traceSource.TraceEvent(TraceEventType.Error, 0, "KvmCommandFunction: Not expecting input. Got {0}", e);
			}
		}

		/// <summary>
		/// Receives the KVM's display-connection flags and passes each value to the owning editor's
		/// KvmConnectionInput.
		/// </summary>
		private class KvmConnectionFunction : AssignerFunction
		{
			private readonly StreamProviderPaneEditor owner;

			public KvmConnectionFunction(StreamProviderPaneEditor owner, AssignerRegularity regularity, int regular)
				: base("KVM Connection Function", regularity, regular, 0, DisplayAs.AtoB, null, InputValidity.OnlyAllConnectedInputs, OutputValidity.OnlyOneOutput, DisplayUnits.Teranet, LedColourType.Independent, paintToCanvas: true)
			{
				this.owner = owner;
			}

			protected override void Input(ValueEventArgs e)
			{
				owner.KvmConnectionInput(e);
			}
		}

		/// <summary>
		/// Trigger button for one external switching option. Each press calls the owner's
		/// CallExternal, which toggles that option on or off.
		/// </summary>
		private class CallExternalFunction : TriggerSwitchAssignerFunction
		{
			private readonly StreamProviderPaneEditor owner;

			private readonly ExtSwitchingOption option;

			/// <summary>
			/// Button legend text for each switching option. The constructor indexes this table
			/// directly, so a new ExtSwitchingOption member with no entry here throws
			/// KeyNotFoundException when the editor is built.
			/// </summary>
			private static readonly Dictionary<ExtSwitchingOption, string[]> Legends = new Dictionary<ExtSwitchingOption, string[]>
			{
				{
					ExtSwitchingOption.UserPc1ToLeft,
					new string[1] { "PC1 Left" }
				},
				{
					ExtSwitchingOption.UserPc1ToRight,
					new string[1] { "PC1 Right" }
				},
				{
					ExtSwitchingOption.UserPc2ToLeft,
					new string[1] { "PC2 Left" }
				},
				{
					ExtSwitchingOption.UserPc2ToRight,
					new string[1] { "PC2 Right" }
				},
				{
					ExtSwitchingOption.AuxInputToLeft,
					new string[1] { "Aux Left" }
				},
				{
					ExtSwitchingOption.AuxInputToRight,
					new string[1] { "Aux Right" }
				},
				{
					ExtSwitchingOption.KeyboardAndMouseToUserPc1,
					new string[1] { "KB to PC1" }
				}
			};

			public CallExternalFunction(ExtSwitchingOption option, StreamProviderPaneEditor owner)
				: base("Call" + option, owner.regularity, owner.regular, 0, null, null, LedStatus.On, LedColourType.Independent, null)
			{
				this.owner = owner;
				this.option = option;
				AddLegends(Legends[option]);
			}

			protected override void TriggerInput()
			{
				owner.CallExternal(option);
			}
		}

		/// <summary>
		/// Trigger button for one KvmInternalScreenType value. Each press hands that value to the
		/// owner's ReturnToInternalScreen.
		/// </summary>
		private class ReturnToInternalFunction : TriggerSwitchAssignerFunction
		{
			private readonly StreamProviderPaneEditor owner;

			private readonly KvmInternalScreenType screenType;

			public ReturnToInternalFunction(KvmInternalScreenType screenType, StreamProviderPaneEditor owner)
				: base("ReturnTo" + screenType, owner.regularity, owner.regular, 0, null, null, LedStatus.On, LedColourType.Independent, null)
			{
				this.owner = owner;
				this.screenType = screenType;
			}

			protected override void TriggerInput()
			{
				owner.ReturnToInternalScreen(screenType);
			}
		}

		/// <summary>
		/// Every member gets its own CallExternalFunction. Only the first six members move a screen
		/// to an external input. KeyboardAndMouseToUserPc1 leaves both screens internal and changes
		/// only the command chosen for the two internal layouts.
		/// </summary>
		private enum ExtSwitchingOption
		{
			UserPc1ToLeft,
			UserPc1ToRight,
			UserPc2ToLeft,
			UserPc2ToRight,
			AuxInputToLeft,
			AuxInputToRight,
			KeyboardAndMouseToUserPc1
		}

		/// <summary>
		/// Both values are passed to every function this editor creates and are printed by
		/// ListConnection.
		/// </summary>
		private readonly AssignerRegularity regularity;

		private readonly int regular;

		private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("KvmControl");

		private const KvmVideoInputType DefaultLeftScreen = KvmVideoInputType.LocalInput;

		private const KvmVideoInputType DefaultRightScreen = KvmVideoInputType.User1Input;

		private KvmCommandFunction kvmCommandFunction;

		/// <summary>
		/// This field has no initializer, so it starts at the enum's zero value until the first
		/// state change. The right screen starts at User1Input.
		/// </summary>
		private KvmVideoInputType leftScreen;

		private KvmVideoInputType rightScreen = KvmVideoInputType.User1Input;

		/// <summary>
		/// The selected external switching option, or null when none is selected. Pressing the same
		/// option twice clears it again.
		/// </summary>
		private ExtSwitchingOption? externalOption;

		/// <summary>
		/// Maps each switching option to its button. KvmConnectionInput uses it for button validity
		/// and UpdateTheExternalScreenLights uses it for the LEDs.
		/// </summary>
		private readonly Dictionary<ExtSwitchingOption, CallExternalFunction> externalFunctions = new Dictionary<ExtSwitchingOption, CallExternalFunction>();

		public StreamProviderPaneEditor(AssignerRegularity regularity, int regular)
		{
			this.regularity = regularity;
			this.regular = regular;
			CreateKvmConnectionFunction();
			CreateCallExternalFunctions();
			CreateReturnToInternalFunctions();
			// The command function and the external buttons must exist before UpdateTheKvm.
			// UpdateTheKvm sends through kvmCommandFunction and then walks externalFunctions.
			CreateKvmCommandFunction();
			UpdateTheKvm();
		}

		private void CreateKvmCommandFunction()
		{
			kvmCommandFunction = new KvmCommandFunction(regularity, regular);
		}

		private void CreateKvmConnectionFunction()
		{
			// The instance is not stored in a field. Its input reaches this editor through the
			// owner reference it holds.
			new KvmConnectionFunction(this, regularity, regular);
		}

		private void KvmConnectionInput(ValueEventArgs args)
		{
			// Any value that is not a KvmDisplayConnections flags value is logged and dropped, and
			// button validity stays unchanged.
			if (!(args is EnumValueEventArgs<Enums.KvmDisplayConnections> connections))
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "Expected a KvmDisplayConnections Enum");
				return;
			}
			traceSource.TraceInformation("Got value {0} from the KVM", connections.EnumValue);
			bool auxConnected = connections.EnumValue.HasFlag(Enums.KvmDisplayConnections.ExtInput);
			bool user1Connected = connections.EnumValue.HasFlag(Enums.KvmDisplayConnections.User1Input);
			bool user2Connected = connections.EnumValue.HasFlag(Enums.KvmDisplayConnections.User2Input);
			// A source is treated as lost only while an external option is selected. Aux feeds
			// DisplayPort, user PC 1 feeds Hdmi and user PC 2 feeds DisplayPort2. For example,
			// with UserPc1ToRight selected, the right screen on Hdmi and the User1Input flag
			// cleared, both screens revert to LocalInput/User1Input and
			// TwoInternalInputs1AtLeft2AtRight is sent. After the first reset, neither screen
			// holds an external input, so the later checks do not fire again.
			if (externalOption.HasValue)
			{
				if (!auxConnected && (leftScreen == KvmVideoInputType.DisplayPort || rightScreen == KvmVideoInputType.DisplayPort))
				{
					externalOption = null;
					ReturnToDefaultInternalAction();
				}
				if (!user1Connected && (leftScreen == KvmVideoInputType.Hdmi || rightScreen == KvmVideoInputType.Hdmi))
				{
					externalOption = null;
					ReturnToDefaultInternalAction();
				}
				if (!user2Connected && (leftScreen == KvmVideoInputType.DisplayPort2 || rightScreen == KvmVideoInputType.DisplayPort2))
				{
					externalOption = null;
					ReturnToDefaultInternalAction();
				}
			}
			// Each external button is enabled only while its source is connected. The
			// KeyboardAndMouseToUserPc1 button's validity is never changed here.
			externalFunctions[ExtSwitchingOption.UserPc1ToLeft].SetValidity(user1Connected);
			externalFunctions[ExtSwitchingOption.UserPc1ToRight].SetValidity(user1Connected);
			externalFunctions[ExtSwitchingOption.UserPc2ToLeft].SetValidity(user2Connected);
			externalFunctions[ExtSwitchingOption.UserPc2ToRight].SetValidity(user2Connected);
			externalFunctions[ExtSwitchingOption.AuxInputToLeft].SetValidity(auxConnected);
			externalFunctions[ExtSwitchingOption.AuxInputToRight].SetValidity(auxConnected);
		}

		private void CreateCallExternalFunctions()
		{
			// One button is created per enum member, in enum order, and each button is registered
			// under its option.
			foreach (ExtSwitchingOption value in Enum.GetValues(typeof(ExtSwitchingOption)))
			{
				externalFunctions.Add(value, new CallExternalFunction(value, this));
			}
		}

		private void CreateReturnToInternalFunctions()
		{
			foreach (object value in Enum.GetValues(typeof(KvmInternalScreenType)))
			{
				new ReturnToInternalFunction((KvmInternalScreenType)value, this);
			}
		}

		/// <summary>
		/// This resets both screens to the two internal sources, clears any external option and
		/// pushes the result to the KVM at once.
		/// </summary>
		private void ReturnToDefaultInternalAction()
		{
			traceSource.TraceEvent(TraceEventType.Information, 0, "ReturnToDefaultInternalAction: Returning to two internal screens.");
			leftScreen = KvmVideoInputType.LocalInput;
			rightScreen = KvmVideoInputType.User1Input;
			externalOption = null;
			UpdateTheKvm();
		}

		/// <summary>
		/// This turns the current (left, right) pair into one KvmFunctions command, sends it, then
		/// refreshes the LEDs. Any pair not listed below is logged as an error, but the default
		/// TwoInternalInputs1AtLeft2AtRight is still sent.
		/// </summary>
		private void UpdateTheKvm()
		{
			traceSource.TraceEvent(TraceEventType.Information, 0, "UpdateTheKvm: Screens: [L:{0}] | [R:{1}]", leftScreen, rightScreen);
			KvmFunctions kvmFunctions = KvmFunctions.TwoInternalInputs1AtLeft2AtRight;
			if (leftScreen == KvmVideoInputType.LocalInput && rightScreen == KvmVideoInputType.User1Input)
			{
				// With both screens internal, KeyboardAndMouseToUserPc1 only changes which command
				// is sent. From the defaults, pressing that button sends
				// InternalInputToOneAndExtInputToTwo.
				if (externalOption == ExtSwitchingOption.KeyboardAndMouseToUserPc1)
				{
					kvmFunctions = KvmFunctions.InternalInputToOneAndExtInputToTwo;
				}
				else
				{
					kvmFunctions = KvmFunctions.TwoInternalInputs1AtLeft2AtRight;
				}
			}
			else if (leftScreen == KvmVideoInputType.LocalInput && rightScreen == KvmVideoInputType.DisplayPort)
			{
				kvmFunctions = KvmFunctions.InternalToLeftAndExt1ToRight;
			}
			else if (leftScreen == KvmVideoInputType.LocalInput && rightScreen == KvmVideoInputType.Hdmi)
			{
				kvmFunctions = KvmFunctions.InternalToLeftAndUser1ToRight;
			}
			else if (leftScreen == KvmVideoInputType.LocalInput && rightScreen == KvmVideoInputType.DisplayPort2)
			{
				kvmFunctions = KvmFunctions.InternalToLeftAndUser2ToRight;
			}
			else if (leftScreen == KvmVideoInputType.User1Input && rightScreen == KvmVideoInputType.LocalInput)
			{
				if (externalOption == ExtSwitchingOption.KeyboardAndMouseToUserPc1)
				{
					kvmFunctions = KvmFunctions.InternalInputToTwoAndExtInputToOne;
				}
				else
				{
					kvmFunctions = KvmFunctions.TwoInternalInputs1AtRight2AtLeft;
				}
			}
			else if (leftScreen == KvmVideoInputType.User1Input && rightScreen == KvmVideoInputType.DisplayPort)
			{
				kvmFunctions = KvmFunctions.Ext1InputToOneAndOtherInternalToTwo;
			}
			else if (leftScreen == KvmVideoInputType.User1Input && rightScreen == KvmVideoInputType.Hdmi)
			{
				kvmFunctions = KvmFunctions.User1ToLeftAndOtherInternalToRight;
			}
			else if (leftScreen == KvmVideoInputType.User1Input && rightScreen == KvmVideoInputType.DisplayPort2)
			{
				kvmFunctions = KvmFunctions.User2ToLeftAndOtherInternalToRight;
			}
			else if (leftScreen == KvmVideoInputType.DisplayPort && rightScreen == KvmVideoInputType.LocalInput)
			{
				kvmFunctions = KvmFunctions.Ext1ToLeftAndOtherInternalToRight;
			}
			else if (leftScreen == KvmVideoInputType.Hdmi && rightScreen == KvmVideoInputType.LocalInput)
			{
				kvmFunctions = KvmFunctions.User1ToLeftAndInternalToRight;
			}
			else if (leftScreen == KvmVideoInputType.DisplayPort2 && rightScreen == KvmVideoInputType.LocalInput)
			{
				kvmFunctions = KvmFunctions.User2ToLeftAndInternalToRight;
			}
			else if (leftScreen == KvmVideoInputType.DisplayPort && rightScreen == KvmVideoInputType.User1Input)
			{
				kvmFunctions = KvmFunctions.Ext1ToLeftAndInternalToRight;
			}
			else if (leftScreen == KvmVideoInputType.Hdmi && rightScreen == KvmVideoInputType.User1Input)
			{
				kvmFunctions = KvmFunctions.User1ToLeftAndOtherExtToRight;
			}
			else if (leftScreen == KvmVideoInputType.DisplayPort2 && rightScreen == KvmVideoInputType.User1Input)
			{
				kvmFunctions = KvmFunctions.User2ToLeftAndOtherExtToRight;
			}
			else
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "UpdateTheKvm: Invalid screen selections: [L:{0}] | [R:{1}]", leftScreen, rightScreen);
			}
			traceSource.TraceEvent(TraceEventType.Information, 0, "UpdateTheKvm: Sending Value {0} to the KVM.", kvmFunctions);
			kvmCommandFunction.SendToDisplays(new EnumValueEventArgs<KvmFunctions>(kvmFunctions));
			UpdateTheExternalScreenLights();
		}

		/// <summary>
		/// Every switching button is set Off except the one for the selected option. That button is
		/// On when its screen really shows its source and Flash when it does not.
		/// KeyboardAndMouseToUserPc1 is always On while selected.
		/// </summary>
		private void UpdateTheExternalScreenLights()
		{
			traceSource.TraceEvent(TraceEventType.Information, 0, "UpdateTheExternalScreenLights: Option: [{0}]", externalOption);
			foreach (KeyValuePair<ExtSwitchingOption, CallExternalFunction> function in externalFunctions)
			{
				LedValueEventArgs ledValueEventArgs = LedValueEventArgs.Off;
				if (externalOption.HasValue && function.Key == externalOption.Value)
				{
					ExtSwitchingOption option = externalOption.Value;
					// Each side-specific option must match the input on its own side. For example,
					// AuxInputToLeft is On only while leftScreen is DisplayPort.
					bool active = (option == ExtSwitchingOption.AuxInputToLeft && leftScreen == KvmVideoInputType.DisplayPort)
						|| (option == ExtSwitchingOption.AuxInputToRight && rightScreen == KvmVideoInputType.DisplayPort)
						|| option == ExtSwitchingOption.KeyboardAndMouseToUserPc1
						|| (option == ExtSwitchingOption.UserPc1ToLeft && leftScreen == KvmVideoInputType.Hdmi)
						|| (option == ExtSwitchingOption.UserPc1ToRight && rightScreen == KvmVideoInputType.Hdmi)
						|| (option == ExtSwitchingOption.UserPc2ToLeft && leftScreen == KvmVideoInputType.DisplayPort2)
						|| (option == ExtSwitchingOption.UserPc2ToRight && rightScreen == KvmVideoInputType.DisplayPort2);
					ledValueEventArgs = active ? LedValueEventArgs.On : LedValueEventArgs.Flash;
				}
				traceSource.TraceEvent(TraceEventType.Information, 0, "UpdateTheExternalScreenLights: Updating function for option {0} with value {1}", function.Key, ledValueEventArgs.LedStatus);
				function.Value.SendToDisplays(ledValueEventArgs);
			}
		}

		/// <summary>
		/// If one side is internal, that side is kept and the other side gets the other internal
		/// source, with the left side checked first. For example, left Hdmi with right LocalInput
		/// becomes User1Input/LocalInput. The screens change here but nothing is sent, so callers
		/// must call UpdateTheKvm afterwards.
		/// </summary>
		private void ReturnToBothInternalSources()
		{
			if (leftScreen == KvmVideoInputType.LocalInput)
			{
				rightScreen = KvmVideoInputType.User1Input;
				return;
			}
			if (leftScreen == KvmVideoInputType.User1Input)
			{
				rightScreen = KvmVideoInputType.LocalInput;
				return;
			}
			if (rightScreen == KvmVideoInputType.LocalInput)
			{
				leftScreen = KvmVideoInputType.User1Input;
				return;
			}
			if (rightScreen == KvmVideoInputType.User1Input)
			{
				leftScreen = KvmVideoInputType.LocalInput;
				return;
			}
			// This is reached only when neither side holds LocalInput or User1Input, so both sides
			// are reset and the case is logged.
			leftScreen = KvmVideoInputType.LocalInput;
			rightScreen = KvmVideoInputType.User1Input;
			traceSource.TraceEvent(TraceEventType.Error, 0, "ReturnToBothInternalSources: No screen was internal when returning to internal screens so using defaults.");
		}

		/// <summary>
		/// Pressing the selected option again deselects it and restores two internal sources.
		/// Pressing any other option first restores the internal pair, so at most one external
		/// source is shown, then puts the new source on the requested side. Both paths finish with
		/// UpdateTheKvm.
		/// </summary>
		private void CallExternal(ExtSwitchingOption option)
		{
			traceSource.TraceEvent(TraceEventType.Information, 0, "CallExternal: Called with option {0}", option);
			if (externalOption.HasValue && externalOption.Value == option)
			{
				traceSource.TraceEvent(TraceEventType.Information, 0, "CallExternal: Clearing external option from option {0}", option);
				externalOption = null;
				ReturnToBothInternalSources();
			}
			else
			{
				traceSource.TraceEvent(TraceEventType.Information, 0, "CallExternal: Setting external option to {0}.", option);
				externalOption = option;
				// For example, from LocalInput/User1Input, AuxInputToLeft sets the left screen to
				// DisplayPort. The pair (DisplayPort, User1Input) then sends
				// Ext1ToLeftAndInternalToRight.
				ReturnToBothInternalSources();
				switch (option)
				{
				case ExtSwitchingOption.AuxInputToLeft:
					leftScreen = KvmVideoInputType.DisplayPort;
					break;
				case ExtSwitchingOption.AuxInputToRight:
					rightScreen = KvmVideoInputType.DisplayPort;
					break;
				case ExtSwitchingOption.UserPc1ToLeft:
					leftScreen = KvmVideoInputType.Hdmi;
					break;
				case ExtSwitchingOption.UserPc1ToRight:
					rightScreen = KvmVideoInputType.Hdmi;
					break;
				case ExtSwitchingOption.UserPc2ToLeft:
					leftScreen = KvmVideoInputType.DisplayPort2;
					break;
				case ExtSwitchingOption.UserPc2ToRight:
					rightScreen = KvmVideoInputType.DisplayPort2;
					break;
				}
			}
			UpdateTheKvm();
		}

		/// <summary>
		/// Left and Right reset only their own side, left to LocalInput and right to User1Input.
		/// They clear the external option only when it targeted that same side, then send the
		/// result.
		/// </summary>
		private void ReturnToInternalScreen(KvmInternalScreenType screenType)
		{
			switch (screenType)
			{
			case KvmInternalScreenType.None:
				// None changes nothing and sends nothing.
				return;
			case KvmInternalScreenType.Both:
				// This returns straight away because ReturnToDefaultInternalAction already calls
				// UpdateTheKvm. Falling through would send the same command twice.
				ReturnToDefaultInternalAction();
				return;
			case KvmInternalScreenType.Left:
				traceSource.TraceEvent(TraceEventType.Information, 0, "ReturnToInternalScreen: Returning to internal1 screen.");
				leftScreen = KvmVideoInputType.LocalInput;
				if (!externalOption.HasValue || (externalOption != ExtSwitchingOption.AuxInputToLeft && externalOption != ExtSwitchingOption.UserPc1ToLeft && externalOption != ExtSwitchingOption.UserPc2ToLeft))
				{
					break;
				}
				externalOption = null;
				break;
			case KvmInternalScreenType.Right:
				traceSource.TraceEvent(TraceEventType.Information, 0, "ReturnToInternalScreen: Returning to internal3 screen.");
				rightScreen = KvmVideoInputType.User1Input;
				if (!externalOption.HasValue || (externalOption != ExtSwitchingOption.AuxInputToRight && externalOption != ExtSwitchingOption.UserPc1ToRight && externalOption != ExtSwitchingOption.UserPc2ToRight))
				{
					break;
				}
				externalOption = null;
				break;
			}
			UpdateTheKvm();
		}

		/// <summary>
		/// Writes the regularity, regular, both screens, the selected option and the last value
		/// shown by the command function to the console. Each line starts with the given prefix.
		/// </summary>
		public void ListConnection(string prefix)
		{
			Console.WriteLine("{0}Regularity: {1} Regular: {2}", prefix, regularity, regular);
			Console.WriteLine("{0}Left Screen: {1}", prefix, leftScreen);
			Console.WriteLine("{0}Right Screen: {1}", prefix, rightScreen);
			Console.WriteLine("{0}External Switching Option: {1}", prefix, externalOption.HasValue ? externalOption.ToString() : "None selected.");
			Console.WriteLine("{0}Last Sent KVM Function: {1}", prefix, kvmCommandFunction.LastDisplayedValue);
		}
	}
}
