/*
 * Creates two event-switch assigner functions per band for every regular of the StaticGain
 * regularity, SelectStaticGain and SelectGain, and groups them by regular. All of them share
 * SelectSwitchMethod, which treats each group like radio buttons: a press lights the pressed
 * function and turns the rest of its group off.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.ViewModels.Dynamics.DynamicEQ
{
    public class DynamicEQGainSelectionFunctions
    {
        private const AssignerRegularity GainSelectRegularity = AssignerRegularity.StaticGain;

        public DynamicEQGainSelectionFunctions(EffectsRackType type)
        {
            // DynamicEQ gives 2 bands, DynamicEqFourBand gives 4, and any other rack type gives 1.
            // A four-band rack therefore gets 8 functions per regular, with names such as
            // "DynamicEqFourBand.Band3.SelectGain".
            var bandCount = (type == EffectsRackType.DynamicEQ) ? 2
                          : (type == EffectsRackType.DynamicEqFourBand) ? 4
                          : 1;

            foreach (var regular in GainSelectRegularity.AllRegulars())
            {
                var regularFunctions = new List<EventSwitchAssignerFunction>();

                for (int i = 1; i <= bandCount; i++)
                {
                    // The legend follows the band index, so band 3 shows "SG3" and "GR3".
                    regularFunctions.Add(new EventSwitchAssignerFunction($"{type.ToString()}.Band{i}.SelectStaticGain", GainSelectRegularity, regular, 0, new string[] { "SG" + i }, this.SelectSwitchMethod));
                    regularFunctions.Add(new EventSwitchAssignerFunction($"{type.ToString()}.Band{i}.SelectGain",      GainSelectRegularity, regular, 0, new string[] { "GR" + i }, this.SelectSwitchMethod));
                }

                // Dictionary.Add throws if the same regular appears twice, so each regular must be
                // unique.
                this._MulticontrollerFunctionsByRegularDictBackingField.Add(regular, regularFunctions);
            }
        }

        private readonly Dictionary<int, List<EventSwitchAssignerFunction>> _MulticontrollerFunctionsByRegularDictBackingField = new Dictionary<int, List<EventSwitchAssignerFunction>>();

        private void SelectSwitchMethod(EventSwitchAssignerFunction assignFunction, SwitchValueEventArgs e)
        {
            // A function whose Regular has no group is ignored.
            if (this._MulticontrollerFunctionsByRegularDictBackingField.TryGetValue(assignFunction.Regular, out var fnSet))
            {
                // A press or press-and-release lights only the function that fired and turns every
                // other function in its group off. Any other switch event type changes nothing.
                if (e.SwitchValue == SwitchEventType.Press || e.SwitchValue == SwitchEventType.PressAndRelease)
                {
                    foreach (var fn in fnSet)
                        fn.SendToDisplays(assignFunction == fn ? LedValueEventArgs.On : LedValueEventArgs.Off);
                }
                else if (e.SwitchValue == SwitchEventType.Release)
                {
                    // On release the released key's LED stays on as the current selection; the
                    // other LEDs in the set stay as they are.
                    assignFunction.SendToDisplays(LedValueEventArgs.On);
                }
            }
        }
    }
}
