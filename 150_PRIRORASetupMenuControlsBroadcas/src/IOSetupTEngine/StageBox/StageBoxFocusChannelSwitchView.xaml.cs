/*
 * Holds code-behind for four focus channel views. Only FocusChannelGainView has logic: it pushes a
 * numeric gain typed into a text box to the server through the data context's current gain.
 */
using System;
using System.Windows;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine.StageBox
{
    public partial class FocusChannelGainView
    {
        public FocusChannelGainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on preview text input and reads the text box's Text. When the text parses as a
        /// double, that value is requested on the server for the current gain. Each guard returns
        /// quietly: a source that is not a PriroraTextBox, a data context that is not IHasGain, or
        /// a null CurrentGain.
        /// </summary>
        private void FocusInputChannel_OnPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            PriroraTextBox target = e.OriginalSource as  PriroraTextBox;

            if (target == null)
            {
                return;
            }

            IHasGain vm = DataContext as IHasGain;
            if (vm == null) return;

            var gain = vm.CurrentGain;

            if (gain == null)
            {
                return;
            }

            double value;

            // Text that does not parse sends nothing. The handler never sets e.Handled, so the
            // typed input carries on to the text box either way.
            if (Double.TryParse(target.Text, out value))
            {
                gain.RealValueViewModel.RequestSetInServer(value);
            }
        }
    }

    public partial class FocusChannelInputParamView
    {
        public FocusChannelInputParamView()
        {
            InitializeComponent();
        }
    }

    public partial class FocusInputChannelView
    {
        public FocusInputChannelView()
        {
            InitializeComponent();
        }
    }

    public partial class FocusOutputChannelView
    {
        public FocusOutputChannelView()
        {
            InitializeComponent();
        }
    }
}
