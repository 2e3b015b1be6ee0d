/*
 * Edits a cue's automatic transition time as four clock fields (hours, minutes, seconds, frames).
 * When the selected cue changes, it loads that cue's stored time into the fields, or zeroes them.
 * When the received timecode frame rate changes, it resizes the frames range. Apply packs the
 * fields into a Timecode at the current frame rate and passes it to the updater. currentId records
 * which cue was last loaded, so a repeated change event for the same cue leaves the fields alone.
 */
using PRIRORA.RalneRen.Platform.SettingsViewer;
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.CueAutomation;

namespace PRIRORA.AutomationMenu.ViewModels
{
  public class AutoTransitionViewModel : SelectablePanelViewModel
  {
    public AutoTransitionViewModel(IReportsCueListSelected cueSelectedReporter, IUpdatesCueAutoTransition cueTransitionUpdater)
    {
      m_cueSelectedReporter = cueSelectedReporter;
      // The handler reads SelectedCue back from this reporter rather than from the event
      // arguments.
      m_cueSelectedReporter.SelectedCueChanged += CueSelected_OnCueChanged;

      m_cueTransitionUpdater = cueTransitionUpdater;

      SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>
      {
        { "TransitionSelected", Selected = new LedSwitchAssignerControlViewModel() }
      };

      var hours = new NumberInRangePropertyViewModel(0, 23) { Wrap = true };
      hours.LongLegend = "Hours";
      Hours = hours;
      var minutes = new NumberInRangePropertyViewModel(0, 59) { Wrap = true };
      minutes.LongLegend = "Minutes";
      Minutes = minutes;
      var seconds = new NumberInRangePropertyViewModel(0, 59) { Wrap = true };
      seconds.LongLegend = "Seconds";
      Seconds = seconds;
      // The top frame index is one less than frames per second: at 25 fps the range is 0 to 24.
      // This bound is fixed at construction, and the subscription below keeps it in step with
      // later rate changes.
      var frames = new NumberInRangePropertyViewModel(0, SystemSettingsViewer.TheSettingsViewer.CurrentReceivedTimecodeFrameRate.GetFrameRate().FramesPerSecond - 1) { Wrap = true };
      frames.LongLegend = "Frame Rate";
      Frames = frames;

      SystemSettingsViewer.TheSettingsViewer.CurrentReceivedTimecodeFrameRate.ValueChanged += FrameRate_OnValueChanged;

    }

    public LedSwitchAssignerControlViewModel Selected { get; private set; }
    public NumberInRangePropertyViewModel Hours { get; private set; }
    public NumberInRangePropertyViewModel Minutes { get; private set; }
    public NumberInRangePropertyViewModel Seconds { get; private set; }
    public NumberInRangePropertyViewModel Frames { get; private set; } 

    public void Apply()
    {
      // Each field lies within its range, which tops out at 59 for minutes and seconds, so the
      // casts to byte keep the value.
      var timecode = new Timecode(SystemSettingsViewer.TheSettingsViewer.CurrentReceivedTimecodeFrameRate.GetFrameRate(), (byte) Hours.Value, (byte) Minutes.Value, (byte) Seconds.Value, (byte) Frames.Value);
      m_cueTransitionUpdater.SetAutoTransitionTime(timecode);
    }
    /// <summary>
    /// Only the fields are zeroed; currentId is not touched here.
    /// </summary>
    public void ClearTime()
    {
      Hours.Value = 0;
      Minutes.Value = 0;
      Seconds.Value = 0;
      Frames.Value = 0;
    }

    protected void CueSelected_OnCueChanged(object sender, EventArgs eventArgs)
    {
      // Forgetting the id means the next selected cue is always loaded, even if it has the same
      // UniqueId as before.
      if (m_cueSelectedReporter.SelectedCue == null)
      {
        currentId = null;
        ClearTime();
        return;
      }

      // Fields are reloaded only when no id is stored or the UniqueId differs. If cue 7 is
      // reported again while 7 is loaded, any edits not yet applied stay in place.
      if (!(currentId.HasValue && m_cueSelectedReporter.SelectedCue.UniqueId == currentId.GetValueOrDefault() && currentId.HasValue))
      {
        currentId = m_cueSelectedReporter.SelectedCue.UniqueId;

        if (m_cueSelectedReporter.SelectedCue == null || m_cueSelectedReporter.SelectedCue.AutoTransitionTime == null)
        {
          ClearTime();
          return;
        }
        else
        {
          // Splits the stored timecode into its components at the current received frame rate.
          var time = new TimeFromTimecode(SystemSettingsViewer.TheSettingsViewer.CurrentReceivedTimecodeFrameRate.GetFrameRate(), m_cueSelectedReporter.SelectedCue.AutoTransitionTime);

          Hours.Value = (int)time.Hours;
          Minutes.Value = (int)time.Minutes;
          Seconds.Value = (int)time.Seconds;
          Frames.Value = (int)time.Frames;
        }
      }
    }

    private void FrameRate_OnValueChanged(object sender, EventArgs eventArgs)
    {
      Frames.MaxValue = SystemSettingsViewer.TheSettingsViewer.CurrentReceivedTimecodeFrameRate.GetFrameRate().FramesPerSecond -1;
    }

    private readonly IUpdatesCueAutoTransition m_cueTransitionUpdater;
    private readonly IReportsCueListSelected m_cueSelectedReporter;
    /// <summary>
    /// Null when no cue is loaded.
    /// </summary>
    private int? currentId;
  }
}
