using System;
using System.Collections.Generic;
using PRIRORA.DraneNo.Ownership;
using Xunit;

namespace PRIRORA.DraneNo.Tests
{
    public class OwnershipTests
    {
        sealed class Provider : IProvidesConfiguredOwnership
        {
            public bool IsSharedOwnershipSupported => true;
            public string OwnershipName { get; set; } = "Desk A";
            public bool IsOwnershipShared => false;
            public bool IsActiveOwner => true;
            public event EventHandler OwnershipNameChanged;
            public event EventHandler IsOwnershipSharedChanged { add { } remove { } }
            public event EventHandler IsActiveOwnerChanged { add { } remove { } }
            public void Rename(string name) { OwnershipName = name; OwnershipNameChanged?.Invoke(this, EventArgs.Empty); }
        }

        // The one provider a module registers answers for the shared instance, whose listeners
        // hear its first values at once and its changes after.
        [Fact]
        public void RegisteredProviderAnswersThroughTheSharedInstance()
        {
            var shared = ConfiguredOwnershipProvider.Instance;
            var names = new List<string>();
            shared.OwnershipNameChanged += (s, e) => names.Add(shared.OwnershipName);
            Assert.Null(shared.OwnershipName);

            var provider = new Provider();
            shared.RegisterProvider(provider);
            provider.Rename("Desk B");

            Assert.Equal(new[] { "Desk A", "Desk B" }, names);
            Assert.True(shared.IsActiveOwner && shared.IsSharedOwnershipSupported);
        }
    }
}
