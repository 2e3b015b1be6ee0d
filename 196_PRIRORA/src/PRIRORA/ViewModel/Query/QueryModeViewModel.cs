/*
 * Backs the query-mode switches with bool view models, each tied to an assigner control.
 * QueryModesViewModel builds one QueryModeViewModel per QueryMode value, and
 * VcaQueryModesViewModel holds a single VcaQueryModeViewModel. Each mode does nothing until
 * GenerateControlId creates its EventAssignerControl. From then on, setting Value sends switch
 * events to that control, while the control's prepare and display events come back through
 * UpdateUI into OutputIsValid, the input validity and the displayed state. Query modes act as
 * momentary buttons, the VCA mode as an on/off switch, and Dispose detaches the handlers and
 * clears the Value delegates.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.IO;

namespace PRIRORA.ViewModel.Query
{
	/// <summary>
	/// Shared state for the mode view models; the subclasses' control handlers fill the fields.
	/// </summary>
	public abstract class QuerySharedViewModel : UIFramework.ViewModel
	{
		/// <summary>
		/// Last output validity reported by the control's prepare event; UpdateOutputIsValid reads
		/// it.
		/// </summary>
		protected OutputValidity m_outputValidity;
		protected bool m_outputIsValid;
		/// <summary>
		/// Null until GenerateControlId runs, so value changes made before that are dropped.
		/// </summary>
		protected EventAssignerControl m_control;

		protected QuerySharedViewModel()
		{
		}

		/// <summary>
		/// Set in the VcaQueryModeViewModel constructor; QueryModeViewModel leaves it false.
		/// </summary>
		public bool DisableWhenInputInvalid { get; protected set; }
		public Colour Colour { get; protected set; }
	}

	public class VcaQueryModesViewModel : ContainerViewModel
	{
		private readonly ObservableCollection<VcaQueryModeViewModel> m_list;

		public VcaQueryModesViewModel(SwitchFollowing.PathsSpecifier pathsSpecifier)
		{
			m_list = new ObservableCollection<VcaQueryModeViewModel>();

			// Exactly one VCA mode, built from the path's specifier.
			m_list.Add(new VcaQueryModeViewModel(pathsSpecifier));

			this.AddChildren(VcaModes = new ReadOnlyObservableCollection<VcaQueryModeViewModel>(m_list));
		}

		public ReadOnlyObservableCollection<VcaQueryModeViewModel> VcaModes { get; }
	}

	public class VcaQueryModeViewModel : QuerySharedViewModel
	{
		private BoolViewModel _mValue;

		internal VcaQueryModeViewModel(SwitchFollowing.PathsSpecifier regularity)
		{
			// Disabling on invalid input applies when the UI config classes the primary regularity
			// as stem or aux.
			DisableWhenInputInvalid = UIConfig.PathRegularityConfig.IsStem(regularity.PrimaryRegularity) || UIConfig.PathRegularityConfig.IsAux(regularity.PrimaryRegularity);

			Colour = Colour.VcaBlue;

			AddChildren(Value = CreateControlValue());
		}

		public BoolViewModel Value
		{
			get { return _mValue; }
			private set { _mValue = value; }
		}

		/// <summary>
		/// Default is false, a user change goes to SetControlState, and input validity stays Local
		/// until the first prepare event replaces it.
		/// </summary>
		private BoolViewModel CreateControlValue()
		{
			return new BoolViewModel
			{
				GetDefaultValue = () => false,
				RequestSetValue = SetControlState,
				LocalInputValidity = InputValidity.Local
			};
		}

		public override string ToString()
        {
            return "Control";
        }

		public bool OutputIsValid
		{
			get { return m_outputIsValid; }
			private set
			{
				// PropertyChanged is raised only when the value actually changes.
				if (m_outputIsValid == value) { return; }
				m_outputIsValid = value;
				OnPropertyChanged("OutputIsValid");
			}
		}

		private void UpdateOutputIsValid()
		{
			// Only Remote counts as valid output; any other OutputValidity gives false.
			OutputIsValid = m_outputValidity == OutputValidity.Remote;
		}

		/// <summary>
		/// On/off switch: true sends On and false sends Off.
		/// </summary>
		private void SetControlState(bool state)
		{
			if (m_control == null) { return; }

			m_control.Send(state ? SwitchValueEventArgs.On : SwitchValueEventArgs.Off);
		}

		/// <summary>
		/// The name is "VcaQueryMode" followed by the regularity, while the scope supplies
		/// regularity, regular and index. Each call replaces m_control with a new control and
		/// subscribes to it, so later sends go to the newest control.
		/// </summary>
		internal ControlId GenerateControlId(AssignerRegularity regularity, AssignerScope scope)
		{
			var controlId = new ControlId(string.Format("VcaQueryMode{0}", regularity), scope.Regularity, scope.Regular, scope.Index);

			m_control = new EventAssignerControl(controlId);
			m_control.PrepareChanged += m_control_PrepareChanged;
			m_control.DisplayChanged += m_control_DisplayChanged;

			return controlId;
		}

		private void m_control_PrepareChanged(object sender, PrepareEventArgs e)
		{
			// Stored before UpdateUI so that UpdateOutputIsValid inside the callback reads the new
			// value.
			m_outputValidity = e.OutputValid;

			UpdateUI(() =>
				{
					UpdateOutputIsValid();
					Value.LocalInputValidity = e.InputValid;
				});
		}

		private void m_control_DisplayChanged(object sender, ValueEventArgs e)
		{
			// Only LED display events are handled and other value events are ignored; LED On maps
			// to true and any other status to false.
			var ledeEvent = e as LedValueEventArgs;
			if (ledeEvent == null) { return; }

			var state = ledeEvent.LedStatus == LedStatus.On;

			UpdateUI(() => Value.Display(state));
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// base.Dispose still runs through finally after this return or the null-Value
				// return below.
				if (!disposing) { return; }

				if (m_control != null)
				{
					m_control.PrepareChanged -= m_control_PrepareChanged;
					m_control.DisplayChanged -= m_control_DisplayChanged;
				}
				if (Value == null) { return; }

				// Clearing the delegates drops Value's references back to this object.
				Value.GetDefaultValue = null;
				Value.RequestSetValue = null;
				Value = null;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}

	public class QueryModesViewModel : ContainerViewModel
	{
		private readonly ObservableCollection<QueryModeViewModel> m_list;

	    public QueryModesViewModel()
		{
			m_list = new ObservableCollection<QueryModeViewModel>();

			// One mode per QueryMode value, in enum order; a value with no case in the
			// QueryModeViewModel constructor throws there.
			foreach (var queryType in Enum.GetValues(typeof(QueryMode)).Cast<QueryMode>())
			{
				m_list.Add(new QueryModeViewModel(queryType));
			}

			this.AddChildren(QueryModes = new ReadOnlyObservableCollection<QueryModeViewModel>(m_list));
		}

		public ReadOnlyObservableCollection<QueryModeViewModel> QueryModes { get; private set; }
	}

	public class QueryModeViewModel : QuerySharedViewModel
	{
		private readonly QueryMode m_queryType;
		private BoolViewModel _mValue;

		internal QueryModeViewModel(QueryMode queryType)
		{
			m_queryType = queryType;

			// Area is green and InPlace is purple; any other value is rejected.
			switch (queryType)
			{
				case QueryMode.Area:
					Colour = Colour.Green;
					break;

				case QueryMode.InPlace:
					Colour = Colour.Purple;
					break;

				default:
					throw new ArgumentOutOfRangeException("queryType");
			}

			AddChildren(Value = CreateControlValue());
		}

		public QueryMode QueryType
		{
			get { return m_queryType; }
		}

		public BoolViewModel Value
		{
			get { return _mValue; }
			private set { _mValue = value; }
		}

		private BoolViewModel CreateControlValue()
		{
			return new BoolViewModel
			{
				GetDefaultValue = () => false,
				RequestSetValue = SetControlState, 
				LocalInputValidity = InputValidity.Local
			};
		}

		public override string ToString()
		{
			// In the broadcast family, Area is labelled "Spill" and InPlace "InPlace"; otherwise
			// the enum name is used.
			if (Options.Options.IsBroadcastFamily)
			{
				switch (QueryType)
				{
				case QueryMode.InPlace:
					return "InPlace";
				case QueryMode.Area:
					return "Spill";
				default:
					break;
				}
			}
			return QueryType.ToString();
		}

		public bool OutputIsValid
		{
			get { return m_outputIsValid; }
			private set
			{
				if (m_outputIsValid == value) { return; }
				m_outputIsValid = value;
				OnPropertyChanged("OutputIsValid");
			}
		}

		private void UpdateOutputIsValid()
		{
			OutputIsValid = m_outputValidity == OutputValidity.Remote;
		}

		private void SetControlState(bool state)
		{
			if (m_control == null) { return; }
			// Momentary button: only true acts, sending Press then Release, and false is ignored.
			if (state == false) { return; }

			m_control.Send(SwitchValueEventArgs.Press);
			m_control.Send(SwitchValueEventArgs.Release);
		}

		internal ControlId GenerateControlId(AssignerRegularity regularity, AssignerScope scope)
		{
			// The name combines the regularity and the mode, e.g. "QueryMode" + regularity +
			// "Area".
			var controlId = new ControlId(string.Format("QueryMode{0}{1}", regularity, QueryType), scope.Regularity, scope.Regular, scope.Index);

			m_control = new EventAssignerControl(controlId);
			m_control.PrepareChanged += m_control_PrepareChanged;
			m_control.DisplayChanged += m_control_DisplayChanged;

			return controlId;
		}

		private void m_control_PrepareChanged(object sender, PrepareEventArgs e)
		{
			// Stored before UpdateUI so the callback's UpdateOutputIsValid sees the new validity.
			m_outputValidity = e.OutputValid;

			UpdateUI(() =>
				{
					UpdateOutputIsValid();
					Value.LocalInputValidity = e.InputValid;
				});
		}

		private void m_control_DisplayChanged(object sender, ValueEventArgs e)
		{
			var ledeEvent = e as LedValueEventArgs;
			if (ledeEvent == null) { return; }

			var state = ledeEvent.LedStatus == LedStatus.On;

			UpdateUI(() => Value.Display(state)); 
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// Handlers are detached only on explicit disposal; base.Dispose runs in finally
				// either way.
				if (!disposing) { return; }

				if (m_control != null)
				{
					m_control.PrepareChanged -= m_control_PrepareChanged;
					m_control.DisplayChanged -= m_control_DisplayChanged;
				}
				if (Value == null) { return; }

				Value.GetDefaultValue = null;
				Value.RequestSetValue = null;
				Value = null;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
