/*
 * Presents one show mode as an on/off toggle whose presses are forwarded to an assigner control.
 * The constructor picks a colour for the mode and adds a child BoolViewModel whose set requests go
 * to Toggle. Toggle does nothing until GenerateControlId has created the control and subscribed to
 * its prepare and display events. Those events update validity and the displayed on/off state
 * through UpdateUI. Dispose detaches the handlers and the child's callbacks.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.AssignerLib;
using PRIRORA.ViewModel.IO;

namespace PRIRORA.ViewModel.Query
{
	public class ShowModeViewModel : QuerySharedViewModel
	{
		private readonly ShowMode m_showMode;
		private BoolViewModel m_value;

		internal ShowModeViewModel(ShowMode showMode)
		{
			m_showMode = showMode;

			// Each supported mode gets its own shade of blue, and any other value throws, so no
			// instance exists for an unknown mode.
			switch (showMode)
			{
				case ShowMode.Procursus:
					Colour = Colour.LightBlue;
					break;

				case ShowMode.QuClear:
					Colour = Colour.Blue;
					break;

				case ShowMode.Fader:
					Colour = Colour.DarkBlue;
					break;

				default:
					throw new ArgumentOutOfRangeException ("showMode");
			}

			//
			// Add all child nodes.
			//
			AddChildren (new UIFramework.ViewModel[] {
				Value = new BoolViewModel {
					GetDefaultValue = DefaultValue,
					RequestSetValue = Toggle,
					LocalInputValidity = InputValidity.Valid
				}
			});
		}

		public ShowMode ShowMode
		{
			get { return m_showMode; }
		}
		public BoolViewModel Value
		{
			get { return m_value; }
			private set { m_value = value; }
		}

		public override string ToString()
		{
			// Broadcast-family builds show friendly labels. Otherwise, or for a mode not listed,
			// the enum name is returned, e.g. "QuClear".
			if (Options.Options.IsBroadcastFamily)
			{
				switch (ShowMode)
				{
					case ShowMode.Procursus:
						return "Display";

					case ShowMode.QuClear:
						return "Quick Controls";

					case ShowMode.Fader:
						return "Faders";
				}
			}
			return this.ShowMode.ToString ();
		}

		#region Event Handling

		private static bool DefaultValue ()
		{
			return false;
		}

		public bool OutputIsValid
		{
			get { return m_outputIsValid; }
			private set
			{
				if (m_outputIsValid == value)
					return;

				m_outputIsValid = value;
				this.OnPropertyChanged("OutputIsValid");
			}
		}

		private void UpdateOutputValidity ()
		{
			OutputIsValid = m_outputValidity == OutputValidity.Valid;
		}

		/// <summary>
		/// A request to set true is sent as a press followed by a release, acting as a momentary
		/// button. A request to set false is ignored.
		/// </summary>
		private void Toggle (bool value)
		{
			if (m_control == null)
				return;

			if (!value)
				return;

			m_control.Send (SwitchValueEventArgs.Press);
			m_control.Send (SwitchValueEventArgs.Release);
		}

		internal ControlId GenerateControlId (AssignerRegularity regularity, AssignerScope scope)
		{
			// The id text joins the regularity and the mode, e.g. "ShowMode" + regularity +
			// "Fader", and the scope supplies the remaining parts.
			var controlId = new ControlId (
				string.Format ("ShowMode{0}{1}", regularity, this.ShowMode),
				scope.Regularity, scope.Regular, scope.Index);

			//
			// Create the assigner control
			//
			m_control = new EventAssignerControl (controlId);
			m_control.PrepareChanged += Control_PrepareChanged;
			m_control.DisplayChanged += Control_DisplayChanged;

			//
			// Return the control Id
			//
			return controlId;
		}

		private void Control_PrepareChanged (object sender, PrepareEventArgs e)
		{
			// The anonymous object captures this instance and the arguments for the lambda that
			// UpdateUI runs later.
			var tmp = new
			{
				This = this,
				Args = e
			};

			// Ensure that the code is executed on the
			// thread that owns the UI.
			// Note that the "OutputValid" property can be executed without scheduling.
			this.m_outputValidity = tmp.Args.OutputValid;
			this.UpdateUI (new Action (() =>
			{
				tmp.This.UpdateOutputValidity ();
				tmp.This.Value.LocalInputValidity = tmp.Args.InputValid;
			}), false);
		}

		private void Control_DisplayChanged (object sender, ValueEventArgs e)
		{
			var tmp = new
			{
				This = this
			};

			// Only LED values change the display, and other value kinds are ignored.
			var ledValueEventArgs = e as LedValueEventArgs;

			if (ledValueEventArgs == null)
				return;

			var on = ledValueEventArgs.LedStatus == LedStatus.On;

			this.UpdateUI (new Action (() =>
				                          {
					                          tmp.This.Value.Display (@on);
				                          }), false);
		}

		#endregion

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (!disposing)
				{
					return;
				}

				// Unhooking the handlers stops the control from calling into this disposed object,
				// and clearing the delegates drops the child's references back to it.
				if (m_control != null)
				{
					m_control.PrepareChanged -= Control_PrepareChanged;
					m_control.DisplayChanged -= Control_DisplayChanged;
				}

				if (Value != null)
				{
					Value.GetDefaultValue = null;
					Value.RequestSetValue = null;
					Value = null;
				}
			}
			finally
			{
				// Running in finally means the base cleanup happens even when disposing is false
				// or the cleanup above throws.
				base.Dispose(disposing);
			}
		}

		#endregion
	}
}
