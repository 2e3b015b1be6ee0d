using System;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Class which manages a single block of buttons within the crosspoint selector (16 inputs by 8 outputs).
    /// </summary>
    public class MatrixCrosspointSelectionBlock
    {
        /// <summary>
        /// Builds a fixed 16 by 8 grid of crosspoint buttons plus 8 output column selectors, all
        /// numbered from 1 so that a button's Regular and Index match the input and output numbers
        /// passed to SendPress.
        /// </summary>
        public MatrixCrosspointSelectionBlock(MatrixCrosspointBankGroupAssigner crosspointBankAssigner)
        {
            m_crosspointBankAssigner = crosspointBankAssigner;
            for (int i = 0; i < m_buttonMap.GetLength(0); ++i)
            {
                for (int j = 0; j < m_buttonMap.GetLength(1); ++j)
                {
                    m_buttonMap[i, j] = new CrosspointButton(i + 1, j + 1, this);
                }
            }
            for (int i = 0; i < m_crosspointSelectors.Length; ++i)
            {
                m_crosspointSelectors[i] = new OutputSelector(i + 1);
            }
        }

        #region SendPress
        /// <summary>
        /// Notify the bank group that a matrix crosspoint has been shortpressed.
        /// </summary>
        /// <param name="regular">The selected matrix input regular (1-16).</param>
        /// <param name="index">The selected matrix output regular (1-8).</param>
        public void SendPress(int regular, int index)
        {
            // A press on the crosspoint that is already lit is dropped, so the bank assigner only
            // hears about real changes of selection.
            if (m_selectedInput != regular || m_selectedOutput != index)
            {
                m_crosspointBankAssigner.ProcessPressFromCrosspointSelector(regular, index);
            }
        }
        #endregion

        #region SelectedCrosspointOnGui
        /// <summary>
        /// Updates the light GUI of the crosspoint selector block to show which crosspoints are selected.
        /// </summary>
        /// <param name="x">The selected matrix input regular (1-16), or out of range to clear the crosspoint highlight.</param>
        /// <param name="y">The selected matrix output regular (1-8), or out of range to clear the column highlight.</param>
        public void SetSelectedCrosspointOnGui(int x, int y)
        {
            // Work out whether the output changed before the stored selection is overwritten,
            // because both the clear and the set steps below depend on it.
            bool outputChanged = (m_selectedOutput != y);

            if ((m_selectedInput != x)
                || outputChanged)
            {
                // The old highlight must be cleared while m_selectedInput and m_selectedOutput
                // still hold the previous values; the enabled flags stop the lookup from indexing
                // the arrays with an out-of-range or initial zero value.
                if (outputChanged
                    && m_rowSelectorEnabled)
                {
                    // Clear selected column
                    m_crosspointSelectors[m_selectedOutput - 1].SendToDisplays(s_ledOff);
                }
                if (m_rowSelectorEnabled
                    && m_columnSelectorEnabled)
                {
                    // Clear selected crosspoint
                    m_buttonMap[m_selectedInput - 1, m_selectedOutput - 1].SendToDisplays(s_ledOff);
                }

                // A value outside 1-16 or 1-8 clears the highlight without touching the arrays,
                // e.g. passing 0 for x lights only the output column.
                m_columnSelectorEnabled = x >= 1 && x <= 16;
                m_rowSelectorEnabled = y >= 1 && y <= 8;

                m_selectedInput = x;
                m_selectedOutput = y;

                // The column LED is only re-sent when the output changed, so moving along one
                // column leaves its selector lit without sending it again.
                if (outputChanged
                    && m_rowSelectorEnabled)
                {
                    // Set selected column
                    m_crosspointSelectors[m_selectedOutput - 1].SendToDisplays(s_ledOn);
                }
                if (m_rowSelectorEnabled
                    && m_columnSelectorEnabled)
                {
                    // Set selected crosspoint
                    m_buttonMap[m_selectedInput - 1, m_selectedOutput - 1].SendToDisplays(s_ledOn);
                }
            }
        }
        #endregion

        #region Members
        private readonly MatrixCrosspointBankGroupAssigner m_crosspointBankAssigner;
        private bool m_rowSelectorEnabled;
        private bool m_columnSelectorEnabled;
        private int m_selectedInput = 0;
        private int m_selectedOutput;

        private static readonly LedValueEventArgs s_ledOn = LedValueEventArgs.On;
        private static readonly LedValueEventArgs s_ledOff = LedValueEventArgs.Off;

        private readonly CrosspointButton[,] m_buttonMap = new CrosspointButton[16, 8];
        private readonly OutputSelector[] m_crosspointSelectors = new OutputSelector[8];

        #endregion
        /// <summary>
        /// Inner class to manage the parent matrix crosspoint selector elements.
        /// </summary>
        private class CrosspointButton : AssignerFunction
        {
            private readonly MatrixCrosspointSelectionBlock m_owner;

            /// <summary>
            /// Starts off so that every LED is dark until SetSelectedCrosspointOnGui lights one.
            /// </summary>
            public CrosspointButton(int regular, int index, MatrixCrosspointSelectionBlock owner)
                : base("MatrixCrosspointSelector", AssignerRegularity.Regular, regular, index, DisplayAs.LED, MatrixCrosspointSelectionBlock.s_ledOff, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.Units, LedColourType.Bicolour, true) 
            {
                m_owner = owner;
            }

            protected override void Input(ValueEventArgs e)
            {
                // Only a short press selects; any other switch event or value type is ignored.
                if (e is SwitchValueEventArgs se
                    && se.SwitchValue == SwitchEventType.ShortPress)
                {
                    m_owner.SendPress(Regular, Index);
                }
            }
        }

        private class OutputSelector : AssignerFunction
        {
            public OutputSelector(int index)
                : base("MatrixInputRowSelector", AssignerRegularity.Count, 0, index, DisplayAs.LED, MatrixCrosspointSelectionBlock.s_ledOff, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.Units, LedColourType.Bicolour, true)
            {
            }

            protected override void Input(ValueEventArgs e)
            {
                // Column selectors are output only
            }
        }
    }
}
