using System;
using System.Linq;
using System.Text;
using PRIRORA.WelveZo.Ownership;
using Xunit;

namespace WelveZo.Tests
{
    public class OwnershipTests
    {
        [Fact]
        public void OwnerName_EncodesAs32PaddedAsciiBytesAndDecodesBack()
        {
            var name = new OwnerName("Mixer");
            var bytes = name.AsciiBytes;
            Assert.Equal(OwnerName.LengthInBytes, bytes.Length);
            Assert.Equal("Mixer", Encoding.ASCII.GetString(bytes, 0, 5));
            Assert.All(bytes.Skip(5), b => Assert.Equal(0, b));
            Assert.Equal("Mixer", name.ToString());
            Assert.Equal(name, new OwnerName(bytes));
        }

        [Fact]
        public void OwnerName_RejectsWhatCannotBeEncoded()
        {
            Assert.Throws<ArgumentException>(() => new OwnerName("Mixé"));
            Assert.Throws<ArgumentException>(() => new OwnerName(new string('a', 33)));
            Assert.Throws<ArgumentException>(() => new OwnerName("  "));
            Assert.True(OwnerName.StringDefinesValidName(new string('a', 32)));
            Assert.False(OwnerName.BytesDefineValidName(new byte[31]));
            var high = new byte[32];
            high[0] = 0x80;
            Assert.False(OwnerName.BytesDefineValidName(high));
        }

        [Fact]
        public void Owner_ComparesByValueAndPrintsNone()
        {
            var owner = new Owner(new OwnerId(255), new OwnerName("Desk"), 2);
            Assert.Equal(new Owner(new OwnerId(255), new OwnerName("Desk"), 2), owner);
            Assert.NotEqual(new Owner(new OwnerId(255), new OwnerName("Desk"), 1), owner);
            Assert.Equal("000000ff Desk [level 2]", owner.ToString());
            Assert.Equal("None", new Owner(new OwnerId(0), OwnerName.None).ToString());
        }

        [Fact]
        public void DomainBuild_IndexedDomainsNeedAnIndexOthersNone()
        {
            Assert.True(DomainId.Gpo.IsIndexed());
            Assert.False(DomainId.Device.IsIndexed());
            Assert.Null(Domain.Build(DomainId.Gpo, Domain.NoIndex, 1));
            Assert.Null(Domain.Build(DomainId.Device, 1, 1));
            Assert.Equal("Gpo.2 tier 1", Domain.Build(DomainId.Gpo, 2, 1).ToString());
            Assert.Equal(new Domain(DomainId.Device, 1), Domain.Build(DomainId.Device, Domain.NoIndex, 1));
        }
    }
}
