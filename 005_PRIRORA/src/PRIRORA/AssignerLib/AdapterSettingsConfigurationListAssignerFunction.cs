/*
 * Shows a list of IP settings entries on its assigned controls and forwards each single IP
 * settings entry it receives as input to an optional callback. The constructor registers the
 * function through the AssignerFunction base with display type AdapterSummaryList, input and
 * output enabled and normal units, then appends any legends. SendValue is the outbound path and
 * Input the inbound one; they share no state beyond the base class.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

// ReSharper disable once CheckNamespace
namespace PRIRORA.AssignerLib
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class AdapterSettingsConfigurationListAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// These private constants hide the base's protected ones of the same name, and they are
        /// what the constructor passes to the base.
        /// </summary>
        private new const InputValidity DefaultInputValidity = InputValidity.Enabled;
        private new const OutputValidity DefaultOutputValidity = OutputValidity.Enabled;
        private const DisplayUnits DefaultDisplayUnits = DisplayUnits.Normal;

        private readonly Action<IpSettingsValueEventArgs> _nextQuery;

        public AdapterSettingsConfigurationListAssignerFunction(string name, AssignerRegularity regularity, int regular,
                                           int index,
                                           IpSettingsListValueEventArgs initialValue = null,
                                           string[] legends = null,
                                           Action<IpSettingsValueEventArgs> newAction = null)
                                           : base(
                                                  new FunctionId(name, regularity, regular, index), 
                                                  DisplayAs.AdapterSummaryList,
                                                  
                                                  initialValue, DefaultInputValidity, DefaultOutputValidity, 
                                                  DefaultDisplayUnits)
        {
            // With no callback given, Input silently drops every entry.
            _nextQuery = newAction;
            if (legends != null)
            {
                AddLegends(legends);
            }

        }

        protected internal override void Input(ValueEventArgs e)
        {
            // Values of any other type, including list values, are ignored here.
            if (e is IpSettingsValueEventArgs entry)
            {
                _nextQuery?.Invoke(entry);
            }
        }

        public void SendValue(List<IpSettingsValueEventArgs> newList)
        {
            // Goes through SendToDisplays, so a clone of the list becomes the last displayed
            // value, which controls assigned later are sent on assignment.
            SendToDisplays(new IpSettingsListValueEventArgs(newList));
        }
    }
}
