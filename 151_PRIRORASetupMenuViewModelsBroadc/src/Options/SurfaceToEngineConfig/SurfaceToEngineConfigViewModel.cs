/*
 * Groups the backup surface configuration and the Dante HC engine I/O configuration under one
 * container, and loads them through a single assigner scope.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options.SurfaceToEngineConfig
{
	public class SurfaceToEngineConfigViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		readonly TEngineBackupSurfaceConfigViewModel m_backupSurfaceConfig;
		readonly TEngineDanteHcViewModel m_engineIOConfig;

		public SurfaceToEngineConfigViewModel()
		{
			AddChildren(new UIFramework.ViewModel[]
			{
				m_backupSurfaceConfig = new TEngineBackupSurfaceConfigViewModel(),
				m_engineIOConfig = new TEngineDanteHcViewModel(),
			});
		}

		public TEngineBackupSurfaceConfigViewModel BackupSurfaceConfig { get { return m_backupSurfaceConfig; } }
		public TEngineDanteHcViewModel EngineIOConfig { get { return m_engineIOConfig; } }

		/// <summary>
		/// Hands the scope to LoadAllScopedChildren instead of binding any controls itself.
		/// </summary>
		public void LoadInScope(AssignerScope assignerScope)
		{
			LoadAllScopedChildren(assignerScope);
		}
	}
}
