using System;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using Xunit;
using Version = PRIRORA.WelveZo.Version;

namespace WelveZo.Tests
{
    public class VersioningTests
    {
        [Fact]
        public void IsPresentInVersion_FollowsAdditionAndDeprecation()
        {
            Assert.Equal(true, ParameterId.GpioLock.IsPresentInVersion(ProtocolVersions.InitialVersion));
            Assert.Equal(false, ParameterId.GpioLock.IsPresentInVersion(ProtocolVersions.VersionOne));
            Assert.Equal(false, ParameterId.MicTrim.IsPresentInVersion(ProtocolVersions.InitialVersion));
            Assert.Equal(true, ParameterId.MicTrim.IsPresentInVersion(ProtocolVersions.VersionOne));
            Assert.Equal(true, ParameterId.BulkStatus.IsPresentInVersion(ProtocolVersions.VersionOneDotFour));
            Assert.Equal(false, typeof(EventId).IsPresentInVersion(ProtocolVersions.VersionOneDotTwo));
        }

        [Fact]
        public void History_IsEmptyWithoutAdditionAndRejectsEarlyDeprecation()
        {
            Assert.Null(new VersionedActionHistory(new ISpecifiesVersionedAction[0]).ResolveVersion(ProtocolVersions.VersionOne));
            Assert.Throws<ArgumentException>(() => new VersionedActionHistory(new ISpecifiesVersionedAction[]
            {
                new VersionActionAttribute(1, 0, VersionedAction.Add),
                new VersionActionAttribute(1, 0, VersionedAction.Deprecate),
            }));
        }
    }
}
