/*
 * Supplies BaseOverviewLayer with the assigner regularities to show, chosen by product family.
 * Each family gets a fixed list extended by optional entries according to feature options, and the
 * padded flag is passed to the base unchanged.
 */
using System.Linq;
using Options;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib.Layers;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    public class OverviewLayer : BaseOverviewLayer
    {
        public OverviewLayer(bool padded = true) : base(padded) { }


        /// <summary>
        /// Built once during type initialization, so the option flags must already be set when the
        /// class is first used. It holds 12 fixed entries, then Dim when HasDawControl and
        /// OscInputSync when SupportsOscControl, giving 12 to 14 entries in this order.
        /// </summary>
        private static readonly AssignerRegularity[] liveDestinations =
            new AssignerRegularity[]
            {
                AssignerRegularity.FaderControl,
                AssignerRegularity.FaderControlOutput,
                AssignerRegularity.MuteControl,
                AssignerRegularity.MuteControlOutput,
                AssignerRegularity.PanoControl,
                AssignerRegularity.PanoControlOutput,
                AssignerRegularity.PanoRotationControl,
                AssignerRegularity.PanoRotationControlOutput,
                AssignerRegularity.Input,
                AssignerRegularity.PerMatrixChan,
                AssignerRegularity.Output,
                AssignerRegularity.MuteGroupText
            }.Concat( Options.Options.HasDawControl
                          ? new[]
                              {
                                  AssignerRegularity.Dim
                              }
                          : new AssignerRegularity[ 0 ] ).Concat( Options.Options.SupportsOscControl
                                                                      ? new[]
                                                                          {
                                                                              AssignerRegularity.OscInputSync
                                                                          }
                                                                      : new AssignerRegularity[ 0 ] ).ToArray();

        /// <summary>
        /// Built once in the same way: 7 fixed entries, using the Core variants for input and
        /// output, plus Dim when HasDawControl.
        /// </summary>
        private static readonly AssignerRegularity[] broadcastDestinations =
            new AssignerRegularity[]
            {
                AssignerRegularity.FaderControl,
                AssignerRegularity.MuteControl,
                AssignerRegularity.PanoControl,
                AssignerRegularity.PanoRotationControl,
                AssignerRegularity.InputCore,
                AssignerRegularity.OutputCore,
                AssignerRegularity.Input
            }.Concat( Options.Options.HasDawControl
                          ? new[]
                              {
                                  AssignerRegularity.Dim
                              }
                          : new AssignerRegularity[ 0 ] ).ToArray();


        protected override AssignerRegularity[] GetRegularities()
        {
            // Live is tested first, so a configuration reporting both families gets the live list.
            if ( Options.Options.IsLiveFamily )
            {
                return liveDestinations;
            }
            if ( Options.Options.IsBroadcastFamily )
            {
                return broadcastDestinations;
            }
            // With neither family set the assert fails, and if execution continues the caller
            // receives null.
            PriroraAssert.Assert( false );
            return null;
        }
    }
}
