using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UIFramework.Assigner.Versioning;
using Xunit;

namespace UIFramework.Assigner.Tests
{
    /// <summary>
    /// The rules of UIFramework.Assigner that need no WPF (its view models take the WPF dispatcher, which does not
    /// run under Mono): the scope an annotated component loads its controls in, and the table of versioned
    /// components that the update screen offers updates from.
    /// </summary>
    public class UIFrameworkAssignerTests
    {
        [ScopeRegularity(AssignerRegularity.Aux)]
        [ScopeNamePrefix("Rack")]
        private class RackComponent
        {
            [ScopeRegularSpecifierProperty] public int Slot { get; set; } = 3;
            [ScopeIndexSpecifierProperty] public int Position { get; set; } = 2;
        }

        [ScopeNamePrefix("Fx")]
        private class FxComponent
        {
        }

        private enum Component
        {
            Dsp,
            Surface,
        }

        [Fact]
        public void AnnotatedComponentsGiveTheirScopeAndNestedOnesExtendItsNames()
        {
            AssignerScope scope = new RackComponent().GenerateScope();
            AssignerScope nested = new FxComponent().ModifyScope(scope);

            Assert.Equal(AssignerRegularity.Aux, scope.Regularity);
            Assert.Equal(3, scope.Regular);
            Assert.Equal(2, scope.Index);
            Assert.Equal("RackFx", nested.NamePrefix);
            Assert.Equal("Rack", scope.NamePrefix);
            Assert.Equal(3, nested.Regular);
            Assert.Throws<InvalidOperationException>(() => new FxComponent().GenerateScope());
        }

        [Fact]
        public void TableRowsGiveBackTheirComponentAndOfferAnUpdateOnlyWhenNeededAndAllowed()
        {
            var table = new VersionDataTable();
            table.AddRow(Component.Surface, new VersionData("Surface", "1.0", "1.1", "Old", true, "Update", connector: 4, daisyChainIndex: 1, card: 7));
            table.AddRow(Component.Dsp, new VersionData("Dsp", "1.0", "1.1", "Old", true, "Update"), updateAllowed: false);

            VersionedComponentSpecifier specifier = table.GetSpecifier(0);
            Assert.Equal(Component.Surface, VersionDataTable.GetComponent<Component>(specifier));
            Assert.True(VersionDataTable.GetSpecifiers(specifier, out int connector, out int daisyChainIndex, out int card));
            Assert.Equal((4, 1, 7), (connector, daisyChainIndex, card));
            Assert.True((bool)table.Rows[0][VersionDataTable.UpdateColumn]);
            Assert.False((bool)table.Rows[1][VersionDataTable.UpdateColumn]);
            Assert.Throws<ArgumentOutOfRangeException>(() => table.GetSpecifier(2));
        }
    }
}
