/*
 * Derives a one-letter redundancy rank marker and its visibility from two child assigner controls
 * and the licence singleton. A rank value change recomputes the marker, a connection-permitted LED
 * state change recomputes visibility, and a licence change recomputes both. Each update raises a
 * change notification for its own property. The two child controls are bound in an assigner scope
 * under fixed names.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Licence;

namespace PRIRORA.StatusStrip.Data
{
	public class OcpBackupSurfaceStatusViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		private const string c_masterIndicator = "M";
		private const string c_backupIndicator = "B";
		private const string c_disconnectedIndicator = "A";

		private string m_redundancyRankStatusIndicatorStr;
		private bool m_redundancyRankStatusIndicatorVisible;

		private readonly EnumAssignerControlViewModel<RedundancyRank> m_redundancyRankStatus;
		private readonly LedAssignerControlViewModel m_ocpConnectionPermittedStatus;

		public OcpBackupSurfaceStatusViewModel()
		{
			AddChildren(new UIFramework.ViewModel[]
			{
			   m_redundancyRankStatus = new EnumAssignerControlViewModel<RedundancyRank>(),
			   m_ocpConnectionPermittedStatus = new LedAssignerControlViewModel()
			});
			// The handlers are attached after AddChildren has assigned the fields they read.
			RedundancyRankStatus.ValueChanged += (sender, e) => UpdateRedundancyRankStatusIndicatorProperty();
			OcpConnectionPermittedStatus.BoolStateChanged += (sender, e) => UpdateRedundancyRankStatusIndicatorVisibleProperty();
			LicensedFeaturesViewModel.Instance.LicensedFeaturesChanged += (sender, e) =>
			{
				UpdateRedundancyRankStatusIndicatorProperty();
				UpdateRedundancyRankStatusIndicatorVisibleProperty();
			};
			// Only the marker is computed here; visibility keeps its default false until the LED
			// state or the licence first changes.
			UpdateRedundancyRankStatusIndicatorProperty();
		}

		public string RedundancyRankStatusIndicatorStr
		{
			get { return m_redundancyRankStatusIndicatorStr; }
			private set { m_redundancyRankStatusIndicatorStr = value; }
		}

		public bool RedundancyRankStatusIndicatorVisible
		{
			get { return m_redundancyRankStatusIndicatorVisible; }
			private set { m_redundancyRankStatusIndicatorVisible = value; }
		}

		public EnumAssignerControlViewModel<RedundancyRank> RedundancyRankStatus => m_redundancyRankStatus;
		public LedAssignerControlViewModel OcpConnectionPermittedStatus => m_ocpConnectionPermittedStatus;


		public void LoadInScope(AssignerScope assignerScope)
		{
			var assignerControls = new Dictionary<IBuildsAssignerControl, string>()
			{
				 { RedundancyRankStatus, "RedundancyRankStatus"},
				{OcpConnectionPermittedStatus, "OcpConnectionPermittedStatus" }
			};
			assignerScope.BuildAssignerControls(assignerControls);
		}

		private void UpdateRedundancyRankStatusIndicatorProperty()
		{
			// Any rank other than Main (the master), including unset values, shows the backup marker.
			RedundancyRankStatusIndicatorStr = LicensedFeaturesViewModel.Instance.BackupModeCapableLicenced
				? (RedundancyRankStatus.Value == RedundancyRank.Main) ? c_masterIndicator : c_backupIndicator
				: c_disconnectedIndicator;

			OnPropertyChanged(nameof(RedundancyRankStatusIndicatorStr));
		}

		private void UpdateRedundancyRankStatusIndicatorVisibleProperty()
		{
			// Visible when backup mode is licensed, or when it is not licensed but the
			// connection-permitted LED is off; unlicensed with the LED on hides the marker.
			RedundancyRankStatusIndicatorVisible = LicensedFeaturesViewModel.Instance.BackupModeCapableLicenced || !OcpConnectionPermittedStatus.BoolLedState;

			OnPropertyChanged(nameof(RedundancyRankStatusIndicatorVisible));
		}
	}
}
