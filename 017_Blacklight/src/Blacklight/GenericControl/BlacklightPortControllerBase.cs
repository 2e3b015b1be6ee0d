/*
 * Gives the base generic control shared by the controllers of primary and secondary Blacklight
 * ports, each built around one port driver. The constructor stores the driver, builds a function
 * ID builder from it, and creates an error-state reporter only in the broadcast family.
 * InitControl must run after construction: it calls the base first, then creates this port's
 * functions, whose names get the builder's port prefix, regular and index. The signal-lock and
 * redundancy functions are added only in the broadcast family, while the name, is-fitted and
 * redundancy reporter objects are created in every family.
 */
#region Using

using PRIRORA.BulkIO.GenericControl;
using PRIRORA.BulkIO.GenericControl.Functions;
using PRIRORA.Blacklight.GenericControl.Reporting;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl.Reporting;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Options;


#endregion

namespace Blacklight.GenericControl
{
    /// <summary>
    /// A BlacklightPortControllerBase provides the base functionality for generic control common to both Primary and Secondary
    /// Blacklight ports.
    /// </summary>
    internal abstract class BlacklightPortControllerBase : Controller
    {

        private readonly PRIRORA.Blacklight.BlacklightPortDriver portDriver;

        /// <summary>
        /// Stays null outside the broadcast family, so the BlacklightPortErrorStateReporter
        /// property returns null there.
        /// </summary>
        private readonly PRIRORA.Blacklight.GenericControl.Reporting.BlacklightPortErrorStateReporter errorStateReporter;
        private readonly PRIRORA.Blacklight.GenericControl.BlacklightPortFunctionIdBuilder functionIdBuilder;

        protected BlacklightPortControllerBase(PRIRORA.Blacklight.BlacklightPortDriver blacklightPortDriver)
        {
            PriroraAssert.Assert(blacklightPortDriver != null);


            portDriver = blacklightPortDriver;

            // Reads the driver through SaveAddin, so portDriver must already be assigned; the
            // builder throws ArgumentException for a driver that is neither primary nor secondary.
            functionIdBuilder = new PRIRORA.Blacklight.GenericControl.BlacklightPortFunctionIdBuilder(SaveAddin);

            if (Options.Options.IsBroadcastFamily)
            {
                errorStateReporter = new PRIRORA.Blacklight.GenericControl.Reporting.BlacklightPortErrorStateReporter(portDriver);
            }

        }

        public PRIRORA.Blacklight.BlacklightPortDriver SaveAddin
        {
            get
            {
                PriroraAssert.Assert(portDriver != null);
                return portDriver;
            }
        }


        public PRIRORA.Blacklight.GenericControl.Reporting.BlacklightPortErrorStateReporter BlacklightPortErrorStateReporter
        {
            get { return errorStateReporter; }
        }


        protected PRIRORA.Blacklight.GenericControl.BlacklightPortFunctionIdBuilder FunctionIdBuilder
        {
            get { return functionIdBuilder; }
        }


        public override void InitControl()
        {
            base.InitControl();

            // The function object is not kept here. Its ID joins the port prefix with "PortName"
            // and carries this port's regular and primary or secondary index.
            new HardwareComponentNameAssignerFunction(FunctionIdBuilder.BuildFunctionId("PortName"), portDriver);

            new HardwareIsFittedAssignerFunction(FunctionIdBuilder.BuildFunctionId("PortIsFitted"), portDriver);

            if (Options.Options.IsBroadcastFamily)
            {
                new SignalLockAssignerFunction(FunctionIdBuilder.BuildFunctionId("BlacklightPortSignalLock"), portDriver);

                new RedundancyAssignerFunction(FunctionIdBuilder.BuildFunctionId("BlacklightPortRedundancy"), portDriver);
            }

            // Created whatever the family is, unlike the two redundancy-related functions above.
            new RedundancyReporter(portDriver);
        }
    }
}
