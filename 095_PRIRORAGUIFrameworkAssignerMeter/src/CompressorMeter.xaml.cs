/*
 * Code-behind for a compressor meter whose constructor only loads the content defined in markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class CompressorMeter
    {
        public CompressorMeter()
        {
            InitializeComponent();
        }
    }
}
