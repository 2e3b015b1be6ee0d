using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.ApplicationViewControllerArgs;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.TalbeVik;
using Xunit;
using Controller = PRIRORA.ApplicationViewController.ApplicationViewController;

namespace ApplicationViewController.Tests
{
    /// <summary>
    /// The application view controller on a console with one internal screen, reached as the apps reach it: a
    /// registration sent to its registration function, a view request sent to its select function, and the select
    /// list that function publishes.
    /// </summary>
    public class ApplicationViewControllerTests
    {
        private sealed class TestAssigner : LocalAssigner
        {
            private TestAssigner() : base(256, 256) { }

            public static readonly TestAssigner Instance = new TestAssigner();
        }

        /// <summary>The show's project: the controller's settings register with it and nothing else is asked.</summary>
        private sealed class TestProjectClient : IProjectClient
        {
            public void AddProjectItem(IProjectItem projectItem, MementoSerializationScheme defaultSerializationScheme, bool datalessItem = false) { }
            public void AddDataContractLz4Serialization(IProjectItem item, List<Type> knownTypes) { }
            public IEnumerable<string> GetPermanentProjectItemsNames() => throw new NotSupportedException();
            public void LoadProjectItem(string projectItemName, byte[] projectItemWithData) => throw new NotSupportedException();
            public void WaitForLoadCompletion(string projectItemName) => throw new NotSupportedException();
            public void CheckProjectItemDataVersion(string projectItemName, byte[] dataBytes) => throw new NotSupportedException();
            public void WaitForSafeShutdownCompletion(string projectItemName) => throw new NotSupportedException();
            public byte[] SaveProjectItem(string projectItemName, SaveRequestDataMode mode) => throw new NotSupportedException();
            public void ClearProjectItem(string projectItemName) => throw new NotSupportedException();
            public void SafeShutdownProjectItem(string projectItemName) => throw new NotSupportedException();
            public void NotifyCommandModeChange(CommandMode mode) => throw new NotSupportedException();
            public void SetInteractiveGcMode() => throw new NotSupportedException();
            public void SetLowLatencyGcMode() => throw new NotSupportedException();
            public bool WaitForInitialClientRestore(TimeSpan maxWaitTime) => throw new NotSupportedException();
            public void ClearUnsavedStatusFlag(string projectItemName) => throw new NotSupportedException();
            public bool GetUnsavedStatus(string projectItemName) => throw new NotSupportedException();
            public IEnumerable<ItemStatusData> GetAllProjectItemsStatus(bool mergeRequests) => throw new NotSupportedException();
        }

        private static readonly EventAssignerControl Registration;
        private static readonly EventAssignerControl Select;
        private static ApplicationViewSelectListValueEventArgs s_lastSelectList;

        static ApplicationViewControllerTests()
        {
            ProcessUtil.SetHardwarePlatform(HardwarePlatform.TempestConsole);
            Assert.NotNull(TestAssigner.Instance);
            // The program's start makes the settings viewers and the show's storage items before the controller
            // reads them.
            new ConnectionActiveSettingViewer();
            new GenericStorageProjectItemDictionary(new TestProjectClient());
            Assert.NotNull(Controller.Instance);

            Registration = new EventAssignerControl("TestRegistrationControl");
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(Registration, "ApplicationViewRegistrationFunction", AssignerRegularity.Digital, 0, 0, AssignerFunctionLocation.Local);
            Select = new EventAssignerControl("TestSelectControl");
            Select.DisplayChanged += (s, e) =>
            {
                if (e is ApplicationViewSelectListValueEventArgs list)
                    Volatile.Write(ref s_lastSelectList, list);
            };
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(Select, "ApplicationViewSelectFunction", AssignerRegularity.Digital, 0, 0, AssignerFunctionLocation.Local);
        }

        private static void Register(long id, ScreenViewMenuRootItem view, ScreenID screen)
        {
            Registration.Send(new ApplicationViewDisplayValueEventArgs(id, view, screen, false, firstRegistration: true));
        }

        /// <summary>Waits up to two seconds for the published select list to show the view so.</summary>
        private static ApplicationViewSelectValueEventArgs WaitFor(ScreenViewMenuRootItem view, Func<ApplicationViewSelectValueEventArgs, bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(2);
            ApplicationViewSelectValueEventArgs entry;
            do
            {
                entry = Volatile.Read(ref s_lastSelectList)?.ApplicationViewSelectList.FirstOrDefault(e => e.ApplicationName == view);
                if (entry != null && condition(entry))
                    return entry;
                Thread.Sleep(20);
            } while (DateTime.UtcNow < deadline);
            return entry;
        }

        [Fact]
        public void AFirstRegistrationMakesTheAppAliveAndShowsTheChannelViewOnItsScreen()
        {
            Register(1001, ScreenViewMenuRootItem.ChannelView, ScreenID.Internal1);

            var entry = WaitFor(ScreenViewMenuRootItem.ChannelView, e => e.IsAlive && e.Show);
            Assert.True(entry.IsAlive);
            Assert.True(entry.Show);
            Assert.Equal(ScreenID.Internal1, entry.ScreenId);
        }

        [Fact]
        public void TheRequestedViewTakesTheScreenAndTheViewThatHadItIsHidden()
        {
            Register(2001, ScreenViewMenuRootItem.Overview, ScreenID.Internal1);
            Register(2002, ScreenViewMenuRootItem.Automation, ScreenID.Internal1);
            WaitFor(ScreenViewMenuRootItem.Automation, e => e.IsAlive);

            Select.Send(new ApplicationViewSelectValueEventArgs(0L, ScreenViewMenuRootItem.Overview, ScreenID.Internal1));
            Assert.True(WaitFor(ScreenViewMenuRootItem.Overview, e => e.Show).Show);

            Select.Send(new ApplicationViewSelectValueEventArgs(0L, ScreenViewMenuRootItem.Automation, ScreenID.Internal1));
            Assert.True(WaitFor(ScreenViewMenuRootItem.Automation, e => e.Show).Show);
            Assert.False(WaitFor(ScreenViewMenuRootItem.Overview, e => !e.Show).Show);
        }

        [Fact]
        public void AChannelViewIsNotMovedToTheExternalScreen()
        {
            Register(3001, ScreenViewMenuRootItem.ChannelView2, ScreenID.Internal3);
            Assert.True(WaitFor(ScreenViewMenuRootItem.ChannelView2, e => e.Show).Show);

            Select.Send(new ApplicationViewSelectValueEventArgs(0L, ScreenViewMenuRootItem.ChannelView2, ScreenID.External));

            var entry = WaitFor(ScreenViewMenuRootItem.ChannelView2, e => e.ScreenId == ScreenID.External);
            Assert.Equal(ScreenID.Internal3, entry.ScreenId);
            Assert.True(entry.Show);
        }
    }
}
