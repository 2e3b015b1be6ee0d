using System;
using PRIRORA.IONet.Parameters;
using Xunit;

namespace PRIRORA.IONet.Tests
{
    public class ParametersTests
    {
        private sealed class Source : Parameter<bool>.ISetsValue
        {
            public bool Refuse;
            public bool FormattedValue { get; private set; }

            public bool RequestSet(bool value)
            {
                if (Refuse) { return false; }
                var old = FormattedValue;
                FormattedValue = value;
                ValueUpdated?.Invoke(this, new ParameterValueUpdatedEventArgs<bool>(value, old, false));
                return true;
            }

            public event EventHandler<ParameterValueUpdatedEventArgs<bool>> ValueUpdated;
        }

        // A network parameter mirrors its device parameter: set requests go to the device
        // parameter, which may refuse them, and its updates are passed on.
        [Fact]
        public void NetParameterMirrorsItsSource()
        {
            var source = new Source();
            var parameter = new BoolParameter("Phantom", source);
            ParameterValueUpdatedEventArgs<bool> seen = null;
            parameter.ValueUpdated += (sender, e) => seen = e;

            Assert.True(parameter.RequestSet(true));
            Assert.True(parameter.Value);
            Assert.True(seen.Value);

            source.Refuse = true;
            Assert.False(parameter.RequestSet(false));
            Assert.True(parameter.Value);
        }
    }
}
