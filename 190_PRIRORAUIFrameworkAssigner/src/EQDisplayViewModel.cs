/*
 * Ties up to ten EQ graph view models to one MultiEQGraphCalc that plots over a 17 to 23000
 * frequency range. The constructor creates each graph and wires its two events to handlers. Those
 * handlers forward the graph's parameters or its validity to the calculator slot that
 * EQDisplayLabels gives it. With the default six functions only the HPF, LPF and Band1 to Band4
 * graphs exist; passing 10 adds Band5 to Band8. LoadInScope registers the graphs with an
 * AssignerScope under their property names.
 */
using System;
using System.Collections.Generic;
using PRIRORA.DisplayUtils;

namespace PRIRORA.UIFramework.Assigner
{
    public class EQDisplayViewModel : ViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Six calculator functions: HPF, LPF and four bands, which are EQDisplayLabels 0 to 5.
        /// </summary>
        private const int DefaultNumBands = 6;

        private const double MinFreq = 17, MaxFreq = 23000;
        private const int InitialPlotPoints = 200;

        #region Public Properties and Fields

        /// <summary>
        /// Sizes the calculator and decides in the constructor whether Band5Graph to Band8Graph are
        /// created; LoadInScope tests it again to decide whether to register them.
        /// </summary>
        public int NumBands { get; set; }

        public MultiEQGraphCalc GraphCalc { get; private set; }

        public EQGraphViewModel HPFGraph { get; private set; }
        public EQGraphViewModel LPFGraph { get; private set; }

        public EQGraphViewModel Band1Graph { get; private set; }
        public EQGraphViewModel Band2Graph { get; private set; }
        public EQGraphViewModel Band3Graph { get; private set; }
        public EQGraphViewModel Band4Graph { get; private set; }
        public EQGraphViewModel Band5Graph { get; private set; }
        public EQGraphViewModel Band6Graph { get; private set; }

        /// <summary>
        /// Band5Graph to Band8Graph stay null unless the constructor received 10 bands.
        /// </summary>
        public EQGraphViewModel Band7Graph { get; private set; }
        public EQGraphViewModel Band8Graph { get; private set; }

        #endregion

        public EQDisplayViewModel(int graphPlotPointCount = InitialPlotPoints, int numBands = DefaultNumBands)
        {
            this.NumBands = numBands;

            // Created before any graph, so the SetValid calls below already have a calculator to
            // write to.
            this.GraphCalc = new MultiEQGraphCalc(MinFreq, MaxFreq, graphPlotPointCount, this.NumBands, true, false, 180d);

            this.HPFGraph = new EQGraphViewModel();
            this.HPFGraph.EQGraphParamsChanged += this.HPFUpdate;
            this.HPFGraph.OutputValidityChanged += this.HPFSetValid;
            // Pushes this graph's current validity into the calculator now, instead of waiting for
            // a first OutputValidityChanged event.
            this.HPFSetValid(this, EventArgs.Empty);

            this.LPFGraph = new EQGraphViewModel();
            this.LPFGraph.EQGraphParamsChanged += this.LPFUpdate;
            this.LPFGraph.OutputValidityChanged += this.LPFSetValid;
            this.LPFSetValid(this, EventArgs.Empty);

            this.Band1Graph = new EQGraphViewModel();
            this.Band1Graph.EQGraphParamsChanged += this.Band1Update;
            this.Band1Graph.OutputValidityChanged += this.Band1SetValid;
            this.Band1SetValid(this, EventArgs.Empty);

            this.Band2Graph = new EQGraphViewModel();
            this.Band2Graph.EQGraphParamsChanged += this.Band2Update;
            this.Band2Graph.OutputValidityChanged += this.Band2SetValid;
            this.Band2SetValid(this, EventArgs.Empty);

            this.Band3Graph = new EQGraphViewModel();
            this.Band3Graph.EQGraphParamsChanged += this.Band3Update;
            this.Band3Graph.OutputValidityChanged += this.Band3SetValid;
            this.Band3SetValid(this, EventArgs.Empty);

            this.Band4Graph = new EQGraphViewModel();
            this.Band4Graph.EQGraphParamsChanged += this.Band4Update;
            this.Band4Graph.OutputValidityChanged += this.Band4SetValid;
            this.Band4SetValid(this, EventArgs.Empty);

            // Ten functions are HPF, LPF and eight bands, labels 0 to 9. Any other count,
            // including 6 or values above 10, keeps only Band1 to Band4.
            if (this.NumBands == 10)  //8 bands
            {
                this.Band5Graph = new EQGraphViewModel();
                this.Band5Graph.EQGraphParamsChanged += this.Band5Update;
                this.Band5Graph.OutputValidityChanged += this.Band5SetValid;

                this.Band6Graph = new EQGraphViewModel();
                this.Band6Graph.EQGraphParamsChanged += this.Band6Update;
                this.Band6Graph.OutputValidityChanged += this.Band6SetValid;

                this.Band7Graph = new EQGraphViewModel();
                this.Band7Graph.EQGraphParamsChanged += this.Band7Update;
                this.Band7Graph.OutputValidityChanged += this.Band7SetValid;

                this.Band8Graph = new EQGraphViewModel();
                this.Band8Graph.EQGraphParamsChanged += this.Band8Update;
                this.Band8Graph.OutputValidityChanged += this.Band8SetValid;
            }
        }

        #region Event Handlers

        /// <summary>
        /// Each Update handler ignores the event args and reads the parameters from its own graph.
        /// It writes them to the slot named by its label; for example, LPF writes to slot 1.
        /// </summary>
        private void LPFUpdate(object sender, EventArgs e)
        {
            this.GraphCalc.Update((int)EQDisplayLabels.LPF, this.LPFGraph.EQGraphParams);
        }

        /// <summary>
        /// The calculator gets only a bool, so any OutputValidity other than Valid counts as
        /// invalid.
        /// </summary>
        private void LPFSetValid(object sender, EventArgs e)
        {
            this.GraphCalc.SetFunctionValid((int)EQDisplayLabels.LPF, this.LPFGraph.OutputValid == NetworkTypes.OutputValidity.Valid);
        }

        private void HPFUpdate(object sender, EventArgs e)
        {
            this.GraphCalc.Update((int)EQDisplayLabels.HPF, this.HPFGraph.EQGraphParams);
        }

        private void HPFSetValid(object sender, EventArgs e)
        {
            this.GraphCalc.SetFunctionValid((int)EQDisplayLabels.HPF, this.HPFGraph.OutputValid == NetworkTypes.OutputValidity.Valid);
        }

        private void Band1Update(object sender, EventArgs e)
        {
            this.GraphCalc.Update((int)EQDisplayLabels.Band1, this.Band1Graph.EQGraphParams);
        }

        private void Band1SetValid(object sender, EventArgs e)
        {
            this.GraphCalc.SetFunctionValid((int)EQDisplayLabels.Band1, this.Band1Graph.OutputValid == NetworkTypes.OutputValidity.Valid);
        }

        private void Band2Update(object sender, EventArgs e)
        {
            this.GraphCalc.Update((int)EQDisplayLabels.Band2, this.Band2Graph.EQGraphParams);
        }

        private void Band2SetValid(object sender, EventArgs e)
        {
            this.GraphCalc.SetFunctionValid((int)EQDisplayLabels.Band2, this.Band2Graph.OutputValid == NetworkTypes.OutputValidity.Valid);
        }

        private void Band3Update(object sender, EventArgs e)
        {
            this.GraphCalc.Update((int)EQDisplayLabels.Band3, this.Band3Graph.EQGraphParams);
        }

        private void Band3SetValid(object sender, EventArgs e)
        {
            this.GraphCalc.SetFunctionValid((int)EQDisplayLabels.Band3, this.Band3Graph.OutputValid == NetworkTypes.OutputValidity.Valid);
        }

        private void Band4Update(object sender, EventArgs e)
        {
            this.GraphCalc.Update((int)EQDisplayLabels.Band4, this.Band4Graph.EQGraphParams);
        }

        private void Band4SetValid(object sender, EventArgs e)
        {
            this.GraphCalc.SetFunctionValid((int)EQDisplayLabels.Band4, this.Band4Graph.OutputValid == NetworkTypes.OutputValidity.Valid);
        }

        private void Band5Update(object sender, EventArgs e)
        {
            this.GraphCalc.Update((int)EQDisplayLabels.Band5, this.Band5Graph.EQGraphParams);
        }

        private void Band5SetValid(object sender, EventArgs e)
        {
            this.GraphCalc.SetFunctionValid((int)EQDisplayLabels.Band5, this.Band5Graph.OutputValid == NetworkTypes.OutputValidity.Valid);
        }

        private void Band6Update(object sender, EventArgs e)
        {
            this.GraphCalc.Update((int)EQDisplayLabels.Band6, this.Band6Graph.EQGraphParams);
        }

        private void Band6SetValid(object sender, EventArgs e)
        {
            this.GraphCalc.SetFunctionValid((int)EQDisplayLabels.Band6, this.Band6Graph.OutputValid == NetworkTypes.OutputValidity.Valid);
        }

        private void Band7Update(object sender, EventArgs e)
        {
            this.GraphCalc.Update((int)EQDisplayLabels.Band7, this.Band7Graph.EQGraphParams);
        }

        private void Band7SetValid(object sender, EventArgs e)
        {
            this.GraphCalc.SetFunctionValid((int)EQDisplayLabels.Band7, this.Band7Graph.OutputValid == NetworkTypes.OutputValidity.Valid);
        }

        private void Band8Update(object sender, EventArgs e)
        {
            this.GraphCalc.Update((int)EQDisplayLabels.Band8, this.Band8Graph.EQGraphParams);
        }

        private void Band8SetValid(object sender, EventArgs e)
        {
            this.GraphCalc.SetFunctionValid((int)EQDisplayLabels.Band8, this.Band8Graph.OutputValid == NetworkTypes.OutputValidity.Valid);
        }

        #endregion

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The collection initializer calls Add, which throws on a repeated key; every graph
            // here is a separate instance. The names match the property names.
            Extensions.BuildAssignerControls(assignerScope, new Dictionary<IBuildsAssignerControl, string>
            {
                { this.HPFGraph, "HPFGraph" },
                { this.LPFGraph, "LPFGraph" },
                { this.Band1Graph, "Band1Graph" },
                { this.Band2Graph, "Band2Graph" },
                { this.Band3Graph, "Band3Graph" },
                { this.Band4Graph, "Band4Graph" }
            });

            // Uses the same test as the constructor does when it creates Band5Graph to Band8Graph.
            if (this.NumBands == 10)
            {
                Extensions.BuildAssignerControls(assignerScope, new Dictionary<IBuildsAssignerControl, string>
                {
                    { this.Band5Graph, "Band5Graph" },
                    { this.Band6Graph, "Band6Graph" },
                    { this.Band7Graph, "Band7Graph" },
                    { this.Band8Graph, "Band8Graph" }
                });
            }
        }

        /// <summary>
        /// These are the slot numbers in GraphCalc. The filters take 0 and 1 and the bands follow
        /// from 2, so BandN maps to slot N + 1; for example, Band4 is 5.
        /// </summary>
        private enum EQDisplayLabels
        {
            HPF = 0,
            LPF = 1,
            Band1 = 2,
            Band2 = 3,
            Band3 = 4,
            Band4 = 5,
            Band5 = 6,
            Band6 = 7,
            Band7 = 8,
            Band8 = 9,
        }
    }
}
