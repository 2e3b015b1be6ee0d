using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioServer.ProcessingBlockLib
{
    /// <summary>
    /// Builds the parameter controllers of an input source's control section (a program exports one through MEF, as
    /// 020's mic amp controller set does): the names of the functions the section reads, and the controllers with the
    /// assigner functions that go with them.
    /// </summary>
    public interface IBuildsInputSourceControlSectionParameterControllers
    {
        /// <summary>The stems of every function name the controllers are built under.</summary>
        HashSet<string> FunctionNameStems { get; }

        string CompensatedGainFunctionName { get; }

        string NetIoMicGainFunctionName { get; }

        string NetIoMicGainCompPointFunctionName { get; }

        string NetIoPadFunctionName { get; }

        string NetIoPadAmountFunctionName { get; }

        string NetIoAutoPadFunctionName { get; }

        /// <summary>
        /// Builds the controllers, each under the id <paramref name="buildIdFromName"/> makes from its function name;
        /// the assigner functions that go with them come back in <paramref name="supplementaryAssignerFunctions"/>.
        /// </summary>
        ParameterController[] BuildParameterControllers(Func<string, FunctionId> buildIdFromName, AutoSection autoSection,
                                                        out AssignerFunction[] supplementaryAssignerFunctions);
    }
}
