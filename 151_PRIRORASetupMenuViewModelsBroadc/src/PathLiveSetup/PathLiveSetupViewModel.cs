/*
 * Root of the path-live setup. It creates one tagging context and shares it across a global view
 * model, four studio view models and two control room view models, and each studio and control
 * room also receives the global one. Loading extends the scope with "PathLiveSetup." and hands it
 * to every registered child.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup
{
    public class PathLiveSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private const int StudioCount = 4;
        private const int ControlRoomCount = 2;
        private readonly TaggingContextViewModel _taggingSystemContext;

        public PathLiveSetupViewModel()
        {
            _taggingSystemContext = new TaggingContextViewModel();
            // Must be assigned before the studio and control room lists below are built, because
            // each of their constructors receives it.
            AddChildren(PathLiveGlobal = new PathLiveGlobalViewModel(_taggingSystemContext));
            // The Select index j gives 1-based numbers: Range(1, 4) yields j = 0..3, so studios
            // are numbered 1 to 4; the range value i is not used.
            AddChildren(PathLiveStudioVms = ObservableCollectionExtensions
                .BuildReadOnlyObservableCollection(Enumerable.Range(1, StudioCount)
                .Select((i, j) => new PathLiveStudioViewModel(j + 1, PathLiveGlobal, _taggingSystemContext))));
            // Same numbering as the studios: control rooms 1 and 2.
            AddChildren(PathLiveControlRoomVms = ObservableCollectionExtensions.BuildReadOnlyObservableCollection(Enumerable.Range(1, ControlRoomCount).Select((i, j) => new PathLiveControlRoomViewModel(j + 1, PathLiveGlobal, _taggingSystemContext))));
        }

        public PathLiveGlobalViewModel PathLiveGlobal { get; private set; }

        public ReadOnlyObservableCollection<PathLiveStudioViewModel> PathLiveStudioVms { get; private set; }
        public ReadOnlyObservableCollection<PathLiveControlRoomViewModel> PathLiveControlRoomVms { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            var pathLiveScope = assignerScope.Extend("PathLiveSetup.");
            LoadAllScopedChildren(pathLiveScope);
        }
    }
}
