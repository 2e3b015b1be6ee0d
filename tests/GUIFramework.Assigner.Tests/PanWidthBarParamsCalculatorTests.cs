using PRIRORA.GUIFramework.Assigner.Converters;
using PRIRORA.NetworkTypes;
using Xunit;

namespace GUIFramework.Assigner.Tests
{
    /// <summary>
    /// The assigner controls' rules that run without WPF. The faders, panners and level bars are WPF controls, and
    /// the view models that the level bar, pan graph and up-mixer calculators read take the WPF dispatcher
    /// (PresentationFramework, which Mono lacks); what is left is the pan width bar's state with no pan view model.
    /// </summary>
    public class PanWidthBarParamsCalculatorTests
    {
        [Fact]
        public void WithoutAPanViewModelTheBarIsCentredWithNoWidthAndReportedOnce()
        {
            var calculator = new PanWidthBarParamsCalculator();
            var changes = 0;
            calculator.ParamsChanged += (sender, args) => changes++;

            calculator.SetViewModels(null, null);
            calculator.SetViewModels(null, null);

            Assert.Equal(1, changes);
            Assert.Equal(OutputValidity.UnderDefined, calculator.OutputValid);
            Assert.Equal(0.5, calculator.PanPosition);
            Assert.True(calculator.PanIsAtCentre);
            Assert.Equal(0.0, calculator.WidthProportion);
            Assert.False(calculator.WidthActive);
            Assert.False(calculator.InvertedWidth);
        }
    }
}
