/*
 * Base view model for stage boxes that build a fixed monitoring and control tree: two fans, two
 * PSUs and seven temperature sensors, plus an operating level, an auto-pad switch, an ownership
 * block and a channel block sized by the subclass's input count. The constructor creates every
 * part, assigns it to a property whose setter is private, and passes it to AddChildren, so every
 * part exists once construction finishes and none is replaced afterwards.
 */
using System;
using System.Collections.ObjectModel;
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

// ReSharper disable once CheckNamespace
namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public abstract class CompensatedStageBoxVm : DanteDeviceViewModel, IHasChannels, IHasFans, IHasPsus, IHasTemperatureSensors,
        IHasAutoPad, IHasOperatingLevel
    {
        protected CompensatedStageBoxVm(int numInputs)
        {
            // Each factory receives a number and stores it on the new item; the counts 2, 2 and 7
            // are the same for every subclass.
            Fans = BuildCollection(2, number => new FanViewModel {Number = number});
            Psus = BuildCollection(2, number => new PsuViewModel {Number = number});
            TemperatureSensors = BuildCollection(7, number => new TemperatureSensorViewModel {Number = number});

            AddChildren(Fans);
            AddChildren(Psus);
            AddChildren(TemperatureSensors);

            // An assignment expression has the type of its left side, here the property's
            // interface type, so each as-cast restores the concrete view model type for
            // AddChildren; AutoPadEnable is already declared with its concrete type and needs no
            // cast.
            AddChildren((OperatingLevel = new CompensatedOperatingLevelViewModel()) as CompensatedOperatingLevelViewModel,
                AutoPadEnable = new LedSwitchAssignerControlViewModel(),
                (Ownership = new CompensatedDeviceOwnershipViewModel()) as CompensatedDeviceOwnershipViewModel,
                (Channels = new CompensatedChannelsVm(numInputs)) as CompensatedChannelsVm);
        }

        /// <summary>
        /// Index plus one: Index 0 gives 1, Index 3 gives 4.
        /// </summary>
        [ScopeRegularSpecifierProperty]
        public int Regular => Index + 1;


        [AssignableComponent("OperatingLevel")]
        public IOperatingLevel OperatingLevel { get; private set; }

        [AssignableCompensatedDeviceControlAttribute("AutoPadEnable")]
        public LedSwitchAssignerControlViewModel AutoPadEnable { get; private set; } 


        [AssignableComponent("Ownership")]
        public IOwnership Ownership { get; private set; }

        [AssignableComponent("Fans")]
        public ReadOnlyObservableCollection<FanViewModel> Fans { get; private set; }

        [AssignableComponent("PSUs")]
        public ReadOnlyObservableCollection<PsuViewModel> Psus { get; private set; }

        [AssignableComponent("Temperatures")]
        public ReadOnlyObservableCollection<TemperatureSensorViewModel> TemperatureSensors { get; private set; }

        [AssignableComponent("Channels")]
        public IChannelsVm Channels { get; private set; }

    }
}
