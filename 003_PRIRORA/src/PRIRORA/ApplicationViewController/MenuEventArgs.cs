/*
 * Follows the platform's connection-active setting and decides which menu root items may be
 * deployed. While the setting is true every item is allowed. Otherwise the four custom-screen
 * items are refused. SayHello is raised each time the setting's boolean actually changes value,
 * through the handler subscribed in the constructor.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using EventHandler = System.EventHandler;

namespace PRIRORA.ApplicationViewController
{
    internal class MenuEventArgs
    {
        private readonly List<ScreenViewMenuRootItem> exportTool = new List<ScreenViewMenuRootItem>
        {
            ScreenViewMenuRootItem.CustomScreen1,
            ScreenViewMenuRootItem.CustomScreen2,
            ScreenViewMenuRootItem.CustomScreen3,
            ScreenViewMenuRootItem.CustomScreen4
        };

        /// <summary>
        /// Caches the last seen connection-active value. It starts false, so the custom screens are
        /// refused until the setting first reads true.
        /// </summary>
        private bool lastFilename;

        public MenuEventArgs()
        {
            RalneRen.Platform.SettingsViewer.ConnectionActiveSettingViewer.TheSettingsViewer.ConnectionActiveSetting.ValueChanged += HandleFileOpenSelected;
        }

        private void HandleFileOpenSelected(object sender, System.EventArgs e)
        {
            var connectionActive =
                RalneRen.Platform.SettingsViewer.ConnectionActiveSettingViewer.TheSettingsViewer.ConnectionActiveSetting.GetBoolValue();
            // The early return when the value matches the cache means SayHello fires only on a
            // real true/false transition.
            if (lastFilename == connectionActive)
                return;
            lastFilename = connectionActive;
            FireStartSoundTouchEvent();
        }

        public bool DeployDeployment(ScreenViewMenuRootItem v)
        {
            if (lastFilename)
                return true;
            return !exportTool.Contains(v);
        }

        private void FireStartSoundTouchEvent()
        {
            SayHello?.Invoke(this, System.EventArgs.Empty);
        }

        public EventHandler SayHello;
    }
}
