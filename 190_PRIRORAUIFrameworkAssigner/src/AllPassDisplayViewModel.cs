/*
 * Drives an equaliser-style plot from an EQGraphViewModel. Whenever the graph's parameters or
 * output validity change, the new values are pushed into slot 0 of a MultiEQGraphCalc that
 * computes the plot points. The calculator and the graph are created once in the constructor, and
 * LoadInScope later binds the graph to an assigner control named "Graph".
 */
namespace PRIRORA.UIFramework.Assigner
{
    using System.Collections.Generic;

    using PRIRORA.DisplayUtils;
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// The all pass display view model.
    /// </summary>
    public class AllPassDisplayViewModel : ViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// The plot's x axis runs from 17 to 23000 and is sampled at the point count given to the
        /// constructor, which is 200 unless overridden.
        /// </summary>
        const double graphXAxisMin = 17;
        const double graphXAxisMax = 23000;
        const int numberOfGraphPlotPoints = 200;

        private MultiEQGraphCalc multiGraphCalcVariable;

        private EQGraphViewModel graph;

        public AllPassDisplayViewModel(int graphPlotPointCount = numberOfGraphPlotPoints)
        {
            this.MultiGraphCalc = new MultiEQGraphCalc(
                                      graphXAxisMin,
                                      graphXAxisMax,
                                      graphPlotPointCount,
                                      1,
                                      false,
                                      true,
                                      180.0);

            this.Graph = new EQGraphViewModel();

            this.Graph.EQGraphParamsChanged += this.GraphOnEQGraphParamsChanged;

            this.Graph.OutputValidityChanged += this.GraphOnOutputValidityChanged;

            // Seeds the calculator's validity from the graph's starting state, since the event
            // alone would only report later changes.
            this.GraphOnOutputValidityChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Gets the equaliser graph plot point calculator
        /// </summary>
        public MultiEQGraphCalc MultiGraphCalc
        {
            get { return this.multiGraphCalcVariable; }

            private set { this.multiGraphCalcVariable = value; }
        }

        public EQGraphViewModel Graph
        {
            get { return this.graph; }

            private set { this.graph = value; }
        }

        private void GraphOnEQGraphParamsChanged(object sender, System.EventArgs e)
        {
            // Index 0 is the only function slot this class updates.
            this.MultiGraphCalc.Update(0, this.Graph.EQGraphParams);
        }

        private void GraphOnOutputValidityChanged(object sender, System.EventArgs e)
        {
            this.MultiGraphCalc.SetFunctionValid(0, this.Graph.OutputValid == OutputValidity.Valid);
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            new Dictionary<IBuildsAssignerControl, string> {
                { this.Graph, "Graph" }
            }.BuildAssignerControls(assignerScope);
        }
    }
}
