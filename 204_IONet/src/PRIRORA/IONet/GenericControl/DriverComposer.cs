using System;
using PRIRORA.IONet.GenericControl.Construction;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// Registers the controllers of the IO network's own parameter types (as each device driver's composer registers its
    /// own): a device's analogue gains get a <see cref="GroupedFloatAnalogueGainParameterController"/>, named after the
    /// parameter.
    /// </summary>
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            Profiler.Instance.RegisterParameterControllerFactories(new GainParameterControllerFactory());
        }

        private sealed class GainParameterControllerFactory : ParameterControllerFactory
        {
            protected override Type ControlledParameterType => typeof(GainParameter);

            protected override ParameterController Build(Args args)
            {
                return new GroupedFloatAnalogueGainParameterController(args.FunctionId, AutoSection.None, new[] { args.Parameter.Name });
            }
        }
    }
}
