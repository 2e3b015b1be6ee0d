/*
 * Builds four general-purpose inputs and four outputs, numbered 1 to 4, exposes them as read-only
 * observable collections named "Inputs" and "Outputs", and adds each one as a child.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

// ReSharper disable once CheckNamespace
namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public class GpioRangeVm : ContainerViewModel, IGpioRangeVm
    {
        public const int GpioCount = 4;


        public GpioRangeVm()
        {
            // Must run first: the AddChildren calls below read the collections it fills, which
            // would otherwise still be null.
            BuildGpios();

            // Cast turns the interface-typed elements back into concrete types; each element
            // qualifies because BuildGpios creates only GpiVm and GpoVm instances.
            AddChildren(Gpis.Cast<GpiVm>());
            AddChildren(Gpos.Cast<GpoVm>());
        }

        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IGpiVm> Gpis { get; private set; }


        [AssignableComponent("Outputs")]
        public ReadOnlyObservableCollection<IGpoVm> Gpos { get; private set; }


        private void BuildGpios()
        {
            // Enumerable.Range(1, GpioCount) yields 1, 2, 3, 4, so the first input gets GpiNumber
            // 1 and the last gets 4.
            Gpis = new ReadOnlyObservableCollection<IGpiVm>(
                new ObservableCollection<IGpiVm>(Enumerable.Range(1, GpioCount)
                    .Select(number => new GpiVm
                    {
                        GpiNumber = number
                    }).ToArray()));

            Gpos = new ReadOnlyObservableCollection<IGpoVm>(
                new ObservableCollection<IGpoVm>(Enumerable.Range(1, GpioCount)
                    .Select(number => new GpoVm
                    {
                        GpoNumber = number
                    }).ToArray()));
        }
    }
}
