/*
 * Wraps a set of LED switch controls in one MultiSwitchViewModel child and keeps a text label for
 * each switch. The heading and display labels passed in are stored as given and exposed read-only.
 * When the multi-switch reports a "Switches" change, the switch labels are rebuilt from each
 * switch's function legend with the optional prefix in front, and a change notification is raised
 * so the view rebinds.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
  public class ExternalMonitorSelectionAndLabellingViewModel : ContainerViewModel
  {
    private static readonly SeverityTraceSource Tracer = new SeverityTraceSource(
      "ExternalMonitorSelectionAndLabellingVM",
      SourceLevels.Warning,
      !ProcessUtil.IsInDesignMode);

    private readonly MultiSwitchViewModel selectSourceExtMultiSwitch;

    private readonly IEnumerable<ValueDisplayStringViewModel> sourceExtMultiLabel;

    private readonly string externalMonitorHeading;

    /// <summary>
    /// Stays null until the multi-switch raises its first "Switches" change after this constructor
    /// has subscribed.
    /// </summary>
    private IEnumerable<StringViewModel> selectSourceExtSwitchLabels;

    private readonly string labelPrefix;

    public ExternalMonitorSelectionAndLabellingViewModel(
      IEnumerable<LedSwitchAssignerControlViewModel> switches,
      IEnumerable<ValueDisplayStringViewModel> labels,
      string heading,
      string labelPrefix = null)
    {
      Tracer.TraceEvent(
        TraceEventType.Verbose,
        0,
        "Creating ExternalMonitorSelectionAndLabellingViewModel - " + heading + ", " + labelPrefix);

      // A null, empty or blank prefix becomes empty, so a legend "A" gives the label " A", and a
      // prefix "Ext" gives "Ext A".
      this.labelPrefix = string.IsNullOrWhiteSpace(labelPrefix) ? string.Empty : labelPrefix;
      this.externalMonitorHeading = heading;

      // The field is assigned inside the AddChildren call, so the same instance is both stored and
      // registered as a child.
      this.AddChildren(
        this.selectSourceExtMultiSwitch = new MultiSwitchViewModel(switches));

      this.sourceExtMultiLabel = labels;
      // The handler is attached only after the multi-switch is built, so any change it raises in
      // its own constructor is not seen here.
      this.SelectSourceExtMultiSwitch.PropertyChanged += this.SelectSourceExtMultiSwitch_PropertyChanged;
    }

    #region public properties.

    public MultiSwitchViewModel SelectSourceExtMultiSwitch
    {
      get { return this.selectSourceExtMultiSwitch; }
    }

    public IEnumerable<ValueDisplayStringViewModel> SourceExtMultiLabel
    {
      get { return this.sourceExtMultiLabel; }
    }

    public string ExternalMonitorHeading
    {
      get { return this.externalMonitorHeading; }
    }

    public IEnumerable<StringViewModel> SelectSourceExtSwitchLabels
    {
      get { return this.selectSourceExtSwitchLabels; }

      private set { this.selectSourceExtSwitchLabels = value; }
    }

    #endregion public properties.

    private void SelectSourceExtMultiSwitch_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only a "Switches" change rebuilds the labels; other property changes on the multi-switch
      // are ignored.
      if (e.PropertyName.Equals("Switches"))
      {
        ExternalMonitorSelectionAndLabellingViewModel.Tracer.TraceEvent(
          TraceEventType.Verbose,
          0,
          "SelectSourceExtMultiSwitch_PropertyChanged");

        // ToArray takes a snapshot, so the view sees fixed label instances rather than new ones on
        // each enumeration.
        this.SelectSourceExtSwitchLabels = this.SelectSourceExtMultiSwitch.Switches.Select(this.CreateSwitchLabel).ToArray();

        this.OnPropertyChanged("SelectSourceExtSwitchLabels");
      }
    }

    private StringViewModel CreateSwitchLabel(LedSwitchAssignerControlViewModel switchControl)
    {
      return new StringViewModel
             {
               Value = this.labelPrefix + " " + switchControl.FunctionLegend
             };
    }
  }
}
