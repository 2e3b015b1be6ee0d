/*
 * Adds a control-room section with three default-source controls to the monitor view model.
 * Loading always runs under a "ControlRoom." extended scope that is forced to the path-live
 * regulared regularity and this instance's regular number, so the controls resolve the same way
 * wherever the object is created. The base monitor controls load first, then the three default
 * sources.
 */
#region using

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.NetworkTypes;
using PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup
{
    public class PathLiveControlRoomViewModel : PathLiveMonitorViewModel, IHasMonitorSectionMonitorSource
	{
		#region Constructors

		public PathLiveControlRoomViewModel(
            int regular, 
            PathLiveGlobalViewModel global, 
            TaggingContextViewModel taggingContextViewModel)
			:
			base(AssignerRegularity.PathLiveRegulared, global, taggingContextViewModel)
		{
		    m_regular = regular;

		    // Exactly three controls; LoadInScope reads DefaultSource[0] to [2], so changing this
		    // count without changing the loop would throw or leave controls unbuilt.
		    AddChildren(DefaultSource = Enumerable.Range (1, 3).Select(index => new GenericEnumValueNameAssignerControlViewModel()).BuildReadOnlyObservableCollection());
		}

		#endregion

		#region Properties

		public ReadOnlyObservableCollection<GenericEnumValueNameAssignerControlViewModel> DefaultSource { get; set; }

		#endregion

		#region Methods

		public override void LoadInScope(AssignerScope assignerScope)
		{
			var controlRoomScope = assignerScope.Extend("ControlRoom.");

			// hard-code regularity as this object can be created in any scope
			controlRoomScope.Regularity = AssignerRegularity.PathLiveRegulared;
			controlRoomScope.Regular = m_regular;
			base.LoadInScope(controlRoomScope);

			// Each pass raises the clone's Index by one before building, so each default-source
			// slot gets an index one higher than the previous slot.
			var sectionScope = (AssignerScope)controlRoomScope.Clone();
			for(var i = 0; i < 3; i++)
			{
				sectionScope.Index = sectionScope.Index + 1;
			    sectionScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
			                                             {
			                                                 {DefaultSource[i], "DefaultSource"}
			                                             });


			}
		}
		#endregion
	}
}
