/*
 * Builds a list of integer matrix-size settings, two for each index below the maximum of the
 * InputsOutputs regularity: an input count and an output count. Each setting is backed by an
 * assigner control bound by name to "NumInputs" or "NumOutputs". When a control's display changes,
 * the setting with the same control name takes the new value and MatricesChanged is raised.
 * ApplyMatricesUpdates turns sizes from the setup window into the same interleaved order and sends
 * only the changed ones to the assigner, decreases before increases. In Matrices, index 2k holds
 * the input size and 2k+1 the output size of matrix k.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    public class BackingDataMatricesViewModel : UIFramework.ViewModel
    {
        private static readonly SeverityTraceSource _logSource = new SeverityTraceSource("BackingDataMatricesViewModel");
        /// <summary>
        /// Serves both as the assigner regularity and, through its enum name, as the prefix of
        /// every control and storage name built below.
        /// </summary>
        private const AssignerRegularity _kinputsOutputsReg = AssignerRegularity.InputsOutputs;

        #region Import/Export Properties

        /// <summary>
        /// list of matrix size settings for iterating
        /// </summary>
        public List<ValueStorage<int>> Matrices { get; private set; }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public BackingDataMatricesViewModel(IValueStorageSendStatusFeedback feedback)
        {
            // Must exist before BuildMatrices runs, because that method appends to it.
            Matrices = new List<ValueStorage<int>>();
            BuildMatrices(feedback);
        }

        /// <summary>
        /// build the matrix size settings and the assigners to drive each matrix
        /// </summary>
        /// <param name="feedback"></param>
        private void BuildMatrices(IValueStorageSendStatusFeedback feedback)
        {
            StringBuilder sb = new StringBuilder();
            // Each pass adds two entries, so Matrices.Count ends at twice this maximum; for
            // example, a maximum of 3 gives six settings.
            for (int i = 0; i < AssignerRegularityHelper.Max(_kinputsOutputsReg); i++)
            {
                sb.Clear();
                // Appending the enum writes its name, so for i = 0 the control is named
                // "InputsOutputs_input_control_0". IntValueChanged finds settings by this name, so
                // each name must be unique.
                sb.Append(_kinputsOutputsReg).Append("_input_control_").Append(i.ToString());
                // The loop counts from zero, but the control and the AssignByName call below both
                // use i + 1, so matrix 0 is bound at index 1.
                AutoEventAssignerControl iss = new AutoEventAssignerControl(sb.ToString(), AssignerRegularity.NoRegularity, i + 1, 0);
                iss.DisplayChanged += IntValueChanged;
                sb.Clear();
                sb.Append(_kinputsOutputsReg).Append("Inputs").Append(i.ToString());
                Matrices.Add(new ValueStorage<int>(iss, sb.ToString(), feedback));
                // Binds this control to the server's "NumInputs" value for the same one-based
                // index.
                AssignerLib.Assigner.TheAssigner.AssignByName(iss, "NumInputs", _kinputsOutputsReg, i + 1, 0);

                sb.Clear();
                sb.Append(_kinputsOutputsReg).Append("_output_control_").Append(i.ToString());
                iss = new AutoEventAssignerControl(sb.ToString(), AssignerRegularity.NoRegularity, i + 1, 0);
                iss.DisplayChanged += IntValueChanged;
                sb.Clear();
                sb.Append(_kinputsOutputsReg).Append("Outputs").Append(i.ToString());
                Matrices.Add(new ValueStorage<int>(iss, sb.ToString(), feedback));
                AssignerLib.Assigner.TheAssigner.AssignByName(iss, "NumOutputs", _kinputsOutputsReg, i + 1, 0);
            }
        }

        /// <summary>
        /// Handler for int value changes (displays)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IntValueChanged(object sender, ValueEventArgs e)
        {
            // Matches a setting whose ControlName equals the sending control's Name. The sender
            // must be an AssignableControl and e must be an IntValueEventArgs, or the casts throw.
            Predicate<ValueStorage<int>> findSetting = i => i.ControlName == ((AssignableControl)sender).Name;
            IntValueEventArgs ievArgs = (IntValueEventArgs)e;

            ValueStorage<int> setting = this.Matrices.Find(findSetting);
            // A change from a control with no matching setting is ignored, and no MatricesChanged
            // event is raised.
            if (setting == null)
            {
                return;
            }

            setting.StoredValue = ievArgs.IntValue;

            OnMatricesChanged();
        }

        /// <summary>
        /// apply updates to the View Models from the Matrices provided by the Matrices Setup Window
        /// </summary>
        /// <param name="matrices">List of matrix setup model views</param>
        /// <returns>Indicates if any matrices were updated</returns>
        public bool ApplyMatricesUpdates(IEnumerable<MatrixSetupViewModel> matrices)
        {
            // Filled as inputs then outputs for each matrix, so indexes line up with Matrices.
            List<int> newMatrixSizes = new List<int>();
            bool matricesUpdated = false;
            List<Tuple<ValueStorage<int>, IntValueEventArgs>> decreaseSettings = new List<Tuple<ValueStorage<int>, IntValueEventArgs>>();
            List<Tuple<ValueStorage<int>, IntValueEventArgs>> increaseSettings = new List<Tuple<ValueStorage<int>, IntValueEventArgs>>();

            // turn into a list of ints
            foreach (MatrixSetupViewModel sInst in matrices)
            {
                newMatrixSizes.Add(sInst.Inputs);
                newMatrixSizes.Add(sInst.Outputs);
            }

            // On a count mismatch nothing is sent and false is returned; for example, two matrices
            // from the window give 4 values against 6 settings.
            if (this.Matrices.Count == newMatrixSizes.Count)
            {
                // split instance settings into increasing and decreasing lists
                for (int i = 0; i < this.Matrices.Count; i++)
                {
                    // Equal values fall into neither list, so a setting appears at most once. For
                    // example, stored 8 and new 4 goes to the decrease list.
                    if (newMatrixSizes[i] < this.Matrices[i].StoredValue)
                    {
                        matricesUpdated = true;
                        decreaseSettings.Add(new Tuple<ValueStorage<int>, IntValueEventArgs>(this.Matrices[i], new IntValueEventArgs(newMatrixSizes[i])));
                    }
                    if (newMatrixSizes[i] > this.Matrices[i].StoredValue)
                    {
                        matricesUpdated = true;
                        increaseSettings.Add(new Tuple<ValueStorage<int>, IntValueEventArgs>(this.Matrices[i], new IntValueEventArgs(newMatrixSizes[i])));
                    }
                }
            }
            else
            {
                _logSource.TraceInformation("The Matrices provided are not equal to the Matrices on the server.");
            }

            // send decreasing values first
            foreach (Tuple<ValueStorage<int>, IntValueEventArgs> sett in decreaseSettings)
            {
                // StoredValue is not changed here; it changes only when the control's display
                // change comes back through IntValueChanged.
                sett.Item1.SendValueToAssigner(sett.Item2);
            }

            // now send increasing values
            foreach (Tuple<ValueStorage<int>, IntValueEventArgs> sett in increaseSettings)
            {
                sett.Item1.SendValueToAssigner(sett.Item2);
            }

            // tell upstream to check for matrix updates
            return matricesUpdated;
        }

        #region Events

        #region Matrices Changed

        /// <summary>
        /// Indentifies we've received a matrix size from the server
        /// </summary>
        public event EventHandler MatricesChanged;

        /// <summary>
        /// Fires the Matrices Changed event.
        /// </summary>
        protected virtual void OnMatricesChanged()
        {
            // With no subscribers the null-conditional call does nothing.
            MatricesChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #endregion
    }
}
