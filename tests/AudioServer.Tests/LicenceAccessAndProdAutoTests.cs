using System;
using System.Linq;
using System.Threading;
using PRIRORA.AudioServer.AccessControl;
using PRIRORA.AudioServer.LicenceManager;
using PRIRORA.AudioServer.ProductionAutomation;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.AccessControlArgs;
using PRIRORA.NetworkTypes.LicenceManagerArgs;
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using PRIRORA.RalneRen.Platform.LicenceViewer;
using PRIRORA.UtilsLib;
using Xunit;

namespace AudioServer.Tests
{
    /// <summary>The clients' licence viewer (160), telling whether the licence manager's function has shown it a value.</summary>
    internal sealed class JoinedLicenceViewer : LicenceViewer
    {
        public bool Shown { get { lock (m_dataLock) return m_lastValue != null; } }
    }

    /// <summary>The server's licence manager, access control manager and production automation, as the menus reach them.</summary>
    public class LicenceAccessAndProdAutoTests
    {
        private static bool WaitUntil(Func<bool> condition)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < end)
                Thread.Sleep(20);
            return condition();
        }

        // No licence is held and an import is refused, so a client's licence viewer reads every feature unlicensed
        // and the licence page lists no licence.
        [Fact]
        public void AClientReadsEveryFeatureUnlicensedAndAnImportAddsNoLicence()
        {
            DspTestAssigner.Ensure();
            Singleton<LicenceManager>.Instance.Initialise();
            var viewer = new JoinedLicenceViewer();
            var details = new ClientControl("DisplayLicenceDetails", AssignerRegularity.Regular);
            new ClientControl("ImportLicence", AssignerRegularity.Regular).Press();

            Assert.True(WaitUntil(() => viewer.Shown && details.Last<LicenceDetailsListValueEventArgs>() != null));
            Assert.Empty(viewer.GetLicensedFeatures().LicensedFeatures);
            Assert.False(viewer.GetLicensedFeatures().IsFeatureLicensed(LicensedFeature.DynamicAutomation));
            Assert.Empty(details.Last<LicenceDetailsListValueEventArgs>().LicenceDetailList);
        }

        // A client switches to a held level and gets the server's copy of it; a level the server does not hold (a
        // client's own, granting everything) is refused; deleting the client's level puts the client back at Default.
        [Fact]
        public void AClientSwitchesOnlyToAHeldLevelAndFallsBackToDefaultWhenItIsDeleted()
        {
            DspTestAssigner.Ensure();
            Singleton<AccessControlManager>.Instance.Initialise();
            var levels = new ClientControl("AccessControlLevels", AssignerRegularity.ControlStatic);
            var current = new ClientControl("CurrentAccessLevel", AssignerRegularity.LocalClient, 1);
            Assert.True(WaitUntil(() => current.Last<ActiveAccessControlLevelEventArgs>()?.ActiveAccessControlLevel.Id == AccessControlFeatures.DefaultId
                                        && levels.Last<AccessControlLevelEventArgs>() != null));
            var held = levels.Last<AccessControlLevelEventArgs>().AccessControlLevels;
            AccessControlLevelValues op = held.Single(l => l.Name == AccessControlFeatures.Operator);

            var everything = Enum.GetValues(typeof(AccessControlledFeature)).Cast<AccessControlledFeature>().ToDictionary(f => f, f => true);
            current.Send(new ActiveAccessControlLevelEventArgs(1, new AccessControlLevelValues(Guid.NewGuid(), "Everything", "", false, everything)));
            current.Send(new ActiveAccessControlLevelEventArgs(1, new AccessControlLevelValues(op.Id, op.Name, "", false, everything)));
            Assert.True(WaitUntil(() => current.Last<ActiveAccessControlLevelEventArgs>().ActiveAccessControlLevel.Id == op.Id));
            Assert.Equal(1, current.Shown<ActiveAccessControlLevelEventArgs>().Count(e => e.ActiveAccessControlLevel.Id != AccessControlFeatures.DefaultId));
            Assert.False(current.Last<ActiveAccessControlLevelEventArgs>().ActiveAccessControlLevel.IsFeatureEnabled(AccessControlledFeature.ServicePages));

            levels.Send(new AccessControlLevelEventArgs(held.Where(l => l.Id != op.Id).ToList()));
            Assert.True(WaitUntil(() => current.Last<ActiveAccessControlLevelEventArgs>().ActiveAccessControlLevel.Id == AccessControlFeatures.DefaultId));
            Assert.DoesNotContain(levels.Last<AccessControlLevelEventArgs>().AccessControlLevels, l => l.Id == op.Id);
        }

        // The setup page's Enable switch turns production automation on; a channel path assigned to a channel slot is
        // counted, and a master path is refused there.
        [Fact]
        public void ProductionAutomationIsEnabledAndCountsTheChannelPathsAssignedToItsSlots()
        {
            DspTestAssigner.Ensure();
            ProdAutoSystem.TheSystem.InitConnection();
            var enable = new ClientControl("ProductionAutomationEnable", AssignerRegularity.ControlStatic);
            var slot = new ClientControl("ProdAutoPathAssignment", AssignerRegularity.Control, 1);
            var channels = new ClientControl("NumChannelPathsEnabled", AssignerRegularity.ControlStatic);

            enable.Press();
            Assert.True(WaitUntil(() => enable.Last<LedValueEventArgs>()?.LedStatus == LedStatus.On));

            slot.Send(new RegularityRegularValueEventArgs(AssignerRegularity.Master, 1));
            slot.Send(new RegularityRegularValueEventArgs(AssignerRegularity.Chan, 7));
            Assert.True(WaitUntil(() => channels.Last<RealValueEventArgs>()?.RealValue == 1));
            Assert.Equal(new[] { AssignerRegularity.Chan }, slot.Shown<RegularityRegularValueEventArgs>().Select(p => p.Regularity).Where(r => r != AssignerRegularity.NotSet).ToArray());
        }
    }
}
