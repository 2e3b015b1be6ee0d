/*
 * Creates the selected monitor section function and two switches that refer to it by the name
 * SelectedMonitorSection. Mon1 selects the main section and Mon2 selects the PFL section. Their
 * LED maps are opposite, so for either of the two sections exactly one switch is lit.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;

namespace PRIRORA.Frontpanel.Broadcast
{
  public class MonitoringControls
  {
    /// <summary>
    /// Holds no state; all setup goes through the static MakeAssignerFunctions.
    /// </summary>
    public MonitoringControls()
    {

    }

    public static void MakeAssignerFunctions()
    {
      new SelectedMonitorSectionFunction(new FunctionId("SelectedMonitorSection"));

      MakeMonitorSectionEnumToSwitchAssigners();
    }

    private static void MakeMonitorSectionEnumToSwitchAssigners()
    {
      new EnumToSwitch<MonitorSectionId>("SelectedMonitorSection", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, "SelectedMonitorSection1", new[] { "Mon1", "Monitor 1" }, new List<MonitorSectionId>() { MonitorSectionId.MainSection }, new Dictionary<MonitorSectionId, LedValueEventArgs>() {
        { MonitorSectionId.MainSection, LedValueEventArgs.On},
        { MonitorSectionId.PflSection, LedValueEventArgs.Off},
      }, AssignerFunctionLocation.Centre);

      // Example: with PflSection selected, this switch's LED is On and the Monitor 1 LED is Off.
      new EnumToSwitch<MonitorSectionId>("SelectedMonitorSection", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, "SelectedMonitorSection2", new[] { "Mon2", "Monitor 2" }, new List<MonitorSectionId>() { MonitorSectionId.PflSection }, new Dictionary<MonitorSectionId, LedValueEventArgs>() {
        { MonitorSectionId.MainSection, LedValueEventArgs.Off},
        { MonitorSectionId.PflSection, LedValueEventArgs.On},
      }, AssignerFunctionLocation.Centre);
    }
  }
}
