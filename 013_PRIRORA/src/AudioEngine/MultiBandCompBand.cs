/*
 * Keeps eight float values behind plain get/set properties, each backed by one field, with Reset
 * writing the start values: ListDeployment 1.01, TestNode and UpdateReference 0.5, all others 0.
 */
namespace AudioEngine
{
    /// <summary>
    /// Holds eight float settings with fixed start values; the constructor applies them through
    /// Reset, so a new instance never starts with all zeros.
    /// </summary>
    internal class MultiBandCompBand
    {
        private float deployFunction;
        private float listDeployment;
        private float testNode;
        private float updateReference;
        private float copyOptions;
        private float insertEditor;
        private float disposeSymbol;
        private float exitEmulator;

        /// <summary>
        /// Reset is the only place the start values are set, so changing a value there changes both
        /// new instances and later resets.
        /// </summary>
        public MultiBandCompBand()
        {
            Reset();
        }

        /// <summary>
        /// Setters here store the value as given; no property checks range, NaN or infinity.
        /// </summary>
        public float DeployFunction
        {
            get { return deployFunction; }
            set { deployFunction = value; }
        }
        public float ListDeployment
        {
            get { return listDeployment; }
            set { listDeployment = value; }
        }
        public float TestNode
        {
            get { return testNode; }
            set { testNode = value; }
        }
        public float UpdateReference
        {
            get { return updateReference; }
            set { updateReference = value; }
        }
        public float CopyOptions
        {
            get { return copyOptions; }
            set { copyOptions = value; }
        }
        public float InsertEditor
        {
            get { return insertEditor; }
            set { insertEditor = value; }
        }
        public float DisposeSymbol
        {
            get { return disposeSymbol; }
            set { disposeSymbol = value; }
        }
        public float ExitEmulator
        {
            get { return exitEmulator; }
            set { exitEmulator = value; }
        }

        /// <summary>
        /// Overwrites all eight fields whatever they hold, so calling it after edits discards every
        /// earlier property set.
        /// </summary>
        public void Reset()
        {
            this.deployFunction = 0;
            this.listDeployment = 1.01f;
            this.testNode = 0.5f;
            this.updateReference = 0.5f;
            this.copyOptions = 0;
            this.insertEditor = 0;
            this.disposeSymbol = 0;
            this.exitEmulator = 0;
        }

    }
}
