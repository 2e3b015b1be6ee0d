using System.Linq;
using DraneNo.IODevice.ViewModels.Tests;
using MixedFormatBoxes.Tests;
using PRIRORA.D64.ViewModels;
using PRIRORA.NetworkTypes;
using Xunit;

namespace D64.ViewModels.Tests
{
    public class D64_ViewModelTests
    {
        // The server classifies a D64 at Dante device index 4 (regular 5): its view model has 64 AES inputs and outputs
        // in 32 pairs each way; at the sample rate Four the device shows, only pairs 1 to 16 stay enabled each way, and
        // at another rate all are enabled again.
        [Fact]
        public void AtRateFourOnlyTheFirstHalfOfAD64sPairsAreEnabled()
        {
            TestMenu.Start();
            var rate = new DeviceFunction("DeviceSampleRate", 5, 0);
            var box = Boxes.Load<D64_ViewModel>(new D64_ClassificationHandler(), "D64", 4, rate);
            var aes = box.AesChannels;
            Assert.Equal(64, aes.AesInputs.Count);
            Assert.Equal(64, aes.AesOutputs.Count);

            TestMenu.OnUi(() => rate.SendToDisplays(new EnumValueEventArgs<SampleRate>(SampleRate.Four)));
            var firstHalf = Enumerable.Range(1, 32).Select(n => n <= 16);
            Assert.Equal(firstHalf, aes.AesInputPairs.Select(p => p.Enabled));
            Assert.Equal(firstHalf, aes.AesOutputPairs.Select(p => p.Enabled));

            TestMenu.OnUi(() => rate.SendToDisplays(new EnumValueEventArgs<SampleRate>(SampleRate.Rate48KHZ)));
            Assert.All(aes.AesInputPairs.Concat(aes.AesOutputPairs), p => Assert.True(p.Enabled));
        }
    }
}
