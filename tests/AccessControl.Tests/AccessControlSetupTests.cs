using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using PRIRORA.AccessControl.ViewModel;
using PRIRORA.NetworkTypes.AccessControlArgs;
using Xunit;

namespace AccessControl.Tests
{
    /// <summary>
    /// The access level set-up screen: switching the console to a level, and the table of which level may use which
    /// feature. The screen's view model builds its table on the WPF dispatcher, which Mono cannot queue work on, so
    /// the table is built here as the view model builds it.
    /// </summary>
    [Collection("Console")]
    public class AccessControlSetupTests
    {
        public AccessControlSetupTests() => TestConsole.Start();

        private static AccessControlLevelValues Admin =>
            TestConsole.Level(AccessControlFeatures.AdminId, "Admin", "", Enum.GetValues(typeof(AccessControlledFeature)).Cast<AccessControlledFeature>().ToArray());

        private static AccessControlLevelValues Default => TestConsole.Level(AccessControlFeatures.DefaultId, "Default", "");

        private static T Cell<T>(DataTable table, int row, string level) where T : AccessLevelTableCell =>
            (T)table.Rows[row][level];

        private static AccessLevelTableBoolCell FeatureCell(DataTable table, string level, AccessControlledFeature feature)
        {
            string name = AccessControlFeatures.GetProductFeatureList()[feature];
            DataRow row = table.Rows.Cast<DataRow>().Single(r => ((AccessLevelTableStringCell)r[0]).CellValue == name);
            return (AccessLevelTableBoolCell)row[level];
        }

        [Fact]
        public void AProtectedLevelIsSwitchedToOnlyWithItsPassword()
        {
            var setup = TestConsole.Setup;
            var engineer = TestConsole.Level(Guid.NewGuid(), "Engineer", "1234", AccessControlledFeature.ServicePages);
            var op = TestConsole.Level("Operator");
            setup.AccessControlLevels = new[] { Admin, engineer, op }.ToList();

            Assert.True(setup.RequestActivation(op.Id));
            Assert.True(TestConsole.Eventually(() => TestConsole.ClientFollows(op)));

            Assert.False(setup.RequestActivation(engineer.Id));
            setup.PswdValidationField = "4321";
            Thread.Sleep(200);
            Assert.Equal(op.Id, TestConsole.LocalLevel.LastInput<ActiveAccessControlLevelEventArgs>().ActiveAccessControlLevel.Id);
            Assert.True(TestConsole.ClientFollows(op));

            setup.PswdValidationField = "1234";
            Assert.True(TestConsole.Eventually(() => TestConsole.ClientFollows(engineer)));
        }

        [Fact]
        public void AFeatureTickedInTheTableIsReadBackWithItsLevelAndMarksItChanged()
        {
            var op = TestConsole.Level("Operator", AccessControlledFeature.RoutingAccess);
            var table = new AccessLevelsDetailsTable(new List<AccessControlLevelValues> { Admin, Default, op }, op.Id);
            int ticks = 0;
            table.FeatureActivated += () => ticks++;

            FeatureCell(table, "Operator", AccessControlledFeature.PowerOff).CellValue = true;
            table.SetNewPassword(table.Columns["Operator"].Ordinal, "99");

            Assert.Equal(1, ticks);
            Assert.True(Cell<AccessLevelTableStringCell>(table, 0, "Operator").HasPendingChanges);
            Assert.False(Cell<AccessLevelTableStringCell>(table, 0, "Default").HasPendingChanges);
            var levels = table.GetAccessControlLevelValues();
            Assert.Equal(new[] { "Admin", "Default", "Operator" }, levels.Select(l => l.Name));
            Assert.Equal(op.Id, levels[2].Id);
            Assert.True(levels[2].RequiresPassword);
            Assert.Equal("99", levels[2].Password);
            foreach (AccessControlledFeature feature in AccessControlFeatures.GetProductFeatureList().Keys)
            {
                Assert.Equal(feature == AccessControlledFeature.RoutingAccess || feature == AccessControlledFeature.PowerOff, levels[2].IsFeatureEnabled(feature));
                Assert.True(levels[0].IsFeatureEnabled(feature));
                Assert.False(levels[1].IsFeatureEnabled(feature));
            }

            Assert.True(Cell<AccessLevelTableButtonCell>(table, 1, "Operator").CellValue);
            table.SetActiveColumn(AccessControlFeatures.AdminId);
            Assert.True(Cell<AccessLevelTableButtonCell>(table, 1, "Admin").CellValue);
            Assert.False(Cell<AccessLevelTableButtonCell>(table, 1, "Operator").CellValue);
        }

        [Fact]
        public void OneLevelIsEditedAtATimeAndADeletedOrRenamedLevelNeedsTheTableRebuilt()
        {
            var a = TestConsole.Level("A");
            var levels = new List<AccessControlLevelValues> { Admin, Default, a, TestConsole.Level("B") };
            var table = new AccessLevelsDetailsTable(levels, a.Id);
            var selected = new List<AccessControlLevelEditEventArgs>();
            table.ColumnEditActivated += (_, e) => selected.Add(e);

            Cell<AccessLevelTableBoolCell>(table, 2, "A").CellValue = true;
            Cell<AccessLevelTableBoolCell>(table, 2, "B").CellValue = true;

            Assert.False(Cell<AccessLevelTableBoolCell>(table, 2, "A").CellValue);
            Assert.Equal("B", selected.Last().AccessControlLevelName);
            Assert.Equal(4, selected.Last().AccessControlLevelColumnIndex);
            Assert.True(selected.Last().IsColumnEditSelected);

            // A level added since the last refresh is dropped by it; the table still refreshes in place.
            table.AddNewAccessLevel("New");
            Assert.True(table.RefreshDataTable(levels, a.Id));
            Assert.False(table.Columns.Contains("New"));

            table.DeleteAccessLevel(4, "B");
            Assert.False(table.Columns.Contains("B"));
            Assert.False(table.RefreshDataTable(levels, a.Id));

            var renamed = new AccessLevelsDetailsTable(levels, a.Id);
            renamed.RenameAccessLevel(3, "C");
            Assert.Equal("C", renamed.GetAccessControlLevelValues()[2].Name);
            Assert.False(renamed.RefreshDataTable(levels, a.Id));
        }

        [Fact]
        public void ARenameToAnotherLevelsNameLeavesTheLevelAsItWas()
        {
            var a = TestConsole.Level("A");
            var table = new AccessLevelsDetailsTable(new List<AccessControlLevelValues> { Admin, Default, a, TestConsole.Level("B") }, a.Id);

            table.RenameAccessLevel(3, "B");

            Assert.Equal(new[] { "Admin", "Default", "A", "B" }, table.GetAccessControlLevelValues().Select(l => l.Name));
            Assert.False(Cell<AccessLevelTableStringCell>(table, 0, "A").HasPendingChanges);
        }
    }
}
