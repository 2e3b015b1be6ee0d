/*
 * Exposes four LED switch controls that pick which screen an external display shows, and binds
 * each one to its named assigner control when loaded in a scope.
 */
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
	public sealed class ExternalScreenGroupBoxViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		/// <summary>
		/// Each field is set once inside the constructor's array initializer and then passed to
		/// AddChildren, so the container holds all four as children.
		/// </summary>
		readonly LedSwitchAssignerControlViewModel m_selectOverview, m_selectAutomation, m_selectSetup, m_selectEffects;

		public ExternalScreenGroupBoxViewModel()
		{
			AddChildren(new[]
			{
				m_selectOverview = new LedSwitchAssignerControlViewModel(),
				m_selectAutomation = new LedSwitchAssignerControlViewModel(),
				m_selectSetup = new LedSwitchAssignerControlViewModel(),
				m_selectEffects = new LedSwitchAssignerControlViewModel(),
			});
		}

		public LedSwitchAssignerControlViewModel SelectOverview { get { return m_selectOverview; } }
		public LedSwitchAssignerControlViewModel SelectAutomation { get { return m_selectAutomation; } }
		public LedSwitchAssignerControlViewModel SelectSetup { get { return m_selectSetup; } }
		public LedSwitchAssignerControlViewModel SelectEffects { get { return m_selectEffects; } }

		/// <summary>
		/// Reads the properties the constructor filled, so it must run after construction; each of
		/// the four controls gets its own assigner name.
		/// </summary>
		public void LoadInScope(AssignerScope assignerScope)
		{
			assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
			{
				{ SelectOverview, "OverviewScreen" },
				{ SelectAutomation, "AutomationScreen" },
				{ SelectSetup, "SetupScreen" },
				{ SelectEffects, "EffectsScreen" },
			});
		}
	}
}
