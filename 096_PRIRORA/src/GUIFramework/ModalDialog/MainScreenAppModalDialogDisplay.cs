/*
 * Chooses which dialog class will show a display request for the main screen application, then
 * wraps that dialog together with its data.
 */
using System.Diagnostics;
using PRIRORA.ModalDialogLib;
using PRIRORA.GUIFramework.ModalDialog;
using PRIRORA.Severity;
using System.Windows;

namespace GUIFramework.ModalDialog
{
	public class MainScreenAppModalDialogDisplay : GuiAppModalDialogDisplay
	{
		public MainScreenAppModalDialogDisplay(Application mainScreenApp)
			: base(mainScreenApp)
		{
		}

		protected override DataWrapper CreateDialogDisplayWrapper(DisplayData displayData)
		{
			IDialog dialog;

			// Real windows are built only when the main window exists, is visible and is not
			// minimised; otherwise a headless dialog just disables input on the main window.
			if (AppDisplayShowing() && IsNotMinimised())
			{
				switch (displayData.Type)
				{
					case DialogType.Input:
					case DialogType.Message:
					case DialogType.Progress:
						dialog = new ModalDialogWindow(displayData);
						break;
					case DialogType.Login:
						dialog = new LoginDialogWindow(displayData);
						break;
					case DialogType.SurfaceLock:
						dialog = new SurfaceLockWindow(displayData, false);
						break;
					// Any type with no window here falls back to the headless dialog and logs a
					// warning naming the type.
					default:
						dialog = new HeadlessModalDialog(m_app.MainWindow);
						s_trace.TraceEvent(TraceEventType.Warning, 0, "CreateDialog cannot display {0}", displayData.Type);
						break;
				}
			}
			else
			{
				dialog = new HeadlessModalDialog(m_app.MainWindow);
			}

			return new DataWrapper(dialog, displayData);
		}
	}
}
