/*
 * Base for panels that follow cue selection. The constructor keeps the reporter and subscribes the
 * subclass's CueSelected_OnCueChanged to its SelectedCueChanged event, so subclasses supply only
 * that handler.
 */
using System;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.CueAutomation;

namespace PRIRORA.AutomationMenu.ViewModels
{
  public abstract class CueDetailsPanelViewModel : SelectablePanelViewModel
  {
    protected CueDetailsPanelViewModel(IReportsCueListSelected cueSelectedReporter)
    {
      m_cueSelectedReporter = cueSelectedReporter;
      m_cueSelectedReporter.SelectedCueChanged += CueSelected_OnCueChanged;
    }

    protected readonly IReportsCueListSelected m_cueSelectedReporter;

    protected abstract void CueSelected_OnCueChanged(object sender, EventArgs eventArgs);
  }
}
