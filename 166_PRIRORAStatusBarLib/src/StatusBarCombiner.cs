using System.Collections.Generic;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;


namespace PRIRORA.StatusBarLib
{
    /// <summary>
    /// Joins several status bar functions to one combiner function. A proxy is assigned to each
    /// bar, and any message from a bar is forwarded through the combiner.
    /// </summary>
    public class StatusBarCombiner
    {

        public StatusBarCombiner(FunctionId combinerFuncId, params NetworkFunctionId[] barFuncs)
        {
            // MAke the combiner function
            StatusBarCombiner_Function func = new StatusBarCombiner_Function(combinerFuncId);
            foreach (NetworkFunctionId n in barFuncs)
            {
                // make a proxy - the Assigner demands AssignableControl parameter rather than an AssignableFunction
                // This means that the StatusBarCombiner must be an AssignableControl, but that's not the job it should be doing
                // so instead I have created this StatusBarCombiner_Proxy piece to fit the design.
                // This way the SBC has a pointer to the Combiner_Function
                StatusBarCombiner_Proxy prox = new StatusBarCombiner_Proxy(func);
                // The list is static, so it holds proxies from every combiner instance. A ready
                // signal on any combiner retests all of them.
                sm_AllElms.Add(prox);   // keep track so we can test
                AssignerLib.Assigner.TheAssigner.AssignById(prox, n, n.Location);   // the StatusBarCombiner_Proxy is the assignment proxy

            }
        }

        ////////////////////////////////////////////////////////////////////////////////////////////
        // A collection of the proxies
        private static readonly List<StatusBarCombiner_Proxy> sm_AllElms = new List<StatusBarCombiner_Proxy>();

        ////////////////////////////////////////////////////////////////////////////////////////////
        // StatusBarCombiner_Proxy
        private class StatusBarCombiner_Proxy : AssignerControl
        {
            private readonly StatusBarCombiner_Function assignerLink;
            // keeping a pointer to the StatusBarCombiner_Function so we can call a public routine on it later

            public StatusBarCombiner_Proxy(StatusBarCombiner_Function link)
                : base("Status Bar Combiner", AssignerRegularity.Measured, sm_NextProxyId++, 0)
            {
                assignerLink = link;
            }
            // Gives each proxy its own regular number
            private static int sm_NextProxyId = 1;
            /// <summary>
            /// Every bar's messages fan out through the single shared combiner function.
            /// </summary>
            public override void DisplayMessage(MsgEventArgs m)
            {
                assignerLink.AllSendMessage(m);
            }

            public override void Display(ValueEventArgs e)
            {
            }

            /// <summary>
            /// On prepare, sends true to the assigned bar function. The StatusBar reads this as its
            /// ready signal and flushes its queue.
            /// </summary>
            public override void Prepare(PrepareEventArgs e)
            {
                TestNetwork();
            }

            // Sends a true value to the assigned status bar function
            public void TestNetwork()
            {
                Send(BoolValueEventArgs.True);
            }


        }

        /////////////////////////////////////////////////////////////////////////////////////////
        // StatusBarCombiner_Function
        // The main implementation of the Status bar combiner
        private class StatusBarCombiner_Function : AssignerFunction
        {
            public StatusBarCombiner_Function(FunctionId fid)
                : base(fid, DisplayAs.BoolController, null, InputValidity.Both, OutputValidity.Both, DisplayUnits.Auto, LedColourType.Combo, true)
            {
            }
            protected override void Input(ValueEventArgs e)
            {
                BoolValueEventArgs evBool = e as BoolValueEventArgs;
                // Only true re-signals the bars. False and other values are dropped.
                if (evBool == null || !evBool.BoolValue)
                {
                    return;
                }

                foreach (StatusBarCombiner_Proxy r in StatusBarCombiner.sm_AllElms)
                {
                    r.TestNetwork();
                }
            }

        }
    }
}
