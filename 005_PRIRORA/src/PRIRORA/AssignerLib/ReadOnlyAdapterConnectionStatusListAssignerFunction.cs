/*
 * Display-only function for a list of adapter connection statuses. It is built with input invalid,
 * ignores every input, and publishes new lists only through SendValue, which wraps the list in an
 * AdaptersConnectionStatusListValueEventArgs. It derives directly from AssignerFunction, so it has
 * no SetEnable.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public class ReadOnlyAdapterConnectionStatusListAssignerFunction : AssignerFunction
  {

    public ReadOnlyAdapterConnectionStatusListAssignerFunction(
      FunctionId functionId,
      AdaptersConnectionStatusListValueEventArgs initialValue = null,
      string[] legends = null): base(
        functionId,
        DisplayAs.AdapterConnectionStatusList,
        initialValue,
        InputValidity.InputInvalid)
    {
      if (legends != null)
      {
        AddLegends(legends);
      }
    }

    public ReadOnlyAdapterConnectionStatusListAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      AdaptersConnectionStatusListValueEventArgs initialValue = null,
      string[] legends = null) : this(
      new FunctionId(name, regularity, regular, index),
      initialValue,
      legends)
    {
    }

    protected internal override void Input(ValueEventArgs e)
    {
    }

    public void SendValue(List<AdapterConnectionStatusLedValueEventArgs> newConnectionStatusList)
    {
      SendToDisplays(new AdaptersConnectionStatusListValueEventArgs(newConnectionStatusList));
    }
  }
}
