/*
 * Holds the VCA and group fader options as six LED switch controls and, when loaded in an assigner
 * scope, binds each one to its named assigner control. Master fader mode and slave fader mode are
 * each split into two switches, one per choice, alongside auto-null and lockout switches.
 */
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
	public class VcaSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		/// <summary>
		/// These fields are written only through the private property setters, which the
		/// constructor calls once each.
		/// </summary>
		LedSwitchAssignerControlViewModel m_masterFaderModeSingle;
		LedSwitchAssignerControlViewModel m_masterFaderModeMultiple;
		LedSwitchAssignerControlViewModel m_slaveFaderModeStatic;
		LedSwitchAssignerControlViewModel m_slaveFaderModeMoving;
		LedSwitchAssignerControlViewModel m_autoNull;
		LedSwitchAssignerControlViewModel m_lockoutProtect;

		/// <summary>
		/// Every control is created here, so all six properties are non-null before LoadInScope
		/// reads them.
		/// </summary>
		public VcaSetupViewModel()
		{
			MasterFaderModeSingle = new LedSwitchAssignerControlViewModel();
			MasterFaderModeMultiple = new LedSwitchAssignerControlViewModel();
			SlaveFaderModeStatic = new LedSwitchAssignerControlViewModel();
			SlaveFaderModeMoving = new LedSwitchAssignerControlViewModel();
			AutoNull = new LedSwitchAssignerControlViewModel();
			LockoutProtect = new LedSwitchAssignerControlViewModel();
		}

		public LedSwitchAssignerControlViewModel MasterFaderModeSingle
		{
			get { return m_masterFaderModeSingle; }
			private set { m_masterFaderModeSingle = value; }
		}

		public LedSwitchAssignerControlViewModel MasterFaderModeMultiple
		{
			get { return m_masterFaderModeMultiple; }
			private set { m_masterFaderModeMultiple = value; }
		}

		public LedSwitchAssignerControlViewModel SlaveFaderModeStatic
		{
			get { return m_slaveFaderModeStatic; }
			private set { m_slaveFaderModeStatic = value; }
		}

		public LedSwitchAssignerControlViewModel SlaveFaderModeMoving
		{
			get { return m_slaveFaderModeMoving; }
			private set { m_slaveFaderModeMoving = value; }
		}

		public LedSwitchAssignerControlViewModel AutoNull
		{
			get { return m_autoNull; }
			private set { m_autoNull = value; }
		}

		public LedSwitchAssignerControlViewModel LockoutProtect
		{
			get { return m_lockoutProtect; }
			private set { m_lockoutProtect = value; }
		}

		/// <summary>
		/// Each pair of mode switches maps to a pair of names, such as
		/// VcaGroupAdditiveModeSingleCtrl and VcaGroupAdditiveModeMultipleCtrl for the two master
		/// fader mode switches.
		/// </summary>
		public void LoadInScope(AssignerScope assignerScope)
		{
			assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
			{
				{ MasterFaderModeSingle, "VcaGroupAdditiveModeSingleCtrl" },
				{ MasterFaderModeMultiple, "VcaGroupAdditiveModeMultipleCtrl" },
				{ SlaveFaderModeStatic, "GroupServoModeStaticCtrl" },
				{ SlaveFaderModeMoving, "GroupServoModeMovingCtrl" },
				{ AutoNull, "VcaGroupAutoNullModeCtrl" },
				{ LockoutProtect, "GroupLockoutModeCtrl" },
			});
		}
	}
}
