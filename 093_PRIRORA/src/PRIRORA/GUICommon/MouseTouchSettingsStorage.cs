/*
 * Registers a press-and-hold duration as an assigner function, starting at 500 with a range of 100
 * to 1000, and forwards each value change to MouseTouchSettings. CreateAssignerFunctions builds
 * the function and then calls CreateAssignerControls. That method's viewer watches the same id,
 * PressHoldDuration on the Engine regularity, and notifies the storage on change.
 */
using System;
using System.Windows.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.GUICommon;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUICommon
{
    public class MouseTouchSettingsStorage : Singleton<MouseTouchSettingsStorage>
    {
        FunctionViewerControl m_mouseTouchSettingViewer;

        public MouseTouchSettingsStorage()
        {
        }

        public void CreateAssignerFunctions()
        {
            new PressHoldDurationRealGenericFunction("PressHoldDuration", 0, AssignerRegularity.Engine, 0,
                500,
                100,
                1000,
                new[] { "PHD", "Press & Hold Duration" });
            CreateAssignerControls();
        }

        public void CreateAssignerControls()
        {
            m_mouseTouchSettingViewer = new FunctionViewerControl(
                new NetworkFunctionId("PressHoldDuration", AssignerRegularity.Engine, 0, 0),
                null);
            m_mouseTouchSettingViewer.ValueChanged += MouseTouchSettingViewer_ValueChanged;
        }

        private void MouseTouchSettingViewer_ValueChanged(object sender, EventArgs e)
        {
            // Values that are not real-valued are ignored; real ones are passed on as an int.
            if (m_mouseTouchSettingViewer.Value is RealValueEventArgs)
                MouseTouchSettings.SetPressHoldDuration((m_mouseTouchSettingViewer.Value as RealValueEventArgs).RealValueAsInt);
        }
    }
}
